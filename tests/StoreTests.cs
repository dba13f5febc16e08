using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Remove Ads through ProductManager and the store, and ProductManager's rules.</summary>
    public class StoreTests : HostTest
    {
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
            m_driver.Tap("RemoveAdsButton");
            Assert.True(Logged("IAPDummyAdapter Dummy Connect"));
            Assert.Equal(0, RemoveAdsOwned);
            Assert.NotNull(GameObject.Find("RemoveAds"));

            Debug.Lines.Clear();
            m_driver.Tap("RemoveAdsButton");
            Assert.False(Logged("IAPDummyAdapter Dummy Connect"));

            PressDot();
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Wait(0.5f);
            Assert.True(Logged("label=ShowBanner"));
        }

        [Fact]
        public void PaidRemoveAdsTakesTheAdsAwayForGood()
        {
            PlayerPrefs.SetString("_adsFreeTime", System.DateTime.UtcNow.AddHours(-1).Ticks.ToString());
            PlayerPrefs.Save();
            StartPlaying();
            float removeAdsY = GameObject.Find("RemoveAds").GetComponent<GUIAdjuster>().m_Yviewport;
            m_driver.Tap("RemoveAdsButton");
            StorePays("removeads");
            m_driver.Wait(0.1f);

            Assert.Equal(1, RemoveAdsOwned);
            Assert.Null(GameObject.Find("RemoveAds"));
            Assert.Equal(removeAdsY, GameObject.Find("RacerAd").GetComponent<GUIAdjuster>().m_Yviewport);

            PressDot();
            m_driver.Release(Input.mousePosition.x, Input.mousePosition.y);
            m_driver.Pause(true);
            Assert.Empty(SA_Singleton<AndroidNotificationManager>.Instance.Scheduled);
            m_driver.Pause(false);
            PressDot();
            DragBy(250, 0);
            m_driver.Wait(5f);
            m_driver.Tap("Restart");
            m_driver.Wait(0.5f);
            Assert.False(Logged("label=ShowBanner"));
            Assert.False(PlayerPrefs.HasKey("_adsShownTime"));
            Assert.Equal(E_GameState.BeforeGameplay, State);

            Restart();
            m_driver.Wait(0.2f);
            Assert.Equal(1, RemoveAdsOwned);
            Assert.Null(GameObject.Find("RemoveAds"));
        }

        class Observer : IProductEvents
        {
            public readonly List<string> Heard = new List<string>();
            public void OnProductUpdated(ProductInfo prodInfo, E_UpdateReason reason) => Heard.Add(prodInfo.name + " " + reason + " " + prodInfo.level);
            public void OnPurchaseFailed(ProductInfo prodInfo, E_FailReason reason) => Heard.Add(prodInfo.name + " " + reason);
            public void OnLeveledMaxLevelAchieved() => Heard.Add("max");
        }

        /// <summary>A ProductManager with a coin pack, the Remove Ads item and a leveled item, as a scene would hold it.</summary>
        static ProductManager Shop()
        {
            var g = new GameObject("Shop");
            g.SetActive(false);
            var products = g.AddComponent<ProductManager>();
            products.m_consumable = new[] { new ProductModel.Item { id = 0, name = "Shield", cost = 50 } };
            products.m_nonConsumable = new[] { new ProductModel.Item { id = 1, name = "Remove Ads", cost = 10 } };
            products.m_leveled = new[] { new ProductModel.ItemLeveled { id = 2, name = "Speed", costs = new[] { 0, 100, 200 }, numberOfLevels = 3 } };
            var store = g.AddComponent<ProductStoreManager>();
            store.m_storeItems = new[] { new StoreItem { name = "Remove Ads", storeId = "removeads", amount = 1 } };
            store.m_storeCoins = new[] { new StoreItem { name = "Coins100", storeId = "coins100", amount = 100 } };
            g.SetActive(true);
            return products;
        }

        [Fact]
        public void ProductManagerChecksCoinsOwnershipAndLevels()
        {
            var shop = Shop();
            var speed = new Observer();
            var removeAds = new Observer();
            shop.AddObserver(speed, "Speed");
            shop.AddObserver(removeAds, "Remove Ads");

            shop.RequestPurchase("Speed", E_Currency.Coins, 1);
            Assert.Equal(new[] { "Speed NoMoney" }, speed.Heard);

            StorePays("coins100");
            StorePays("coins100");
            Assert.Equal(200, shop.Coins);
            shop.RequestPurchase("Speed", E_Currency.Coins, 1);
            Assert.Equal(100, shop.Coins);
            Assert.Equal(200, shop.GetProductInfo("Speed").cost);
            shop.Coins = 300;
            shop.RequestPurchase("Speed", E_Currency.Coins, 1);
            Assert.Equal(new[] { "Speed NoMoney", "Speed BoughtCoins 1", "Speed BoughtCoins 2", "max" }, speed.Heard);
            Assert.Equal(100, shop.Coins);
            shop.RequestPurchase("Speed", E_Currency.Coins, 1);
            Assert.Equal("Speed LeveledMax", speed.Heard[4]);

            shop.Coins = 100;
            shop.RequestPurchase("Remove Ads", E_Currency.Coins, 1);
            shop.RequestPurchase("Remove Ads", E_Currency.Coins, 1);
            Assert.Equal(new[] { "Remove Ads BoughtCoins 0", "Remove Ads NonConsumableAlreadyPurchased" }, removeAds.Heard);
            Assert.Equal(90, shop.Coins);
            Assert.Equal(5, speed.Heard.Count);
        }
    }
}
