/*
 * Drives GameScene through HostTest's driver, which taps, presses and drags at screen points and
 * advances game time with Wait. Each test then checks the resulting game state, scene objects,
 * PlayerPrefs and log lines. Four of the six tests begin with StartPlaying, which accepts the EULA
 * when it is shown. The others call Start or the host's Main directly. DragBy always moves from
 * the current pointer position, so a press on the dot comes first. Values written to PlayerPrefs
 * before a start, or set in the callback StartPlaying runs once the scene is built, shape the
 * round that follows.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Starting and playing a round in GameScene, through the host.</summary>
    public class GameSceneTests : HostTest
    {
        [Fact]
        public void FirstStartOpensTheEulaAndAcceptingItKeepsItClosed()
        {
            // A first start with no stored acceptance opens the EULA instead of the pregame state.
            Start();
            m_driver.Wait(0.2f);
            Assert.Equal(E_GameState.Eula, State);
            Assert.NotNull(GameObject.Find("Eula"));

            m_driver.Tap("Accept");
            Assert.Null(GameObject.Find("Eula"));
            // Acceptance is stored as 1 under _EULA, which is what the restart below reads back.
            Assert.Equal(1, PlayerPrefs.GetInt("_EULA"));
            Assert.Equal(E_GameState.BeforeGameplay, State);

            // Restart saves PlayerPrefs and starts again on them, so the stored acceptance keeps
            // the EULA closed.
            Restart();
            m_driver.Wait(0.5f);
            Assert.Null(GameObject.Find("Eula"));
            Assert.Equal(E_GameState.BeforeGameplay, State);
        }

        [Fact]
        public void TheHostRefusesUnknownSettingsAndTapsOffTheScreen()
        {
            // Each pair sets one environment setting to a value the host does not accept, and Main
            // must return 2 for every one rather than run the scene.
            foreach (var (setting, value) in new[] { ("GAME_DEBUG", "m_godmode"), ("GAME_DEBUG", "m_langToTest=Frensh"), ("GAME_LANGUAGE", "Frensh") })
            {
                System.Environment.SetEnvironmentVariable(setting, value);
                // The finally clears the variable so a refused value cannot reach the next start
                // or test.
                try { Assert.Equal(2, Host.Program.Main(new[] { "GameScene" })); }
                finally { System.Environment.SetEnvironmentVariable(setting, null); }
            }

            // The power-ups wait beside the screen until a pause flies them in.
            StartPlaying();
            // When the target lies outside the screen, Tap returns false and writes a line to
            // m_output instead of tapping.
            Assert.False(m_driver.Tap("PowerUp0"));
            Assert.Contains("tap: PowerUp0 is off the screen", m_output.ToString());
        }

        [Fact]
        public void TouchingTheDotStartsTheGame()
        {
            StartPlaying();
            // The scale is read before the touch so the last assertion can show that the dot's
            // tween changed it.
            Vector3 before = GameObject.Find("DotTween").transform.localScale;
            PressDot();
            m_driver.Wait(0.5f);

            Assert.Equal(E_GameState.Gameplay, State);
            // Either logged form of the start event is accepted.
            Assert.True(Logged("action=GameStarted") || Logged("category=GameStarted"));
            Assert.True(DOTween.TotalPlayingTweens() > 0);
            Assert.NotEqual(before, GameObject.Find("DotTween").transform.localScale);
        }

        [Fact]
        public void DraggingUpScrollsSpawnsAndScores()
        {
            // Saved before the start so the scene built afterwards finds these past scores for its
            // markers.
            PlayerPrefsX.SetIntArray("_historyScores", new[] { 12, 14, 16, 20 });
            PlayerPrefsX.SetStringArray("_historyTimes", new[] { "0", "0", "0", "0" });
            PlayerPrefs.Save();
            // More weights than eligible segments, summing to less than a roll can reach.
            StartPlaying(() => GameObject.FindWithTag("Tiles").GetComponent<TilesManager>().m_lastestTilesProb = new[] { 0.1f, 0.1f, 0.1f });
            // The segments come in random order: the dot is kept alive on its way, as DebugMode's god mode does.
            CharacterDot.Instance.m_godMode = true;
            // The lowest active tile is taken before the climb, so it can be shown to be gone once
            // the camera has moved on.
            var tiles = GameObject.Find("ActiveTiles").transform;
            var first = tiles.Cast<Transform>().OrderBy(t => t.position.y).First();
            PressDot();
            // 2000 pixels in ten steps of 200 pull the dot far past the upper move border, against
            // which it is held.
            DragBy(0, 2000);

            // The dot stays within the upper move border.
            Assert.InRange(Camera.main.WorldToViewportPoint(CharacterDot.Instance.transform.position).y, 0.79f, 0.81f);
            // Eight seconds with the dot held at the border let the camera scroll and the score
            // climb.
            m_driver.Wait(8f);

            int score = StatsManager.Instance.Score;
            Assert.True(Camera.main.transform.position.y > 10f);
            Assert.True(score > 15);
            Assert.Equal(score.ToString(), GameObject.Find("Score").GetComponent<TextMesh>().text);
            // Time scale follows the score: at a score of 50 it would be 1 + 50 / 500 = 1.1,
            // compared to three decimals.
            Assert.Equal(1f + score / 500f, Time.timeScale, 3);
            Assert.DoesNotContain(first, tiles.Cast<Transform>());
            // Four tiles stay active after the passed ones are replaced.
            Assert.Equal(4, tiles.childCount);
            // A past score within 5 of a placed marker gets none of its own.
            Assert.Equal(new[] { "12", "14", "20" }, GameObject.Find("Markers").transform.Cast<Transform>().Select(m => m.GetComponent<TextMesh>().text).OrderBy(s => s));
            Assert.False(Logged("Exception: "));
        }

        [Fact]
        public void ReleasingPausesAndTouchingAgainResumes()
        {
            // A quick first touch: the dot's circle hides before its first show delay has run out.
            Start();
            m_driver.Wait(0.2f);
            m_driver.Tap("Accept");
            m_driver.Wait(0.6f);
            PressDot();
            // The short drag keeps the touch held, and no pause label may show while the dot is
            // held.
            DragBy(0, 100);
            Assert.False(GameObject.Find("PausedLabel") != null);
            m_driver.Wait(0.8f);
            Assert.Null(GameObject.Find("CircleTween"));

            // Releasing at the current pointer position lifts the touch without moving the dot.
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(0.5f);
            Assert.Equal(E_GameState.Pause, State);
            Assert.NotNull(GameObject.Find("PausedLabel"));
            Assert.True(GameObject.Find("CircleTween").GetComponent<Renderer>().enabled);

            // A new touch on the dot resumes play from the pause.
            PressDot();
            m_driver.Wait(0.2f);
            Assert.Equal(E_GameState.Gameplay, State);
        }

        [Fact]
        public void LeavingTheLineExplodesTheDotAndCountsTheHit()
        {
            StartPlaying();
            PressDot();
            // A 200-pixel sideways drag takes the dot off the line within the first tenth of a
            // second.
            DragBy(200, 0);
            m_driver.Wait(0.1f);

            Assert.NotEqual(E_GameState.Gameplay, State);
            Assert.True(CharacterDot.Instance.m_explodingParticles.isPlaying);
            Assert.False(CharacterDot.Instance.Moving);
            // The hit is counted in PlayerPrefs, here 1 under HitSegment0.
            Assert.Equal(1, PlayerPrefs.GetInt("HitSegment0"));
        }
    }
}
