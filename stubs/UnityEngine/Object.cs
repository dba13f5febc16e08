// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with the messages, coroutines and invokes that the engine runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int m_instanceId = ++s_nextId;
        internal bool m_destroyed;
        internal string m_name;

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_instanceId;
        public override string ToString() => name;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            // Two different destroyed objects compare equal here, since both count as null. Unity
            // compares two non-null references by instance id, so there they would differ.
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => m_instanceId;

        public static void Destroy(Object obj, float t = 0f) { if (Alive(obj)) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // This marks the root of whatever hierarchy the object sits in. Unity acts only on
            // root objects and warns when given a child.
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Components flagged destroyed are not filtered out here, unlike Unity, which never
        /// returns destroyed objects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.m_components.Where(type.IsInstanceOfType).Cast<Object>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy, m_prefab;
        internal string m_scene;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            m_scene = Engine.CurrentScene;
            Engine.Objects.Add(this);
            var t = new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (transform.parent == null ? !m_prefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(this, now);
        }

        /// <summary>
        /// Any string is compared as given, with no check that the tag is defined, whereas Unity
        /// reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(req.m_type) == null) AddComponent(req.m_type);
            // As Unity: a box collider added to a sprite takes the sprite's size.
            if (c is BoxCollider2D box && GetComponent<SpriteRenderer>()?.sprite is Sprite sprite) box.size = sprite.bounds.size;
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.SendMessage(this, method, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var g in transform.SelfAndDescendants().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList())
                any |= Engine.SendMessage(g, method, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + method + " has no receiver!");
        }

        /// <summary>
        /// The name is matched whole, so a '/' is just a character, whereas Unity treats a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c))).ToArray();
        public T[] GetComponents<T>() => m_gameObject.m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }
        public bool CompareTag(string t) => m_gameObject.tag == t;
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(method, value, options);
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.BroadcastMessage(method, value, options);
        public void SendMessage(string method, SendMessageOptions options) => m_gameObject.SendMessage(method, null, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_methodName == methodName);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.m_owner == this && i.m_method == methodName);
        public bool IsInvoking(string methodName) => Engine.Invokes.Any(i => i.m_owner == this && i.m_method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal System.Numerics.Matrix4x4 LocalMatrix =>
            System.Numerics.Matrix4x4.CreateScale(m_localScale.N) * System.Numerics.Matrix4x4.CreateFromQuaternion(m_localRotation.N) * System.Numerics.Matrix4x4.CreateTranslation(m_localPosition.N);
        internal System.Numerics.Matrix4x4 WorldMatrix => m_parent == null ? LocalMatrix : LocalMatrix * m_parent.WorldMatrix;
        System.Numerics.Matrix4x4 InverseWorld { get { System.Numerics.Matrix4x4.Invert(WorldMatrix, out var inv); return inv; } }

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(gameObject, now);
        }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        /// <summary>
        /// This walks a copy of the child list, so reparenting children inside a foreach still
        /// visits each child once. Unity's enumerator reads the live list by index, so children
        /// moved out during the loop get skipped.
        /// </summary>
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in m_children.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => Vector3.From(WorldMatrix.Translation);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.From(System.Numerics.Quaternion.Inverse(m_parent.rotation.N) * value.N);
        }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => Vector3.From(System.Numerics.Vector3.Transform(p.N, WorldMatrix));
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.From(System.Numerics.Vector3.Transform(p.N, InverseWorld));
        public void Translate(Vector3 v, Space space = Space.Self) => position += space == Space.Self ? rotation * v : v;

        public new T GetComponentInChildren<T>()
        {
            foreach (var t in SelfAndDescendants())
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_components.Where(c => !c.m_destroyed && c is T)).Cast<T>().ToArray();
    }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { internal Type m_type; public RequireComponent(Type type) { m_type = type; } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
