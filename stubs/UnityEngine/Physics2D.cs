// Stand-in for Unity's 2D physics (UnityEngine): box and circle colliders, rigidbodies that move
// their transforms, point queries, zero-direction raycasts and trigger messages each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The point in the collider's own unscaled frame, scaled by the transform.</summary>
        internal abstract bool ContainsLocal(Vector2 local, Vector2 scale);
        internal abstract float Radius(Vector2 scale);

        public bool OverlapPoint(Vector2 point)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 local = Quaternion.From(System.Numerics.Quaternion.Inverse(transform.rotation.N)) * ((Vector3)point - transform.position);
            Vector3 s = transform.lossyScale;
            return ContainsLocal(new Vector2(local.x, local.y) - Vector2.Scale(offset, s), new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
        }

        internal Vector2 Center => transform.TransformPoint(offset);

        /// <summary>Overlap by sampling: a point of one shape's outline or centre inside the other.</summary>
        internal bool Overlaps(Collider2D other)
        {
            foreach (var p in SamplePoints()) if (other.OverlapPoint(p)) return true;
            foreach (var p in other.SamplePoints()) if (OverlapPoint(p)) return true;
            return false;
        }

        internal abstract IEnumerable<Vector2> SamplePoints();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool ContainsLocal(Vector2 p, Vector2 s) => Math.Abs(p.x) <= size.x * s.x / 2f && Math.Abs(p.y) <= size.y * s.y / 2f;
        internal override float Radius(Vector2 s) => new Vector2(size.x * s.x, size.y * s.y).magnitude / 2f;
        internal override IEnumerable<Vector2> SamplePoints()
        {
            yield return Center;
            for (int i = 0; i <= 8; i++)
            {
                float f = i / 8f - 0.5f;
                foreach (var q in new[] { new Vector2(f, -0.5f), new Vector2(f, 0.5f), new Vector2(-0.5f, f), new Vector2(0.5f, f) })
                    yield return transform.TransformPoint(offset + new Vector2(q.x * size.x, q.y * size.y));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool ContainsLocal(Vector2 p, Vector2 s) => p.magnitude <= radius * Math.Max(s.x, s.y);
        internal override float Radius(Vector2 s) => radius * Math.Max(s.x, s.y);
        internal override IEnumerable<Vector2> SamplePoints()
        {
            yield return Center;
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            for (int i = 0; i < 16; i++)
                yield return Center + new Vector2((float)Math.Cos(i * Math.PI / 8), (float)Math.Sin(i * Math.PI / 8)) * r;
        }
    }

    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

    public class Rigidbody2D : Component
    {
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
        /// <summary>
        /// Velocity is only stored here; no step of this stub moves the body by it, unlike Unity,
        /// which integrates it every physics step.
        /// </summary>
        public Vector2 velocity;
        bool m_asleep;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }
        /// <summary>
        /// The transform moves at once, unlike Unity, where MovePosition takes effect during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;
        public void MoveRotation(float angle) => rotation = angle;
        /// <summary>
        /// Sleep and WakeUp only set a flag that nothing in this stub reads, so a sleeping body is
        /// still tested for overlaps.
        /// </summary>
        public void Sleep() => m_asleep = true;
        public void WakeUp() => m_asleep = false;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>The host names the project's layers, from 8 on, as Unity's tag manager does.</summary>
        public static void DefineLayer(int index, string name)
        {
            while (s_layers.Count <= index) s_layers.Add("");
            s_layers[index] = name;
        }
        public static int NameToLayer(string name) => s_layers.IndexOf(name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();

        /// <summary>The layer collision matrix of the project's physics settings, which the host sets.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_ignoredLayers.Add((layer1, layer2)); s_ignoredLayers.Add((layer2, layer1)); }
            else { s_ignoredLayers.Remove((layer1, layer2)); s_ignoredLayers.Remove((layer2, layer1)); }
        }

        internal static IEnumerable<Collider2D> AllColliders() =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Collider2D>()).Where(c => c.enabled && !c.m_destroyed);

        /// <summary>With a zero direction: the front-most (smallest z) collider that holds the point and that the mask allows.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Direction and distance are ignored and only colliders holding the origin count,
            // unlike Unity, which casts along the direction.
            var hit = AllColliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.OverlapPoint(origin))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            return new RaycastHit2D { collider = hit };
        }

        internal static void Reset() { s_touching.Clear(); s_ignoredLayers.Clear(); }

        internal static void Simulate()
        {
            var all = AllColliders().ToList();
            var bodies = all.Where(c => c.attachedRigidbody != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in bodies)
                foreach (var b in all)
                {
                    if (a == b || a.attachedRigidbody == b.attachedRigidbody || s_ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (now.Contains(key)) continue;
                    if ((a.Center - b.Center).magnitude > a.Radius(Abs(a.transform.lossyScale)) + b.Radius(Abs(b.transform.lossyScale))) continue;
                    if (a.Overlaps(b)) now.Add(key);
                }
            foreach (var pair in now.ToList())
            {
                // Every overlapping pair gets trigger messages, with no isTrigger check, no
                // OnCollision messages and no OnTriggerExit2D when a pair parts, all of which
                // Unity has.
                string message = s_touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(pair.Item1, pair.Item2, message);
                Send(pair.Item2, pair.Item1, message);
            }
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        static Vector2 Abs(Vector3 v) => new Vector2(Math.Abs(v.x), Math.Abs(v.y));

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self.m_destroyed || other.m_destroyed || !self.enabled || !other.enabled || !self.gameObject.activeInHierarchy) return;
            Engine.SendMessage(self.gameObject, message, other);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.SendMessage(body.gameObject, message, other);
        }
    }
}
