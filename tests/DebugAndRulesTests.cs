/*
 * Starts the game with debug modes named in the GAME_DEBUG environment variable and checks the
 * effect of each mode. It then checks the rate-me timing rules and how the language is chosen from
 * GAME_LANGUAGE. Both variables are cleared in finally blocks, so later tests start without them.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The debug modes set in the scene, and the rules of rating, language and power-ups.</summary>
    public class DebugAndRulesTests : HostTest
    {
        void StartWithDebug(string modes)
        {
            // The variable is read while the game starts. The finally clears it even if
            // StartPlaying throws.
            Environment.SetEnvironmentVariable("GAME_DEBUG", modes);
            try { StartPlaying(); }
            finally { Environment.SetEnvironmentVariable("GAME_DEBUG", null); }
        }

        /// <summary>
        /// A drag of 250 to the side takes the dot off the line, which loses the round unless a
        /// mode prevents it.
        /// </summary>
        void LeaveTheLine()
        {
            PressDot();
            DragBy(250, 0);
            m_driver.Wait(0.5f);
        }

        [Fact]
        public void GodModeKeepsTheDotAlive()
        {
            StartWithDebug("m_godMode");
            LeaveTheLine();
            Assert.Equal(E_GameState.Gameplay, State);
            // No explosion particles play, so the dot did not die.
            Assert.False(CharacterDot.Instance.m_explodingParticles.isPlaying);
        }

        [Fact]
        public void AllUnlockedOpensEverySegment()
        {
            StartWithDebug("m_allUnlocked");
            var tiles = GameObject.FindWithTag("Tiles").GetComponent<TilesManager>();
            // Nothing is left to unlock, and even the last segment, Segment5, is in play.
            Assert.Null(tiles.TileToUnlock);
            Assert.Contains(E_TileId.Segment5, tiles.m_gameplayTilesId);

            // No segment is left to unlock: the game-over screen hides its shutter.
            LeaveTheLine();
            m_driver.Wait(5f);
            Assert.NotNull(GameObject.Find("GameOverRank"));
            Assert.Null(GameObject.Find("SegmentShutter"));
        }

        [Fact]
        public void AlwaysResurrectAlwaysOffersContinue()
        {
            StartWithDebug("m_alwaysResurrect");
            LeaveTheLine();
            Assert.Equal(E_GameState.Resurrect, State);
            Assert.NotNull(GameObject.Find("ContinueScreen"));
        }

        [Fact]
        public void AlwaysRateMeAsksOnEveryRestart()
        {
            StartWithDebug("m_alwaysShowRateMeScreen");
            LeaveTheLine();
            m_driver.Wait(5f);
            m_driver.Tap("Restart");
            m_driver.Wait(0.5f);
            Assert.NotNull(GameObject.Find("RateMe"));
        }

        [Fact]
        public void TheLanguageTestModeSwitchesTheTexts()
        {
            // Modes are separated by commas, and a mode that needs a value takes the form
            // name=value.
            StartWithDebug("m_langTestMode,m_langToTest=French");
            Assert.Equal("APPUIE", GameObject.Find("game_press_me").GetComponent<TextMesh>().text);
        }

        [Fact]
        public void RateMeTimeNeedsAnHourADayAScoreOrUnlockAndNoRecentAd()
        {
            StartPlaying();
            var rate = RateMeLikeMe.Instance;
            // A score must beat m_minimumScores: 31 passes and 30 fails.
            rate.m_minimumScores = 30;
            // The install time defaults to now, which is under the one-hour minimum.
            Assert.False(rate.IsRateMeTime(100, true)); // installed less than an hour ago

            PlayerPrefs.SetString("_installTime", DateTime.UtcNow.AddHours(-2).Ticks.ToString());
            Assert.True(rate.IsRateMeTime(31, false));
            Assert.False(rate.IsRateMeTime(30, false));
            // Unlocking a segment is enough on its own, even with a score of 0.
            Assert.True(rate.IsRateMeTime(0, true));

            // An ad shown fifty seconds ago blocks the request.
            PlayerPrefs.SetString("_adsShownTime", DateTime.UtcNow.AddSeconds(-50).Ticks.ToString());
            Assert.False(rate.IsRateMeTime(31, false));
            PlayerPrefs.DeleteKey("_adsShownTime");

            // A rate-me request shown twelve hours ago is within the day-long wait.
            PlayerPrefs.SetString("_rateMeLastTime", DateTime.UtcNow.AddHours(-12).Ticks.ToString());
            Assert.False(rate.IsRateMeTime(31, false));
            PlayerPrefs.DeleteKey("_rateMeLastTime");

            // _ratedShowTimes at 3 does not block the request, but _likedShowTimes at 1 does.
            PlayerPrefs.SetInt("_ratedShowTimes", 3);
            Assert.True(rate.IsRateMeTime(31, false));
            PlayerPrefs.SetInt("_likedShowTimes", 1);
            Assert.False(rate.IsRateMeTime(31, false));

            // m_showAlways overrides every rule, even with a score of 0 and no unlock.
            rate.m_showAlways = true;
            Assert.True(rate.IsRateMeTime(0, false));
        }

        [Fact]
        public void TheFirstLanguageComesFromTheSystemAndThenStays()
        {
            try
            {
                Environment.SetEnvironmentVariable("GAME_LANGUAGE", "German");
                StartPlaying();
                // German is stored as country code DE and language index 3.
                Assert.Equal(("DE", 3), (PlayerPrefs.GetString("Language_CountryCode"), PlayerPrefs.GetInt("Language")));

                Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Korean");
                // The stored choice wins over a new system language.
                Restart();
                Assert.Equal("DE", GameObject.Find("LanguageCode").GetComponent<TextMesh>().text);

                // After the prefs are cleared, an unknown system language falls back to EN.
                PlayerPrefs.DeleteAll();
                Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Unknown");
                Restart();
                Assert.Equal("EN", PlayerPrefs.GetString("Language_CountryCode"));
            }
            finally { Environment.SetEnvironmentVariable("GAME_LANGUAGE", null); }
        }
    }
}
