using System.IO;
using System.Linq;
using Host;
using UnityEngine;

namespace Tests
{
    /// <summary>Runs the game through the host's own driver and scene builders.</summary>
    public abstract class HostTest : TestEngine
    {
        protected readonly StringWriter m_output = new StringWriter();
        protected readonly Driver m_driver;

        protected HostTest() { m_driver = new Driver(m_output); }

        protected void Start(string scene = "GameScene", System.Action beforeFirstFrame = null) => m_driver.Start(scene, m_dataPath, beforeFirstFrame);

        /// <summary>A new start of the program on the same PlayerPrefs.</summary>
        protected void Restart(string scene = "GameScene")
        {
            PlayerPrefs.Save();
            Start(scene);
        }

        /// <summary>Starts GameScene and accepts the EULA of a first start; beforeFirstFrame runs once the scene is built.</summary>
        protected void StartPlaying(System.Action beforeFirstFrame = null)
        {
            Start("GameScene", beforeFirstFrame);
            m_driver.Wait(0.2f);
            if (GameObject.Find("Accept") != null) m_driver.Tap("Accept");
            m_driver.Wait(1f);
        }

        /// <summary>Climbs until the score reaches the given value, kept alive on the way as god mode does, then leaves the line.</summary>
        protected void LoseWithScore(int score)
        {
            CharacterDot.Instance.m_godMode = true;
            PressDot();
            DragBy(0, 400);
            for (int i = 0; i < 600 && StatsManager.Instance.Score < score; i++) m_driver.Wait(0.05f);
            CharacterDot.Instance.m_godMode = false;
            DragBy(250, 0);
        }

        protected static Vector3 DotOnScreen() => Camera.main.WorldToScreenPoint(CharacterDot.Instance.transform.position);

        /// <summary>Touches the dot and holds it.</summary>
        protected void PressDot()
        {
            Vector3 p = DotOnScreen();
            m_driver.Press(p.x, p.y);
        }

        /// <summary>Drags the held dot by the given screen pixels, in small steps.</summary>
        protected void DragBy(float dx, float dy, int steps = 10)
        {
            Vector3 p = Input.mousePosition;
            for (int i = 1; i <= steps; i++) m_driver.Drag(p.x + dx * i / steps, p.y + dy * i / steps);
        }

        /// <summary>Runs the game with other remote settings: a copy of the game's Resources with these values changed.</summary>
        protected void UseSettings(params (string key, string value)[] values)
        {
            string folder = Path.Combine(m_dataPath, "Resources");
            foreach (var file in Directory.GetFiles(Resources.Folder, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(folder, Path.GetRelativePath(Resources.Folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string defaults = Path.Combine(folder, "GoogleTagManagerDefaults.json");
            var json = SimpleJSON.JSON.Parse(File.ReadAllText(defaults));
            foreach (var (key, value) in values) json[key] = value;
            File.WriteAllText(defaults, json.ToString());
            Resources.Folder = folder;
        }

        /// <summary>Heyzap, or ironSource with an AdMob banner, as AdAdapter picks by SuperSonicHeyzapProb.</summary>
        protected void UseNetwork(string network, params (string key, string value)[] values) =>
            UseSettings(values.Append(("SuperSonicHeyzapProb", network == "Heyzap" ? "1" : "0")).ToArray());

        protected static bool Logged(string text) => Debug.Lines.Any(l => l.Contains(text));
        protected static E_GameState State => GameManager.Instance.GameState;
    }
}
