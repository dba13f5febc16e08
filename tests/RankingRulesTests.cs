/*
 * Drives a running GameScene to check the Game Center adapter's leaderboard throttling, the cloud
 * save's encoding and decode failure, and what StatsManager reports when a round ends. Each test
 * starts play, signs in where needed, moves time on through m_driver and reads the captured
 * Debug.Lines log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>IOSGameCenter's and IOSSaveGame's rules and StatsManager's reports, in a running GameScene.</summary>
    public class RankingRulesTests : HostTest
    {
        /// <summary>
        /// Every test reaches the ranking object through the adapter singleton; the cast further
        /// down expects it to be IOSGameCenter.
        /// </summary>
        static IRanking Ranking => RankingCloudAdapter.Instance.p_rankingInstance;

        /// <summary>
        /// Counts only lines equal to text, so a line logged twice counts twice.
        /// </summary>
        static int Count(string text) => Debug.Lines.Count(l => l == text);

        [Fact]
        public void LeaderboardLoadsComeOnceInTwoSecondsAndChainTheBoards()
        {
            StartPlaying();
            Ranking.Login();
            m_driver.Wait(4.5f);
            Debug.Lines.Clear();

            var gameCenter = (IOSGameCenter)Ranking;
            // Two calls in a row: the test expects the first to log "A11" twice and reach the
            // total board, and the second, inside two seconds, to add nothing.
            gameCenter.UpdateRankings();
            gameCenter.UpdateRankings();
            Assert.Equal(2, Count("A11"));
            Assert.True(Logged("A22total ::total"));

            m_driver.Wait(2.1f);
            // After 2.1 s the window has passed, so a new load adds two more lines, four in all.
            gameCenter.UpdateRankings();
            Assert.Equal(4, Count("A11"));
        }

        [Fact]
        public void TheCloudSaveIsBase64AndACorruptSaveFails()
        {
            StartPlaying();
            var save = RankingCloudAdapter.Instance.p_saveGameInstance;
            Assert.True(save.p_IsAuthenticated);
            save.SaveGame("abc");
            // YWJj is the Base64 form of "abc".
            Assert.Contains("SaveGame=YWJj", File.ReadAllLines(Path.Combine(m_dataPath, "icloud.txt")));

            // The resolver keeps its first argument.
            save.StartLoadingSavedGames((a, b) => a);
            m_driver.Wait(0.1f);
            Assert.Equal("abc", save.p_loadedGamestate);

            // %%% is not Base64, so decoding fails, the loaded state stays null and the exception
            // is logged.
            File.WriteAllText(Path.Combine(m_dataPath, "icloud.txt"), "SaveGame=%%%\n");
            save.StartLoadingSavedGames((a, b) => a);
            m_driver.Wait(0.1f);
            Assert.Null(save.p_loadedGamestate);
            Assert.True(Logged("Cloud decode Exception"));
        }

        [Fact]
        public void GameOverReportsANewBestAndTheTotalWhenSignedIn()
        {
            StartPlaying();
            var stats = StatsManager.Instance;
            // Restarts the round, clears the log and sets the stats, so the only report lines are
            // the ones GameOver writes.
            void EndARound(int best, int total, int score)
            {
                GameManager.Instance.RestartGame();
                Debug.Lines.Clear();
                (stats.HighScore, stats.TotalDistance, stats.Score) = (best, total, score);
                GameManager.Instance.GameOver();
            }

            // Not signed in yet, so nothing is reported.
            EndARound(10, 100, 20);
            Assert.False(Logged("reported to"));

            Ranking.Login();
            m_driver.Wait(4f);
            // Score 20 beats best 10, so it goes to best; the total becomes 100 + 20 = 120.
            EndARound(10, 100, 20);
            Assert.True(Logged("Social: score 20 reported to best"));
            Assert.True(Logged("Social: score 120 reported to total"));

            m_driver.Wait(4f);
            // Score 15 is below best 20, so only the total, 100 + 15 = 115, is sent.
            EndARound(20, 100, 15);
            Assert.False(Logged("reported to best"));
            Assert.True(Logged("Social: score 115 reported to total"));
        }
    }
}
