using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: registers the scene builders, starts a scene and carries out the
    /// host's commands. The program and the tests both drive the game through it.
    /// </summary>
    public class Driver
    {
        public TextWriter Out { get; }

        public Driver(TextWriter output = null)
        {
            Out = output ?? Console.Out;
            Scenes.RegisterAll();
        }

        /// <summary>A fresh player: no objects, PlayerPrefs read again from dataPath, the project's layers named, the device's language set; beforeFirstFrame runs once the scene is built.</summary>
        public void Start(string scene, string dataPath, Action beforeFirstFrame = null)
        {
            Statics.Restore();
            Engine.Reset();
            Application.persistentDataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            Application.systemLanguage = DeviceLanguage() ?? SystemLanguage.English;
            LayerMask.DefineLayer(8, "PositiveCollider");
            LayerMask.DefineLayer(9, "Obstacles");
            LayerMask.DefineLayer(10, "MovingObstacle");
            // The dot's touch area takes touches only: it meets nothing in the physics.
            LayerMask.DefineLayer(11, "TouchArea");
            for (int layer = 0; layer < 32; layer++) Physics2D.IgnoreLayerCollision(11, layer);
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            // The scene loads at the end of the first frame and draws its first frame in the second.
            Engine.Step();
            beforeFirstFrame?.Invoke();
            Engine.Step();
        }

        /// <summary>The device's language that GAME_LANGUAGE names (a SystemLanguage, as French); null when it names none or is unset.</summary>
        public static SystemLanguage? DeviceLanguage() =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), out SystemLanguage language) ? language : null;

        public void Wait(float seconds) => Engine.Run(seconds);

        public void Press(float x, float y) { Input.Press(new Vector2(x, y)); Engine.Step(); }
        public void Drag(float x, float y) { Input.Move(new Vector2(x, y)); Engine.Step(); }
        public void Release(float x, float y) { Input.Release(new Vector2(x, y)); Engine.Step(); }

        /// <summary>Presses and releases on the middle of the named object's collider, or on the GUI button with that label.</summary>
        public bool Tap(string name)
        {
            var button = GUI.Drawn.FirstOrDefault(d => d.kind == "Button" && d.text == name);
            if (button.text != null)
            {
                float x = button.rect.x + button.rect.width / 2, y = Screen.height - (button.rect.y + button.rect.height / 2);
                Press(x, y);
                Release(x, y);
                return true;
            }
            var target = UnityEngine.Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.name == name && c.enabled);
            if (target == null) { Out.WriteLine("tap: no active object " + name); return false; }
            var input = UnityEngine.Object.FindObjectOfType<InputManager>();
            Camera cam = input != null && input.m_controllerCamera != null ? input.m_controllerCamera : Camera.main;
            Vector3 p = cam.WorldToScreenPoint(target.transform.TransformPoint(target.offset));
            if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) { Out.WriteLine("tap: " + name + " is off the screen"); return false; }
            Press(p.x, p.y);
            Release(p.x, p.y);
            return true;
        }

        /// <summary>The key goes down in one frame and up in the next.</summary>
        public void Key(KeyCode key) { Input.Key(key); Engine.Step(); Engine.Step(); }

        /// <summary>The app leaves the screen (pause) or comes back (resume).</summary>
        public void Pause(bool paused)
        {
            Engine.Broadcast("OnApplicationFocus", !paused);
            Engine.Broadcast("OnApplicationPause", paused);
            Engine.Step();
        }

        public string Show()
        {
            var lines = new List<string>();
            if (GameManager.Instance != null) lines.Add("state: " + GameManager.Instance.GameState);
            if (StatsManager.Instance != null) lines.Add("score: " + StatsManager.Instance.Score + " best: " + StatsManager.Instance.HighScore + " total: " + StatsManager.Instance.TotalDistance);
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
                lines.Add("text " + t.name + ": " + t.text);
            foreach (var d in GUI.Drawn)
                lines.Add(d.kind.ToLowerInvariant() + ": " + d.text);
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Carries out one command line; false once the game is to end.</summary>
        public bool Command(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            float Arg(int i) => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "wait": Wait(Arg(1)); break;
                case "press": Press(Arg(1), Arg(2)); break;
                case "drag": Drag(Arg(1), Arg(2)); break;
                case "release": Release(Arg(1), Arg(2)); break;
                case "tap": Tap(string.Join(" ", words.Skip(1))); break;
                case "key" when words.Length > 1 && words[1] == "escape": Key(KeyCode.Escape); break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                case "show": Out.WriteLine(Show()); break;
                case "quit": Application.Quit(); break;
                default: Out.WriteLine("unknown command: " + line); break;
            }
            return !Engine.QuitRequested;
        }
    }
}
