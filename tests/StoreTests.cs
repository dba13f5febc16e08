/*
 * Exercises the Remove Ads purchase in a running scene. A tap connects the store, an unpaid
 * attempt leaves the button and the banners in place, while a paid one, fed in through StorePays,
 * removes the button, stops banners and notifications and lasts past a restart.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Remove Ads through ProductManager and the store.</summary>
    public class StoreTests : HostTest
    {
        /// <summary>
        /// How many Remove Ads the ProductManager records as owned.
        /// </summary>
        static int RemoveAdsOwned => ProductManager.instance.GetProductInfo("Remove Ads").amount;

        /// <summary>The store's answer for a paid purchase: set by tests alone, as the store stand-in answers unpaid.</summary>
        static void StorePays(string storeId) =>
            ProductManager.instance.m_productStoreManager.OnPurchaseSuccessful(new StoreTransactionInfo { productIdentifier = storeId });

        [Fact]
        public void RemoveAdsGoesToTheStoreAndUnpaidNothingChanges()
        {
            StartPlaying();
            m_driver.Wait(10f);
            Debug.Lines.Clear();
            // The first tap connects the store; nothing is bought, so the button stays.
            m_driver.Tap("RemoveAdsButton");
            Assert.True(Logged("IAPDummyAdapter Dummy Connect"));
            Assert.Equal(0, RemoveAdsOwned);
            Assert.NotNull(GameObject.Find("RemoveAds"));

            Debug.Lines.Clear();
            // A second tap does not connect again.
            m_driver.Tap("RemoveAdsButton");
            Assert.False(Logged("IAPDummyAdapter Dummy Connect"));

            PressDot();
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(0.5f);
            // Without the purchase, a press and release still brings a banner.
            Assert.True(Logged("label=ShowBanner"));
        }

        [Fact]
        public void PaidRemoveAdsTakesTheAdsAwayForGood()
        {
            // Puts the ad-free time an hour in the past, so the absence of ads below comes from
            // the purchase.
            PlayerPrefs.SetString("_adsFreeTime", System.DateTime.UtcNow.AddHours(-1).Ticks.ToString());
            PlayerPrefs.Save();
            StartPlaying();
            float removeAdsY = GameObject.Find("RemoveAds").GetComponent<GUIAdjuster>().m_Yviewport;
            m_driver.Tap("RemoveAdsButton");
            StorePays("removeads");
            m_driver.Wait(0.1f);

            Assert.Equal(1, RemoveAdsOwned);
            Assert.Null(GameObject.Find("RemoveAds"));
            // RacerAd moves up to the height the Remove Ads button held.
            Assert.Equal(removeAdsY, GameObject.Find("RacerAd").GetComponent<GUIAdjuster>().m_Yviewport);

            PressDot();
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Pause(true);
            // While paused after buying, no notification is scheduled.
            Assert.Empty(SA_Singleton<AndroidNotificationManager>.Instance.Scheduled);
            m_driver.Pause(false);
            PressDot();
            DragBy(250, 0);
            m_driver.Wait(5f);
            m_driver.Tap("Restart");
            m_driver.Wait(0.5f);
            Assert.False(Logged("label=ShowBanner"));
            // A finished round shows no banner and records no ad time.
            Assert.False(PlayerPrefs.HasKey("_adsShownTime"));
            Assert.Equal(E_GameState.BeforeGameplay, State);

            Restart();
            m_driver.Wait(0.2f);
            Assert.Equal(1, RemoveAdsOwned);
            Assert.Null(GameObject.Find("RemoveAds"));

            // A second manager is destroyed at once and leaves the first one in place.
            new GameObject("ProductManager").AddComponent<ProductManager>();
            // Unity carries out Destroy at the end of the frame, so the wait lets it happen before
            // the count is checked.
            m_driver.Wait(0.1f);
            Assert.Equal(1, RemoveAdsOwned);
        }
    }
}
