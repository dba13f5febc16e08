// Stand-in for Unity's rendering, audio and animation components (UnityEngine). Nothing is drawn or
// played: each keeps its state (properties, text, enabled, playing) for the host and tests to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, never null, unlike Unity, which gives null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>Reads the PNG header's size; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only a PNG is accepted, unlike Unity, which also loads JPG data.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// The pivot given to Create is ignored and the bounds are always centred on zero, unlike
        /// Unity, where the pivot moves them.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public Shader shader;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; mainTexture = source.mainTexture;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string n, Vector2 v) => m_offsets[n] = v;
        public Vector2 GetTextureOffset(string n) => m_offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string n, Vector2 v) => m_scales[n] = v;
        public Vector2 GetTextureScale(string n) => m_scales.TryGetValue(n, out var v) ? v : Vector2.one;
        public void SetTexture(string n, Texture t) { m_textures[n] = t; if (n == "_MainTex") mainTexture = t; }
        public Texture GetTexture(string n) => m_textures.TryGetValue(n, out var t) ? t : null;
        public void SetInt(string n, int v) => SetFloat(n, v);
        public int GetInt(string n) => (int)GetFloat(n);
        /// <summary>Blends the colours and floats of two materials.</summary>
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var k in start.m_floats.Keys.Union(end.m_floats.Keys)) SetFloat(k, Mathf.Lerp(start.GetFloat(k), end.GetFloat(k), t));
            foreach (var k in start.m_colors.Keys.Union(end.m_colors.Keys)) SetColor(k, Color.Lerp(start.GetColor(k), end.GetColor(k), t));
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string n, float v) => m_floats[n] = v;
        public float GetFloat(string n) => m_floats.TryGetValue(n, out var v) ? v : 0f;
        public void SetColor(string n, Color c) => m_colors[n] = c;
        public Color GetColor(string n) => m_colors.TryGetValue(n, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool m_ownMaterial;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        /// <summary>As Unity: the first use makes this renderer's own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); m_ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }
        /// <summary>
        /// Built from the position and scale alone, unlike Unity, where the bounds enclose the
        /// drawn mesh or sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        bool m_playing;
        public bool isPlaying => m_playing;
        /// <summary>
        /// Reports one particle while playing, unlike Unity, which counts the live particles;
        /// GetParticles writes nothing into the array and SetParticles ignores its arguments.
        /// </summary>
        public int particleCount => m_playing ? 1 : 0;
        public void Play() => m_playing = true;
        public void Stop() => m_playing = false;
        public int GetParticles(Particle[] particles) => Math.Min(particles.Length, particleCount);
        public void SetParticles(Particle[] particles, int size) { }
        public struct Particle { public Vector3 velocity; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        bool m_playing;
        public bool isPlaying => m_playing;
        /// <summary>The clips played, in order, for the host and tests.</summary>
        public readonly List<AudioClip> m_played = new List<AudioClip>();
        /// <summary>
        /// The playing state lasts until Stop or Pause, unlike Unity, where a clip that does not
        /// loop stops at its end.
        /// </summary>
        public void Play() { m_playing = true; m_played.Add(clip); }
        public void Stop() => m_playing = false;
        public void Pause() => m_playing = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) => m_played.Add(c);
    }

    public class Animation : Behaviour
    {
        bool m_playing;
        public bool isPlaying => m_playing;
        /// <summary>
        /// Always gives true, unlike Unity, which gives false when there is no clip to play.
        /// </summary>
        public bool Play() { m_playing = true; return true; }
        public void Stop() => m_playing = false;
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>Linear between keys; flat outside them.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool m_ownMesh;
        /// <summary>As Unity: the first use makes this filter's own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_ownMesh) { sharedMesh = new Mesh { vertices = sharedMesh?.vertices.ToArray() ?? new Vector3[0], uv = sharedMesh?.uv.ToArray() ?? new Vector2[0] }; m_ownMesh = true; }
                return sharedMesh;
            }
        }
    }

    public class Camera : Behaviour
    {
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        /// <summary>Nothing is drawn.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => Engine.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // Always an orthographic projection, unlike Unity, which uses a perspective one for a
            // perspective camera.
            var local = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.From(System.Numerics.Quaternion.Inverse(transform.rotation.N)) * (p - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) =>
            new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) =>
            new Vector3((v.x * rect.width + rect.x) * Screen.width, (v.y * rect.height + rect.y) * Screen.height, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    }
}
