/*
 * Plays the ad flows through the host's input driver: the banner on pause, Continue after a reward
 * ad, the victory rewards and an interstitial before a restart. Most of these run once for Heyzap
 * and once for ironSource through UseNetwork. The tests judge each outcome by scene objects looked
 * up by name, by the game state, by PlayerPrefs keys and by the log lines the ad code writes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Banner, Continue, rewards and interstitial, with each ad network, through the host.</summary>
    public class AdsTests : HostTest
    {

        /// <summary>
        /// GameObject.Find returns only active objects, so null here means the screen is hidden.
        /// </summary>
        static GameObject Active(string name) => GameObject.Find(name);

        [Theory, InlineData("Heyzap"), InlineData("ironSource")]
        public void APauseShowsTheBannerAndAResumeHidesIt(string network)
        {
            UseNetwork(network);
            StartPlaying();
            var score = GameObject.Find("Score").transform;
            // Pressing the dot, moving it up 50 and letting go where the pointer is pauses the
            // round.
            PressDot();
            DragBy(0, 50);
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(0.5f);

            // While the banner shows, the score label sits lower, at y -0.95.
            Assert.Equal(-0.95f, score.position.y, 3);
            Assert.True(Logged("label=ShowBanner"));

            PressDot();
            m_driver.Wait(0.2f);
            // After pressing the dot again to resume, the label is back at 0.
            Assert.Equal(0f, score.position.y, 3);
            Assert.True(Logged("label=HideBanner"));
        }

        [Theory, InlineData("Heyzap"), InlineData("ironSource")]
        public void ContinueBringsTheDotBackAfterTheRewardAd(string network)
        {
            // A minimumScoreThreshold of 3 lets a score of 8 against a best of 12 earn the
            // Continue offer.
            UseNetwork(network, ("minimumScoreThreshold", "3"));
            StartPlaying();
            StatsManager.Instance.HighScore = 12;
            LoseWithScore(8);
            m_driver.Wait(0.5f);
            Assert.Equal(E_GameState.Resurrect, State);
            Assert.NotNull(Active("ContinueScreen"));
            var background = Active("Background").GetComponent<Renderer>();
            // This is the colour of the first loss, kept so the next loss can be compared with it.
            Color gameOverColor = background.material.GetColor("_ColorUp");

            m_driver.Tap("Continue");
            m_driver.Wait(2f);
            Assert.Null(Active("ContinueScreen"));
            // A zero-length raycast at the dot's position hits the PositiveCollider layer, so the
            // dot was put back on the line.
            Assert.True(Physics2D.Raycast(CharacterDot.Instance.transform.position, Vector2.zero, Mathf.Infinity, LayerMask.GetMask("PositiveCollider")));

            // Pressing the dot resumes the round, and the score keeps counting.
            PressDot();
            m_driver.Wait(0.3f);
            Assert.Equal(E_GameState.Gameplay, State);
            Assert.True(StatsManager.Instance.Score > 0);

            // The next loss shows the game-over background as the first one did.
            DragBy(250, 0);
            m_driver.Wait(0.5f);
            Assert.Equal(gameOverColor, background.material.GetColor("_ColorUp"));
        }

        [Fact]
        public void ClosingContinueOrLettingItsTimerRunOutEndsTheRound()
        {
            // No network is named, so this runs with the default one.
            UseSettings(("minimumScoreThreshold", "3"), ("highScoreMultIndependent", "0.1"));
            StartPlaying();
            StatsManager.Instance.HighScore = 12;
            LoseWithScore(8);
            m_driver.Wait(0.5f);
            Assert.Equal(E_GameState.Resurrect, State);
            m_driver.Tap("Close");
            // Five seconds after Close, the round has gone to the game-over screen.
            m_driver.Wait(5f);
            Assert.Null(Active("ContinueScreen"));
            Assert.Equal(E_GameState.GameOver, State);
            Assert.NotNull(Active("GameOverRank"));

            // Restart begins a new game, so Continue may be offered once more.
            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);
            StatsManager.Instance.HighScore = 12;
            LoseWithScore(8);
            m_driver.Wait(0.5f);
            Assert.Equal(E_GameState.Resurrect, State);
            // With no tap at all, the Continue timer runs out within fourteen seconds.
            m_driver.Wait(14f);
            Assert.Null(Active("ContinueScreen"));
            Assert.Equal(E_GameState.GameOver, State);
        }

        [Theory, InlineData("Heyzap"), InlineData("ironSource")]
        public void TheDoubleMultiplierRewardStartsItsTimerAndDoublesTheProgress(string network)
        {
            UseNetwork(network);
            StartPlaying();
            LoseWithScore(5);
            // Six seconds give the game-over screen time to show its reward offer.
            m_driver.Wait(6f);
            var tiles = GameObject.FindWithTag("Tiles").GetComponent<TilesManager>();
            int progress = tiles.ProgressScore;
            Assert.NotNull(Active("DoubleMultiplier"));

            m_driver.Tap("DoubleMultiplier");
            m_driver.Wait(3f);
            Assert.Null(Active("DoubleMultiplier"));
            Assert.NotNull(Active("X2Timer"));
            // The minutes read 09: or 10:, depending on how much of the ten minutes has already
            // passed.
            Assert.Contains(Active("min").GetComponent<TextMesh>().text, new[] { "09:", "10:" });
            // The progress already earned is doubled, for example from 5 to 10.
            Assert.Equal(2 * progress, tiles.ProgressScore);
            Assert.True(new RewardLogic().IsDoubleMultiplerOn());
        }

        [Fact]
        public void TheFastForwardRewardMovesTheProgress()
        {
            // victoryRewardType 1 with fastForwardProbability 1 and a down level of -1 picks
            // FastForward, and unlockNowProbability 0 keeps UnlockNow from being chosen.
            UseNetwork("ironSource", ("victoryRewardType", "1"), ("fastForwardProbability", "1"), ("fastForwardDownLevel", "-1"), ("unlockNowProbability", "0"));
            StartPlaying();
            LoseWithScore(5);
            m_driver.Wait(6f);
            var tiles = GameObject.FindWithTag("Tiles").GetComponent<TilesManager>();
            int progress = tiles.ProgressScore;
            Assert.NotNull(Active("FastForwardShutter"));

            m_driver.Tap("FastForward");
            m_driver.Wait(3f);
            // Fast forward adds a fixed 30 to the progress.
            Assert.Equal(progress + 30, tiles.ProgressScore);
            Assert.Null(Active("FastForward"));
        }

        [Fact]
        public void TheUnlockNowRewardUnlocksTheSegment()
        {
            UseNetwork("Heyzap", ("unlockNowProbability", "1"), ("unlockNowDownLevel", "-1"));
            StartPlaying();
            LoseWithScore(5);
            m_driver.Wait(6f);
            m_driver.Tap("UnlockNow");
            m_driver.Wait(3f);

            // Segment4 is the first segment left to unlock in a new game.
            Assert.Equal(1, PlayerPrefs.GetInt("__is_unlockedSegment4"));
            Assert.True(GameObject.Find("GameOverRank").GetComponent<GameOverAnimation>().m_segmentUnlocked);
        }

        [Theory, InlineData("Heyzap"), InlineData("ironSource")]
        public void AnInterstitialShowsBeforeTheRestartWhenTheTimeRulesAllowIt(string network)
        {
            UseNetwork(network);
            // An ad-free time an hour in the past lets a full-screen ad show at once.
            PlayerPrefs.SetString("_adsFreeTime", System.DateTime.UtcNow.AddHours(-1).Ticks.ToString());
            PlayerPrefs.Save();
            StartPlaying();
            LoseWithScore(3);
            m_driver.Wait(5f);
            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);

            // _adsShownTime is written when the interstitial has been shown.
            Assert.True(PlayerPrefs.HasKey("_adsShownTime"));
            // Each network writes its own line when its ad closes.
            Assert.True(Logged(network == "Heyzap" ? "HAYZAP: adstate hide" : "SuperSonic:Close"));
            Assert.Equal(E_GameState.BeforeGameplay, State);
            Assert.Null(Active("GameOverRank"));
        }
    }
}
