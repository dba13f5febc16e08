/*
 * Plays GameScene through HostTest's driver to check the pause screen's About popup, the rating
 * and like popups, the like button's blink, the sound and language buttons and a start in French.
 * Helpers first bring the game to a set state. PauseAGame presses, drags briefly and releases the
 * dot, then waits for the pause screen. RestartAfterAnUnlock backdates the install time, sets
 * ProgressScore to 149, loses a short round and taps Restart. Results are read from scene objects
 * found by name, PlayerPrefs counters, the host's lists of opened URLs and played clips, and
 * LocalizedText components.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The pause screen's buttons, the popups, sound, language, power-ups and debug modes, through the host.</summary>
    public class MenuTests : HostTest
    {
        /// <summary>
        /// A name counts as shown only while GameObject.Find can reach an active object with it.
        /// </summary>
        static bool Shown(string name) => GameObject.Find(name) != null;

        void PauseAGame()
        {
            PressDot();
            // The 30-pixel drag makes the touch a real hold before the release, and the two-second
            // wait gives the pause screen time to appear before its buttons are tapped.
            DragBy(0, 30);
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(2f);
        }

        /// <summary>Ends a round that unlocks a segment, then restarts: a time when the game may ask for a rating.</summary>
        void RestartAfterAnUnlock()
        {
            // The install time is stored as UTC ticks, two hours before now.
            PlayerPrefs.SetString("_installTime", DateTime.UtcNow.AddHours(-2).Ticks.ToString());
            // With ProgressScore one point short of 150, the short climb below is enough to unlock
            // the next segment.
            PlayerPrefs.SetInt("ProgressScore", 149);
            PressDot();
            DragBy(0, 60);
            // The 250-pixel sideways drag leaves the line and ends the round, and six seconds let
            // the end screens appear before Restart is tapped.
            DragBy(250, 0);
            m_driver.Wait(6f);
            m_driver.Tap("Restart");
            m_driver.Wait(0.5f);
        }

        [Fact]
        public void AboutOpensFromThePauseScreenAndItsCloseGoesBackToPlay()
        {
            StartPlaying();
            PauseAGame();
            m_driver.Tap("AboutOpen");
            m_driver.Wait(0.2f);
            Assert.Equal(E_GameState.About, State);
            Assert.True(Shown("About"));

            m_driver.Tap("AboutClose");
            m_driver.Wait(0.2f);
            Assert.False(Shown("About"));
            Assert.Equal(E_GameState.Pause, State);
            PressDot();
            m_driver.Wait(0.3f);
            Assert.Equal(E_GameState.Gameplay, State);
        }

        [Fact]
        public void RateMeAsksOnARestartAndRatingEndsTheAsking()
        {
            StartPlaying();
            RestartAfterAnUnlock();
            Assert.True(Shown("RateMe"));
            // Each time the rating popup opens, _ratedShowTimes rises by one.
            Assert.Equal(1, PlayerPrefs.GetInt("_ratedShowTimes"));

            m_driver.Tap("Rate");
            Assert.Contains(Application.OpenedUrls, u => u.StartsWith("market://details?id="));
            // Rating stores 9999 in _ratedShowTimes, which ends the asking.
            Assert.Equal(9999, PlayerPrefs.GetInt("_ratedShowTimes"));
            m_driver.Tap("RateClose");
            m_driver.Wait(0.2f);
            Assert.False(Shown("RateMe"));
            Assert.Equal(E_GameState.BeforeGameplay, State);
        }

        [Fact]
        public void AfterThreeAsksLikeMeOpensInstead()
        {
            // Three earlier asks are stored before the start, so the same restart opens the like
            // popup in place of the rating one.
            PlayerPrefs.SetInt("_ratedShowTimes", 3);
            PlayerPrefs.Save();
            StartPlaying();
            RestartAfterAnUnlock();
            Assert.False(Shown("RateMe"));
            Assert.True(Shown("LikeMe"));
            Assert.Equal(1, PlayerPrefs.GetInt("_likedShowTimes"));

            m_driver.Tap("LikeClose");
            m_driver.Wait(0.2f);
            Assert.False(Shown("LikeMe"));
        }

        [Fact]
        public void TheLikeButtonBlinksUntilItOpensItsPageAndPrivacyOpensItsPage()
        {
            Start();
            m_driver.Wait(0.2f);
            m_driver.Tap("Privacy");
            // Privacy opens one URL even while the EULA is still shown.
            Assert.Single(Application.OpenedUrls);
            m_driver.Tap("Accept");
            m_driver.Wait(0.5f);

            var like = GameObject.Find("LikeMeGameplay").GetComponent<LikeMeGameplayButton>();
            bool blinked = false;
            // The button is sampled every sixtieth of a second for one second, recording whether
            // the second released sprite ever showed while the first was hidden.
            for (int i = 0; i < 60; i++) { m_driver.Wait(1f / 60); blinked |= like.m_releasedN2.activeSelf && !like.m_released.activeSelf; }
            Assert.True(blinked);

            m_driver.Tap("LikeMeGameplay");
            // Opening the like page adds the second opened URL, after the privacy one.
            Assert.Equal(2, Application.OpenedUrls.Count);
            Restart();
            m_driver.Wait(2f);
            like = GameObject.Find("LikeMeGameplay").GetComponent<LikeMeGameplayButton>();
            // After the restart the like page counts as opened, so the first released sprite stays
            // shown on every sampled frame.
            for (int i = 0; i < 60; i++) { m_driver.Wait(1f / 60); Assert.True(like.m_released.activeSelf); }
        }

        /// <summary>
        /// The effects source is the one AudioSource on the sound manager that is not the music
        /// source, and Single fails the test if there are more or fewer.
        /// </summary>
        static AudioSource Effects => SoundManager.Instance.GetComponents<AudioSource>().Single(a => a != SoundManager.Instance.m_mainSource);

        [Fact]
        public void TheSoundButtonTurnsSoundsAndMusicOffAndOn()
        {
            StartPlaying();
            m_driver.Tap("Sound");
            Assert.Equal(0, PlayerPrefs.GetInt("__sounds"));
            // The count is taken once sound is off, so no clip may be added during the round or
            // its loss.
            int played = Effects.m_played.Count;
            PressDot();
            m_driver.Wait(0.2f);
            Assert.False(SoundManager.Instance.m_mainSource.isPlaying);
            DragBy(250, 0);
            m_driver.Wait(6f);
            Assert.Equal(played, Effects.m_played.Count);

            // The round is restarted before sound is turned back on, so the second half checks a
            // fresh round.
            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);
            m_driver.Tap("Sound");
            Assert.Equal(1, PlayerPrefs.GetInt("__sounds"));
            PressDot();
            m_driver.Wait(0.2f);
            Assert.True(SoundManager.Instance.m_mainSource.isPlaying);
            DragBy(250, 0);
            m_driver.Wait(0.2f);
            // With sound on again, the loss plays the clip named gameOver on the effects source.
            Assert.Contains(Effects.m_played, c => c.name == "gameOver");
        }

        /// <summary>
        /// Joins the LanguageProp of each active Language component under LanguageFlags, so the
        /// result equals a single code only when exactly one flag is active.
        /// </summary>
        static string ActiveFlag() => string.Join(",", GameObject.Find("LanguageFlags").GetComponentsInChildren<Language>().Select(l => l.LanguageProp));

        [Fact]
        public void TheLanguageButtonCyclesTheLanguagesAndKeepsTheChoice()
        {
            StartPlaying();
            var seen = new System.Collections.Generic.List<string>();
            // Seven taps pass through every language, and the shown code and the active flag must
            // agree at each step.
            for (int i = 0; i < 7; i++)
            {
                seen.Add(GameObject.Find("LanguageCode").GetComponent<TextMesh>().text);
                Assert.Equal(seen.Last(), ActiveFlag());
                m_driver.Tap("Language");
            }
            Assert.Equal(new[] { "EN", "CN", "FR", "DE", "KR", "PL", "ES" }, seen);
            // The loop's seven taps wrap back to EN, so one more tap picks CN, which the restart
            // must keep.
            m_driver.Tap("Language");
            Restart();
            m_driver.Wait(0.2f);
            Assert.Equal("CN", GameObject.Find("LanguageCode").GetComponent<TextMesh>().text);
            Assert.Equal("CN", ActiveFlag());
        }

        [Fact]
        public void WithFrenchAsTheDeviceLanguageEveryScreenIsFrench()
        {
            // The French texts are read from the game's Resources folder into an id-to-text map.
            var french = XDocument.Load(Path.Combine(Resources.Folder, "Lang", "fr", "Texts.xml")).Descendants("text").ToDictionary(t => (string)t.Attribute("id"), t => t.Value);
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
            try
            {
                StartPlaying();
                // Each popup scene is loaded on top of GameScene so that its LocalizedText objects
                // exist alongside the game's own.
                foreach (var screen in new[] { "About", "RateMe", "LikeMe", "Continue", "GameOverRank" })
                    SceneManager.LoadScene(screen, LoadSceneMode.Additive);
                m_driver.Wait(0.1f);
            }
            finally { Environment.SetEnvironmentVariable("GAME_LANGUAGE", null); }

            // Every text but the markers is placed, in French.
            var texts = UnityEngine.Object.FindObjectsOfType<LocalizedText>();
            // The placed ids must match the French ids that do not start with marker_, each id
            // once, since both sorted sequences are compared whole.
            Assert.Equal(french.Keys.Where(id => !id.StartsWith("marker_")).OrderBy(id => id), texts.Select(t => t.m_id).OrderBy(id => id));
            foreach (var text in texts) Assert.Equal(french[text.m_id], text.GetComponent<TextMesh>().text);
        }
    }
}
