/*
 * Plays rounds to their end through the host and checks what the game-over screen shows and what
 * is kept afterwards. The checks cover best score, total distance, segment progress, restart,
 * label formatting and the score history. LoseARound climbs, leaves the line and waits for the
 * game-over screen, returning the score read just after the loss. Some tests write PlayerPrefs or
 * set StatsManager fields directly, to reach a state without playing many rounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The end of a round, the game-over screen, progress and restart, through the host.</summary>
    public class GameOverTests : HostTest
    {
        /// <summary>Climbs a little, then leaves the line, and waits for the game-over screen.</summary>
        int LoseARound(float climb = 150)
        {
            PressDot();
            DragBy(0, climb);
            m_driver.Wait(0.5f);
            DragBy(250, 0);
            // The score is read right after the fatal drag, before the five-second wait for the
            // game-over screen.
            int score = StatsManager.Instance.Score;
            m_driver.Wait(5f);
            return score;
        }

        static string Label(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;

        [Fact]
        public void ALostRoundShowsItsResultsAndANewBestIsKept()
        {
            StartPlaying();
            int score = LoseARound();

            Assert.True(score > 0);
            Assert.Equal(E_GameState.GameOver, State);
            Assert.Equal(score.ToString(), Label("RunScore"));
            Assert.Equal(score.ToString(), Label("BestScore"));
            // After a single round, the total distance equals that round's score.
            Assert.Equal(score.ToString(), Label("TotalDistance"));
            // AudioSource.m_played holds the clips each source has played, and one of them must be
            // the personal-best sound.
            Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>().SelectMany(a => a.m_played), c => c != null && c.name == "personalBest");

            Restart();
            m_driver.Wait(0.5f);
            // The best and the total are still kept after the restart.
            Assert.Equal(score, StatsManager.Instance.HighScore);
            Assert.Equal(score, StatsManager.Instance.TotalDistance);
        }

        [Fact]
        public void RoundsAddUpToUnlockTheNextSegment()
        {
            StartPlaying();
            int first = LoseARound();
            var tiles = GameObject.FindWithTag("Tiles").GetComponent<TilesManager>();
            Assert.Equal(first, tiles.ProgressScore);
            Assert.Equal(E_TileId.Segment4, tiles.TileToUnlock.m_tile.m_id);

            // A progress of 149 plus the next round's score is enough to unlock Segment4.
            PlayerPrefs.SetInt("ProgressScore", 149);
            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);
            LoseARound();

            Assert.True(GameObject.Find("GameOverRank").GetComponent<GameOverAnimation>().m_segmentUnlocked);
            Assert.Equal(1, PlayerPrefs.GetInt("__is_unlockedSegment4"));
            // After the unlock, progress starts again from 0 and the next target becomes Segment5.
            Assert.Equal(0, tiles.ProgressScore);
            Assert.Equal(E_TileId.Segment5, tiles.TileToUnlock.m_tile.m_id);

            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);
            // From the next round, the unlocked segment is among the playable tiles.
            Assert.Contains(E_TileId.Segment4, tiles.m_gameplayTilesId);
        }

        [Fact]
        public void RestartPutsTheDotBackForANewRound()
        {
            StartPlaying();
            LoseARound();
            Assert.NotNull(GameObject.Find("GameOverRank"));
            // On the game-over screen the tiles are faded to alpha 0, and after the restart they
            // are back at 1.
            Assert.Equal(0f, GameObject.Find("ActiveTiles").GetComponentInChildren<Renderer>().material.color.a, 2);

            m_driver.Tap("Restart");
            m_driver.Wait(1.5f);
            Assert.Equal(1f, GameObject.Find("ActiveTiles").GetComponentInChildren<Renderer>().material.color.a, 2);

            Assert.Null(GameObject.Find("GameOverRank"));
            Assert.Equal(E_GameState.BeforeGameplay, State);
            Assert.Equal(0, StatsManager.Instance.Score);
            // The lowest tile by height is the starting segment.
            var bottom = GameObject.Find("ActiveTiles").transform.Cast<Transform>().OrderBy(t => t.position.y).First();
            Assert.Equal(E_TileId.Segment0, bottom.GetComponent<Tile>().m_id);
            Assert.Equal(GameObject.FindWithTag("DotPlaceholder").transform.position.y, CharacterDot.Instance.transform.position.y, 2);

            PressDot();
            m_driver.Wait(0.3f);
            Assert.Equal(E_GameState.Gameplay, State);
        }

        [Fact]
        public void TheGameOverLabelsFormatRanksAndScores()
        {
            StartPlaying();
            LoseARound();
            var text = GameObject.Find("GameOverRank").GetComponent<GameOverTextAnim>();

            // Ranks up to 99,999 get an ordinal with thousands separators. Larger ranks are cut to
            // thousands with k+, so 123456 becomes 123k+, or to millions with one decimal and M+,
            // so 2500000 becomes 2.5M+.
            string Rank(int rank) { text.BestRank = rank; return Label("BestRank"); }
            Assert.Equal(new[] { "1st", "2nd", "3rd", "11th", "99,999th", "123k+", "2.5M+" },
                new[] { 1, 2, 3, 11, 99999, 123456, 2500000 }.Select(Rank));
            text.TotalDistance = 1234567;
            Assert.Equal("1,234,567", Label("TotalDistance"));
        }

        [Fact]
        public void TheHistoryKeepsFiftyRunsAboveFive()
        {
            StartPlaying();
            var stats = StatsManager.Instance;
            // The runs are 5 and 3, then 10 to 61, which makes 52 runs.
            foreach (int score in new[] { 5, 3 }.Concat(Enumerable.Range(10, 52)))
            {
                stats.Score = score;
                stats.UpdateHistoryScoresAndDistance();
            }

            int[] history = PlayerPrefsX.GetIntArray("_historyScores");
            // Scores of 5 and 3 are not above five and are dropped. Of the 52 left, only the last
            // 50 are kept, which gives 12 to 61.
            Assert.Equal(Enumerable.Range(12, 50), history);
            Assert.Equal(50, PlayerPrefsX.GetStringArray("_historyTimes").Length);
            // The total distance still counts every run, including 5 and 3.
            Assert.Equal(8 + Enumerable.Range(10, 52).Sum(), stats.TotalDistance);
        }
    }
}
