/*
 * Plays GameScene through the host to check sign-in, score reports, rank labels, leaderboard
 * buttons, the cloud save round trip and sharing. Tests lose a round with a set score, wait for
 * the end screen, tap buttons by object name, then assert on the log, Social.localUser,
 * PlayerPrefs and the ad adapter's non-public flag.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Sign-in, leaderboards, cloud save and sharing, through the host.</summary>
    public class RankingTests : HostTest
    {
        /// <summary>
        /// Reads the TextMesh text of the named object; Find returns null for a missing or inactive
        /// object, so a hidden label fails the test with an exception.
        /// </summary>
        static string Label(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;

        /// <summary>
        /// Reads p_blockBGAds from the first AdAdapter in the scene; the property is not public, so
        /// it is read by reflection.
        /// </summary>
        static bool AdsHeldBack => (bool)typeof(AdAdapter).GetProperty("p_blockBGAds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(UnityEngine.Object.FindObjectOfType<AdAdapter>());


        [Fact]
        public void SigningInReportsTheScoresShowsTheRanksAndLastsToTheNextStart()
        {
            StartPlaying();
            LoseWithScore(4);
            m_driver.Wait(5f);
            int best = StatsManager.Instance.HighScore;
            // Signing in swaps the Login button for Leaderboards and reports the high score and
            // the total at once.
            m_driver.Tap("Login");
            Assert.Null(GameObject.Find("Login"));
            Assert.NotNull(GameObject.Find("Leaderboards"));
            Assert.True(Social.localUser.authenticated);
            Assert.True(Logged("Social: score " + best + " reported to best"));
            Assert.True(Logged("Social: score " + StatsManager.Instance.TotalDistance + " reported to total"));

            m_driver.Wait(3f);
            // Both rank labels read 1st once the ranks have loaded.
            Assert.Equal(("1st", "1st"), (Label("BestRank"), Label("TotalRank")));

            // After a restart the user starts signed out and is signed in again within half a
            // second, so sign-in carries over between runs.
            Restart();
            Assert.False(Social.localUser.authenticated);
            m_driver.Wait(0.5f);
            Assert.True(Social.localUser.authenticated);
        }

        [Fact]
        public void TheLeaderboardButtonsShowTheBoards()
        {
            StartPlaying();
            LoseWithScore(2);
            m_driver.Wait(5f);
            m_driver.Tap("Login");
            m_driver.Tap("Leaderboards");
            Assert.True(Logged("Social: leaderboards shown"));
            Assert.True(AdsHeldBack);
            m_driver.Tap("LeaderboardBest");
            Assert.True(Logged("Social: leaderboard best shown"));
            m_driver.Tap("LeaderboardTotal");
            Assert.True(Logged("Social: leaderboard total shown"));
        }

        [Fact]
        public void TheCloudSaveIsWrittenAfterAnUnlockAndLoadedByTheNextRun()
        {
            // These settings let the UnlockNow button be tapped after the first round.
            UseSettings(("unlockNowProbability", "1"), ("unlockNowDownLevel", "-1"));
            StartPlaying();
            LoseWithScore(7);
            m_driver.Wait(5f);
            m_driver.Tap("UnlockNow");
            m_driver.Wait(3f);
            // Unlocking and then restarting writes the cloud save.
            m_driver.Tap("Restart");
            m_driver.Wait(2.5f);
            Assert.True(Logged("Saved data"));

            // The next run on a new device: the cloud has the state, PlayerPrefs do not.
            File.Delete(Path.Combine(m_dataPath, "playerprefs.txt"));
            // Both the prefs file and the prefs in memory are cleared, so only the cloud holds the
            // history.
            PlayerPrefs.DeleteAll();
            Restart();
            m_driver.Wait(0.2f);
            m_driver.Tap("Accept");
            m_driver.Wait(1f);
            // Local history is still empty before the cloud state is loaded.
            Assert.Empty(PlayerPrefsX.GetIntArray("_historyScores"));
            PressDot();
            DragBy(250, 0);
            m_driver.Wait(6f);
            // A second unlock and restart is what brings the load and parse of the cloud state.
            m_driver.Tap("UnlockNow");
            m_driver.Wait(3f);
            m_driver.Tap("Restart");
            m_driver.Wait(2.5f);

            Assert.True(Logged("GAMESTATE LOADED AND PARSED"));
            // The single 7 is the first run's score, restored from the cloud.
            Assert.Equal(7, PlayerPrefsX.GetIntArray("_historyScores").Single());
        }

        [Fact]
        public void SharingPostsTheBestScoreAndHoldsBackTheAds()
        {
            StartPlaying();
            LoseWithScore(3);
            m_driver.Wait(5f);
            // The post carries the high score, and ads stay held back until about a second later.
            m_driver.Tap("Facebook");
            Assert.Contains(FB.Posts, p => p.Contains(StatsManager.Instance.HighScore.ToString()));
            Assert.True(AdsHeldBack);
            m_driver.Wait(1f);
            Assert.False(AdsHeldBack);

            m_driver.Tap("Twitter");
            Assert.True(Logged("Share intent (twi)"));
            Assert.True(AdsHeldBack);
            // Leaving and returning to the app, then a second's wait, lets ads run again after the
            // share intent.
            m_driver.Pause(true);
            m_driver.Pause(false);
            m_driver.Wait(1f);
            Assert.False(AdsHeldBack);

            // A share button hidden and shown again shakes with one sequence, as before.
            var twitter = GameObject.Find("Twitter");
            // Counts playing tweens before two hide-and-show cycles; an equal count after means
            // showing the button again starts no extra shake sequence.
            int tweens = DG.Tweening.DOTween.TotalPlayingTweens();
            for (int i = 0; i < 2; i++)
            {
                twitter.SetActive(false);
                twitter.SetActive(true);
                m_driver.Wait(2.5f);
            }
            Assert.Equal(tweens, DG.Tweening.DOTween.TotalPlayingTweens());
        }
    }
}
