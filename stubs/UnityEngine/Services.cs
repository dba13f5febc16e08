// Stand-in for Unity's platform services (UnityEngine): Input set by the host, Screen, Application,
// PlayerPrefs kept in a file, Resources read from the game's Resources folder, Debug to standard
// output, WWW making the real request, SystemInfo and the immediate-mode GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Space, Return }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public Vector2 position; public TouchPhase phase; }

    public static class Input
    {
        static bool s_held, s_down, s_up;
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; set; }
        /// <summary>
        /// Never reports a touch, and GetTouch always throws; the mouse calls are the only pointer
        /// input.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        /// <summary>
        /// Only the left button is ever down, unlike Unity, which reports every mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key);

        /// <summary>The host's hand: press, move and release the mouse (screen pixels, origin bottom left).</summary>
        public static void Press(Vector2 p) { mousePosition = p; s_held = true; s_down = true; }
        public static void Move(Vector2 p) { mousePosition = p; }
        public static void Release(Vector2 p) { mousePosition = p; s_held = false; s_up = true; }
        /// <summary>A key goes down in this frame and up in the next.</summary>
        public static void Key(KeyCode key) => s_keysDown.Add(key);

        internal static void EndFrame()
        {
            s_down = s_up = false;
            s_keysUp.Clear();
            foreach (var k in s_keysDown) s_keysUp.Add(k);
            s_keysDown.Clear();
        }
        internal static void Reset() { s_held = s_down = s_up = false; s_keysDown.Clear(); s_keysUp.Clear(); mousePosition = Vector3.zero; acceleration = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public enum SystemLanguage { Chinese, English, French, German, Korean, Polish, Spanish, Unknown }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Only stored; nothing in this stub limits the frame rate by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The URLs opened, for the host and tests.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>As Unity on quitting: OnApplicationQuit, then every object is destroyed, and PlayerPrefs are written.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Broadcast("OnApplicationQuit");
            Engine.DestroyAll();
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine's name, unlike Unity's identifier, which is not the device name.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Debug
    {
        /// <summary>
        /// Always true, unlike Unity, where a release build gives false.
        /// </summary>
        public static bool isDebugBuild => true;
        /// <summary>Every line logged, for the host and tests.</summary>
        public static readonly List<string> Lines = new List<string>();
        static void Write(string prefix, object message)
        {
            string line = prefix + message;
            Lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
    }

    /// <summary>Kept as one key=value file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) s_values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                    }
                return s_values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e");
        static string Unescape(string s) => s.Replace("\\e", "=").Replace("\\n", "\n").Replace("\\\\", "\\");

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) { Values[key] = "i" + value; }
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("i") && int.TryParse(v.Substring(1), out int i) ? i : defaultValue;
        public static void SetString(string key, string value) { Values[key] = "s" + value; }
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
        }
        /// <summary>Forgets the unsaved values: the next read takes the file again.</summary>
        internal static void Reload() => s_values = null;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The game's Resources folder, beside the program.</summary>
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".txt", ".xml", ".json", ".bytes" })
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
                return null;
            }
            // Art is missing: a blank placeholder.
            var blank = (Object)Activator.CreateInstance(type, true);
            // Any type other than text gives this blank object, never null, unlike Unity, which
            // gives null for a path with no asset.
            blank.name = Path.GetFileName(path);
            return blank;
        }
    }

    public sealed class WWWForm
    {
        internal readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();
    }

    /// <summary>Makes the real request; file:// reads the file.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> m_task;
        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            // Unlike Unity's WWW, which returns at once and loads in the background, the
            // constructor blocks for up to ten seconds.
            m_task = Fetch(url, form);
            // The host's frames are faster than a network: a request gets its answer within its frame.
            try { m_task.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
        }
        static async Task<byte[]> Fetch(string url, WWWForm form)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
            HttpResponseMessage response = form == null ? await s_client.GetAsync(uri)
                : await s_client.PostAsync(uri, new FormUrlEncodedContent(form.m_fields));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }
        public bool isDone => m_task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => m_task.IsFaulted ? m_task.Exception.InnerException.Message : null;
        public byte[] bytes => m_task.IsCompletedSuccessfully ? m_task.Result : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public int bytesDownloaded => bytes.Length;
        /// <summary>
        /// Does nothing, unlike Unity, where disposing aborts a request still running.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn; a button is true in the OnGUI of the frame in which the mouse was released inside it.</summary>
    public static class GUI
    {
        static bool s_released;
        static Vector2 s_releasePoint;
        /// <summary>The labels of this frame's buttons and boxes, for the host and tests.</summary>
        public static readonly List<(string kind, Rect rect, string text)> Drawn = new List<(string, Rect, string)>();
        static readonly List<(string, Rect, string)> s_drawing = new List<(string, Rect, string)>();

        public static bool Button(Rect rect, string text)
        {
            s_drawing.Add(("Button", rect, text));
            // GUI space has its origin top left.
            return s_released && rect.Contains(new Vector2(s_releasePoint.x, Screen.height - s_releasePoint.y));
        }
        public static void Box(Rect rect, string text) => s_drawing.Add(("Box", rect, text));

        internal static void BeginFrame()
        {
            s_drawing.Clear();
            s_released = Input.GetMouseButtonUp(0);
            s_releasePoint = Input.mousePosition;
        }
        internal static void EndFrame()
        {
            if (s_drawing.Count == 0 && Drawn.Count == 0) return;
            Drawn.Clear();
            Drawn.AddRange(s_drawing);
        }
        internal static void Reset() { Drawn.Clear(); s_drawing.Clear(); s_released = false; }
    }
}
