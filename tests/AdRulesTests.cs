/*
 * Checks the rules that decide when Continue is offered, when full-screen ads may show and when
 * the double-multiplier reward is picked, by calling GameManager, AdAdapter and RewardLogic
 * directly in a started game rather than through taps. OffersContinue writes a best and a score
 * into StatsManager, triggers a loss and reads the resulting game state. EndGame closes each round
 * so the next call counts as a new game. The time rules are driven by writing UTC tick timestamps
 * into PlayerPrefs.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>AdAdapter's and RewardLogic's rules, in a running GameScene.</summary>
    public class AdRulesTests : HostTest
    {
        /// <summary>
        /// The best is set before the score, and then HasLost decides. A true result means the game
        /// went to Resurrect, the state in which the Continue screen is shown.
        /// </summary>
        static bool OffersContinue(int score, int highScore)
        {
            StatsManager.Instance.HighScore = highScore;
            StatsManager.Instance.Score = score;
            GameManager.Instance.HasLost();
            return State == E_GameState.Resurrect;
        }

        /// <summary>
        /// Ends the round, so the next OffersContinue starts a new game for the once-a-game rule.
        /// </summary>
        static void EndGame() => GameManager.Instance.GameOver();

        [Fact]
        public void ContinueNeedsAScoreNearTheBestOnceAGame()
        {
            StartPlaying();
            Assert.False(OffersContinue(20, 100)); // under the minimum score
            EndGame();
            Assert.True(OffersContinue(90, 100)); // over the independent fraction
            Assert.False(OffersContinue(95, 100)); // once a game
            EndGame();
            Assert.True(OffersContinue(60, 100)); // over the relative fraction after enough games
            EndGame();
            Assert.False(OffersContinue(60, 100)); // the relative rule counts its games again
            EndGame();
            Assert.False(OffersContinue(100, 100)); // not a score at the best
        }

        [Fact]
        public void FullScreenAdsWaitForTheFreeTimeAndTheTimeBetweenAds()
        {
            StartPlaying();
            var ads = Object.FindObjectOfType<AdAdapter>();
            // Right after the first start, the ad-free time has not yet passed.
            Assert.False(ads.IsTimeAllowShowFullAds());

            // A free time stored as ticks ten minutes in the past marks it as over.
            PlayerPrefs.SetString("_adsFreeTime", System.DateTime.UtcNow.AddMinutes(-10).Ticks.ToString());
            Assert.True(ads.IsTimeAllowShowFullAds());

            // An ad shown thirty seconds ago is too recent for another one.
            PlayerPrefs.SetString("_adsShownTime", System.DateTime.UtcNow.AddSeconds(-30).Ticks.ToString());
            Assert.False(ads.IsTimeAllowShowFullAds());

            // m_showAlways overrides both time rules.
            ads.m_showAlways = true;
            Assert.True(ads.IsTimeAllowShowFullAds());
        }

        [Fact]
        public void RewardLogicOffersTheDoubleMultiplierUntilItRuns()
        {
            // With unlockNowProbability at 0, a roll of 0.3 cannot pick UnlockNow.
            UseSettings(("unlockNowProbability", "0"));
            StartPlaying();
            var logic = new RewardLogic();
            Assert.Equal(RewardLogic.RewardType.DoubleMultipler, logic.DetermineRewardType(0.3f));
            Assert.False(logic.IsDoubleMultiplerOn());

            logic.SetDoubleMultiplerTimer();
            Assert.True(logic.IsDoubleMultiplerOn());
            // Ten minutes, or 600 seconds, minus the moment taken by the call itself.
            Assert.InRange(logic.DoubleMultiplerTimeLeft(), 599, 600);
            // While the multiplier runs, the same roll gives Nothing.
            Assert.Equal(RewardLogic.RewardType.Nothing, logic.DetermineRewardType(0.3f));
        }

        [Fact]
        public void AFailedRewardAdLoadIsTriedAgain()
        {
            UseNetwork("Heyzap");
            // The first reward-ad fetch fails, so no reward ad is ready at the start.
            StartPlaying(() => Heyzap.HZIncentivizedAd.Ad.FailNextFetch = true);
            var ads = Object.FindObjectOfType<AdAdapter>();
            Assert.False(ads.IsUnityAdsReady());

            // Within 61 seconds of game time a new fetch has been made and has succeeded.
            m_driver.Wait(61f);
            Assert.True(ads.IsUnityAdsReady());
        }
    }
}
