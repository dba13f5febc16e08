using System;
using UnityEngine;

namespace Host
{
    /// <summary>Small helpers that the scene builders share: objects, components, colliders and blank art.</summary>
    static class SceneKit
    {
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", int layer = 0)
        {
            var g = new GameObject(name) { tag = tag, layer = layer };
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        public static T Add<T>(GameObject g, Action<T> init = null) where T : Component
        {
            var c = g.AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        public static Camera Cam(string name, string tag, Transform parent = null, float x = 0, float y = 0)
        {
            var cam = Add<Camera>(Obj(name, parent, x, y, -10, tag));
            return cam;
        }

        /// <summary>Sets a serialised private field, as the scene file would.</summary>
        public static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

        public static SpriteRenderer Sprite(GameObject g, string material = "Sprite") => Add<SpriteRenderer>(g, r => r.sharedMaterial = Blank(material));

        /// <summary>A blank placeholder for missing art.</summary>
        public static Material Blank(string name) => new Material(Shader.Find(name)) { name = name };

        public static MeshRenderer Quad(GameObject g, string material = "Sprite") => Add<MeshRenderer>(g, r => r.sharedMaterial = Blank(material));

        public static BoxCollider2D Box(GameObject g, float w, float h) => Add<BoxCollider2D>(g, c => c.size = new Vector2(w, h));

        public static TextMesh Text(GameObject g, string text) => Add<TextMesh>(g, t => t.text = text);

        /// <summary>A text in the player's language: the LocalizedText of the id, on an object named after it.</summary>
        public static TextMesh Localized(string id, Transform parent, float x, float y)
        {
            var g = Obj(id, parent, x, y);
            var text = Text(g, "");
            Add<LocalizedText>(g, l => { l.m_id = id; l.m_updateMode = E_UpdateMode.OnEnable; });
            return text;
        }

        /// <summary>A GUI button: a clickable box collider with the given script.</summary>
        public static T Button<T>(string name, Transform parent, float x, float y, float w = 1.2f, float h = 1.2f, Action<T> init = null) where T : Component
        {
            var g = Obj(name, parent, x, y, 0, "Clickable");
            Box(g, w, h);
            Quad(g);
            return Add(g, init);
        }
    }
}
