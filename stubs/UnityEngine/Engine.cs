// Stand-in for the Unity player loop (UnityEngine): the headless, deterministic runtime that keeps
// the objects, calls their messages by name, runs coroutines and invokes, loads scenes and steps time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_toDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        static readonly List<SceneManagement.AsyncLoad> s_pendingLoads = new List<SceneManagement.AsyncLoad>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_loading;
        static bool s_started;
        static float s_fixedTime;

        internal static string CurrentScene = "";
        internal static readonly List<string> LoadedScenes = new List<string>();
        /// <summary>Ran after every frame's LateUpdate (DOTween's update).</summary>
        public static event Action LateFrame;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }

        public static void RegisterScene(string name, Action builder) => s_sceneBuilders[name] = builder;

        /// <summary>Forgets every object, scene, timer and static state: a new start of the player.</summary>
        public static void Reset()
        {
            foreach (var g in Objects)
            {
                g.m_destroyed = true;
                foreach (var c in g.m_components) c.m_destroyed = true;
            }
            Objects.Clear(); Invokes.Clear(); s_coroutines.Clear(); s_toDestroy.Clear(); s_pendingLoads.Clear();
            LoadedScenes.Clear(); CurrentScene = ""; QuitRequested = false; FrameCount = 0; s_fixedTime = 0; s_loading = 0; s_started = false;
            LateFrame = null;
            Time.Reset(); Input.Reset(); SceneManagement.SceneManager.Reset(); Debug.Lines.Clear(); Application.OpenedUrls.Clear(); Physics2D.Reset(); PlayerPrefs.Reload(); GUI.Reset();
            ResetHooks?.Invoke();
        }
        /// <summary>Stand-ins outside the engine reset their own state here.</summary>
        public static event Action ResetHooks;

        // ---- scenes ----
        internal static void LoadSceneNow(string name, bool additive)
        {
            if (!s_sceneBuilders.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (!additive)
            {
                foreach (var g in Objects.Where(g => g.transform.parent == null && !g.m_dontDestroy).ToList()) DestroyNow(g);
                LoadedScenes.Clear();
            }
            string previous = CurrentScene;
            CurrentScene = name;
            LoadedScenes.Add(name);
            s_loading++;
            int first = Objects.Count;
            try { builder(); }
            finally { s_loading--; }
            // Unity wakes a loaded scene's objects only when the whole scene is in.
            foreach (var g in Objects.Skip(first).ToList())
                if (g.activeInHierarchy) WakeObject(g);
            if (additive) CurrentScene = previous.Length > 0 ? previous : name;
            SceneManagement.SceneManager.RaiseLoaded(name, additive);
            // As Unity: every scene loaded after the first one is announced to the objects by its index.
            if (s_started) Broadcast("OnLevelWasLoaded", s_sceneBuilders.Keys.ToList().IndexOf(name));
            s_started = true;
        }

        internal static void UnloadScene(string name)
        {
            foreach (var g in Objects.Where(g => g.transform.parent == null && g.m_scene == name).ToList()) DestroyNow(g);
            LoadedScenes.Remove(name);
        }

        /// <summary>Makes a root GameObject a prefab: never active in the scene, for Instantiate only.</summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            (obj as GameObject ?? (obj as Component).gameObject).m_prefab = true;
            return obj;
        }

        internal static void QueueLoad(SceneManagement.AsyncLoad op) => s_pendingLoads.Add(op);

        // ---- object life ----
        internal static void ComponentAdded(Component c)
        {
            if (s_loading > 0 || !(c is MonoBehaviour mb)) return;
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void WakeObject(GameObject g)
        {
            foreach (var c in g.m_components.OfType<MonoBehaviour>().ToList()) if (!c.m_destroyed) Wake(c);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnableCalled && mb.gameObject.activeInHierarchy && !mb.m_destroyed)
            {
                mb.m_onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject g, bool active)
        {
            if (s_loading > 0) return;
            foreach (var t in g.transform.SelfAndDescendants().ToList())
            {
                if (active && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.m_components.OfType<MonoBehaviour>().ToList())
                {
                    if (c.m_destroyed) continue;
                    if (active) Wake(c);
                    else
                    {
                        Sleep(c);
                        // Unity stops the coroutines of an object that goes inactive.
                        StopCoroutines(c, x => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_loading > 0 || !(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
            if (b.m_enabled) Wake(mb); else Sleep(mb);
        }

        internal static void DestroyAll()
        {
            foreach (var g in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
        }

        internal static void DestroyLater(Object obj, float t) => s_toDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject root)
            {
                // As Unity: the whole hierarchy is disabled first, then destroyed.
                var objects = root.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                var behaviours = objects.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();
                foreach (var c in behaviours) Sleep(c);
                foreach (var c in behaviours) if (c.m_awoken) Call(c, "OnDestroy");
                foreach (var g in objects)
                {
                    foreach (var c in g.m_components) { c.m_destroyed = true; StopAll(c); }
                    g.m_destroyed = true;
                    Objects.Remove(g);
                }
                root.transform.m_parent?.m_children.Remove(root.transform);
                root.transform.m_parent = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    if (mb.m_awoken) Call(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                StopAll(c);
                c.gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void StopAll(Component c)
        {
            s_coroutines.RemoveAll(x => x.m_owner == c);
            Invokes.RemoveAll(i => i.m_owner == c);
        }

        // ---- Instantiate: the whole hierarchy with its field values; references inside point into the clone ----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            s_loading++;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                clone.m_scene = CurrentScene;
                clone.m_dontDestroy = false;
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                    CopyFields(pair.Key, pair.Value, map);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { s_loading--; }
            foreach (var t in clone.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy) WakeObject(t.gameObject);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            g.m_activeSelf = source.m_activeSelf;
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (var c in source.m_components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = g;
                g.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.m_children)
            {
                var cg = CloneHierarchy(child.gameObject, map);
                cg.transform.m_parent = g.transform;
                g.transform.m_children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // As Unity: the serialised fields of the game's classes; every field of the engine's own.
                    bool serialised = f.IsPublic || f.IsDefined(typeof(SerializeField)) || engineType;
                    if (!serialised || f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var type = v.GetType();
            // Fields of delegate types or of classes without [Serializable] are shared with the
            // original here; Unity's Instantiate leaves such fields at whatever the new object's
            // initialisers give.
            if (type.IsValueType || typeof(Delegate).IsAssignableFrom(type) || !type.Attributes.HasFlag(TypeAttributes.Serializable)) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return s_methods[(type, name)] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            try
            {
                object result = m.Invoke(mb, ps.Length == 0 ? null : new[] { withArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null });
                // Any message method that returns IEnumerator, Awake and Update included, is run
                // as a coroutine here; Unity allows this only for some messages, such as Start.
                if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool SendMessage(GameObject g, string method, object value)
        {
            bool any = false;
            foreach (var c in g.m_components.OfType<MonoBehaviour>().ToList())
                if (!c.m_destroyed) any |= Call(c, method, value, value != null);
            return any;
        }

        /// <summary>Sends a message to every active MonoBehaviour (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).</summary>
        public static void Broadcast(string method, object value = null)
        {
            foreach (var mb in ActiveBehaviours()) Call(mb, method, value, value != null);
        }

        static List<MonoBehaviour> ActiveBehaviours() =>
            Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(c => c.m_enabled && c.m_awoken && !c.m_destroyed).ToList();

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { m_owner = owner, m_methodName = name };
            if (routine == null) { c.m_done = true; return c; }
            c.m_routines.Add(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.m_done = true;
                return c;
            }
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_coroutines.Where(c => c.m_owner == owner && which(c)).ToList()) { c.m_done = true; s_coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.m_wait = null;
            while (!c.m_done)
            {
                var top = c.m_routines[c.m_routines.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.m_routines.Clear(); }
                if (c.m_done) return;
                if (!more)
                {
                    if (c.m_routines.Count > 0) c.m_routines.RemoveAt(c.m_routines.Count - 1);
                    if (c.m_routines.Count == 0) { c.m_done = true; s_coroutines.Remove(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.m_routines.Add(nested); continue; }
                if (y is WaitForSeconds w) y = new WaitUntilTime(Time.time + w.m_seconds);
                c.m_wait = y ?? 0;
                c.m_waitFrame = FrameCount;
                return;
            }
        }

        static void RunCoroutines(bool fixedStep)
        {
            foreach (var c in s_coroutines.ToList())
            {
                if (c.m_done || !s_coroutines.Contains(c)) continue;
                if (!c.m_owner.gameObject.activeInHierarchy) continue;
                bool ready;
                switch (c.m_wait)
                {
                    case WaitForFixedUpdate _: ready = fixedStep; break;
                    case WaitUntilTime t: ready = !fixedStep && Time.time >= t.m_time; break;
                    case Coroutine other: ready = !fixedStep && other.m_done; break;
                    case AsyncOperation op: ready = !fixedStep && op.isDone; break;
                    case CustomYieldInstruction cy: ready = !fixedStep && !cy.keepWaiting; break;
                    default: ready = !fixedStep && c.m_waitFrame < FrameCount; break;
                }
                if (ready) Advance(c);
            }
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
            Invokes.Add(new Invocation { m_owner = owner, m_method = method, m_time = Time.time + delay });

        static void RunInvokes()
        {
            foreach (var i in Invokes.Where(i => i.m_time <= Time.time).OrderBy(i => i.m_time).ToList())
            {
                if (!Invokes.Contains(i)) continue;
                Invokes.Remove(i);
                // A method that is not found is skipped silently; Unity logs an error for an
                // Invoke it can't call.
                if (!i.m_owner.m_destroyed) Call(i.m_owner, i.m_method);
            }
        }

        // ---- the frame ----
        /// <summary>One frame of the player loop, 1/60 s of game time scaled by Time.timeScale.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.Advance();
            while (s_fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                s_fixedTime += Time.fixedDeltaTime;
                float t = Time.time;
                // Time.time reads the fixed step's time during FixedUpdate, as in Unity, but
                // deltaTime stays the frame's scaled delta; Unity returns fixedDeltaTime inside
                // FixedUpdate.
                Time.SetFixed(s_fixedTime);
                // Behaviours woken this frame but not yet started get FixedUpdate before their
                // Start, which only runs after the fixed steps; in Unity, Start comes first.
                foreach (var mb in ActiveBehaviours()) Call(mb, "FixedUpdate");
                Physics2D.Simulate();
                RunCoroutines(true);
                Time.SetFixed(t);
            }
            var behaviours = ActiveBehaviours();
            foreach (var mb in behaviours)
                if (!mb.m_started && IsLive(mb)) { mb.m_started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours) if (IsLive(mb)) Call(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in ActiveBehaviours()) if (mb.m_started) Call(mb, "LateUpdate");
            LateFrame?.Invoke();
            GUI.BeginFrame();
            // OnGUI runs once per frame here; Unity calls it once per GUI event, at least once for
            // layout and once for repaint.
            foreach (var mb in ActiveBehaviours()) if (mb.m_started) Call(mb, "OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
            EndOfFrame();
        }

        static bool IsLive(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.gameObject.activeInHierarchy;

        static void EndOfFrame()
        {
            foreach (var d in s_toDestroy.Where(d => d.time <= Time.time).ToList())
            {
                s_toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            // A scene whose objects ask for another scene as they wake gets it in the same frame.
            SceneManagement.AsyncLoad op;
            while ((op = s_pendingLoads.FirstOrDefault(o => o.allowSceneActivation)) != null)
            {
                s_pendingLoads.Remove(op);
                LoadSceneNow(op.m_scene, op.m_additive);
                op.m_done = true;
            }
        }

        /// <summary>Runs frames until the given game-time has passed (or the game quits).</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-4f && !QuitRequested) Step();
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly List<IEnumerator> m_routines = new List<IEnumerator>();
        internal object m_wait;
        internal int m_waitFrame;
        internal bool m_done;
    }

    class WaitUntilTime { internal float m_time; internal WaitUntilTime(float t) { m_time = t; } }

    class Invocation
    {
        internal MonoBehaviour m_owner;
        internal string m_method;
        internal float m_time;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>
    /// Has no progress, priority or completion event, unlike Unity's; while allowSceneActivation is
    /// false a scene load stays queued, and it runs at the first frame end after the flag is set
    /// true.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        public bool isDone => m_done;
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is exactly this long in unscaled time, whereas Unity frames last as long as
        /// they take. At timeScale 1 each 1/60 s frame therefore runs zero or one 0.02 s fixed
        /// step: frame 1 reaches 0.0167 and runs none, and frame 2 reaches 0.0333 and runs the step
        /// at 0.02.
        /// </summary>
        public const float FrameLength = 1f / 60f;
        static float s_time, s_fixedOverride = -1f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => s_fixedOverride >= 0 ? s_fixedOverride : s_time;

        internal static void Advance()
        {
            unscaledDeltaTime = FrameLength;
            unscaledTime += FrameLength;
            deltaTime = FrameLength * timeScale;
            s_time += deltaTime;
        }
        internal static void SetFixed(float t) => s_fixedOverride = t == s_time ? -1f : t;
        internal static void Reset() { s_time = 0; s_fixedOverride = -1f; timeScale = 1; deltaTime = unscaledDeltaTime = unscaledTime = 0; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Carries only a name; Unity's Scene also has a build index, a load state and a handle.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    class AsyncLoad : AsyncOperation
    {
        internal string m_scene;
        internal bool m_additive;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);
        /// <summary>
        /// The load runs whole at the end of the Step in which it was asked for, or of the next
        /// Step if it was asked for between frames, with no loading frames or progress in between;
        /// Unity spreads an async load over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncLoad { m_scene = name, m_additive = mode == LoadSceneMode.Additive };
            Engine.QueueLoad(op);
            return op;
        }
        /// <summary>
        /// Unity won't unload the last loaded scene, but any scene can be unloaded here, and the
        /// active scene's name stays unchanged even when that scene is the one unloaded.
        /// </summary>
        public static bool UnloadScene(string name)
        {
            bool loaded = Engine.LoadedScenes.Contains(name);
            Engine.UnloadScene(name);
            return loaded;
        }
        public static Scene GetActiveScene() => new Scene { name = Engine.CurrentScene };

        internal static void RaiseLoaded(string name, bool additive) =>
            sceneLoaded?.Invoke(new Scene { name = name }, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}
