/*
 * Wraps one banner ad and one interstitial ad from the Google Mobile Ads plugin for a Unity
 * GameObject. InitSdk stores the ad unit ids and has to run before RequestBanner or
 * RequestInterstitial, because each request builds a fresh ad object from those ids after
 * unhooking and destroying the previous one. The ad event handlers mostly just set volatile flags.
 * Update then acts on at most one flag per frame: it logs Google Analytics events, sends messages
 * to this GameObject, or schedules a retry 60 seconds later through Invoke. OnDestroy releases
 * both ad objects.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdMobObject : MonoBehaviour
{
    #region PRIVATE_ATTRIBUTE_MEMBER

    //---------
    //AdMob
    //---------
    volatile private bool m_bannerLoaded = false;
    /// <summary>
    /// Null until the first RequestInterstitial, and null again once Update has processed a close.
    /// </summary>
    private InterstitialAd m_interstitial;
    private BannerView m_bannerView;

    /// <summary>
    /// Set by the ad event handlers and cleared by Update once it acts on them; volatile so that
    /// Update reads each handler's latest write.
    /// </summary>
    private volatile bool m_performCloseIntersistial = false;
    private volatile bool m_performRerequestBanner = false;
    private volatile bool m_performRerequestInter = false;
    private volatile bool m_performQuit = false;

    private volatile bool m_performAdClicked = false;
    private volatile bool m_performBannerLoaded = false;
    private volatile bool m_performBannerLoadFailed = false;
    private volatile bool m_performBannerClick = false;

    //--------
    //Setting
    //--------
    string AD_BANNER_ID = null;
    /// <summary>
    /// Both ids stay null until InitSdk stores them, and the ad constructors receive whatever value
    /// is here at request time.
    /// </summary>
    string AD_INTERSISTIAL_ID = null;

    #endregion


    #region UNITY_METHOD
    public AdMobObject() { }

    // Update is called once per frame
    void Update()
    {
        // Because this is an else-if chain, only one flag is handled per frame. If a banner fails
        // to load, the re-request branch runs on one frame and the failure is logged on a later
        // frame.
        if (m_performCloseIntersistial == true)
        {
            if(m_interstitial != null)
            {
                // Unhooking before Destroy stops any further callbacks from the old interstitial
                // from reaching this component.
                m_interstitial.OnAdLoaded -= HandleInterstitialLoaded;
                m_interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
                m_interstitial.OnAdOpening -= HandleInterstitialOpening;
                m_interstitial.OnAdClosed -= HandleInterstitialClosed;
                m_interstitial.OnAdLeavingApplication -= HandleInterstitialLeftApplication;

                m_interstitial.Destroy();
                m_interstitial = null;
            }

            // The flag is cleared before SendMessage, so a throwing receiver cannot make this
            // branch repeat on every frame.
            m_performCloseIntersistial = false;

            this.SendMessage("AdsClosedCallback");
        }
        else if(m_performRerequestBanner == true)
        {
            m_performRerequestBanner = false;

            // Retries by method name after 60 seconds; RequestBanner then builds a new BannerView
            // rather than reloading the old one.
            Invoke("RequestBanner", 60f);
        }
        else if (m_performRerequestInter == true)
        {
            m_performRerequestInter = false;

            Invoke("RequestInterstitial", 60f);
        }
        else if(m_performBannerLoaded == true)
        {
            // The value is 1 when NetworkChecker reports an internet connection and 0 otherwise;
            // the same pattern is used for every SuperBanner event.
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperBanner", "Loaded", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
            m_performBannerLoaded = false;

            this.SendMessage("BannerLoaded");
        }
        else if(m_performAdClicked == true)
        {
            // Nothing is done on a click-out except clearing the flag.
            m_performAdClicked = false;
        }
        else if(m_performQuit == true)
        {
            m_performQuit = false;

            Invoke("Quit", 0.3f);
        }

        else if(m_performBannerLoadFailed == true)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperBanner", "FailedLoad", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
            m_performBannerLoadFailed = false;
        }
        else if(m_performBannerClick == true)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperBanner", "Clicked", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);
            m_performBannerClick = false;
        }
    }
    #endregion


    #region PUBLIC_EXCUTABLE_METHOD
    /// <summary>
    /// Only stores the ids and makes no request itself.
    /// </summary>
    public void InitSdk(string bannerId, string intersistialId)
    {
        AD_BANNER_ID = bannerId;
        AD_INTERSISTIAL_ID = intersistialId;
    }

    public bool IsFullScreenAdLoaded()
    {
        // The null test comes first because there is no interstitial before the first request or
        // after a close.
        return m_interstitial != null && m_interstitial.IsLoaded();
    }

    public bool IsBannerLoaded()
    {
        // Reflects the last banner load event, and is reset to false whenever a new BannerView is
        // built.
        return m_bannerLoaded;
    }

    //顯示廣告
    public void ShowBannerAd()
    {
        // Does nothing until RequestBanner has created a view, and the same holds for
        // HideBannerAd.
        if (m_bannerView != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperBanner", "ShowBanner", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);

            m_bannerView.Show();
        }

    }

    //隱藏廣告
    public void HideBannerAd()
    {
        if (m_bannerView != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperBanner", "HideBanner", SingletonPerScene<NetworkChecker>.Instance.p_isConnectedToInternet ? 1 : 0);

            m_bannerView.Hide();
        }
    }

    public void RequestBanner()
    {
        InitBannerObject();
        // The outcome arrives later through HandleAdLoaded or HandleAdFailedToLoad. A failure
        // leads to another RequestBanner 60 seconds later, so retries continue until a load
        // succeeds.
        m_bannerView.LoadAd(CreateAdRequest());
    }

    public void RequestInterstitial()
    {
        InitInterstitialObject();
        // A failure reported by HandleInterstitialFailedToLoad schedules the same 60-second retry
        // loop as the banner uses.
        m_interstitial.LoadAd(CreateAdRequest());
    }

    public void ShowFullscreenAd()
    {
        
        GoogleAnalyticsV4.instance.LogEvent("AdImpressed", "AdImpressed", string.Empty, 0);

        // Requires an earlier RequestInterstitial, because m_interstitial is used here without a
        // null check; callers can use IsFullScreenAdLoaded first.
        m_interstitial.Show();
    }
    #endregion



    #region PRIVATE_METHOD

    //建置intersistial
    void InitInterstitialObject()
    {
        // Replacing the old object only after unhooking it keeps a single live interstitial and
        // stops its events from arriving here.
        if (m_interstitial != null)
        {
            m_interstitial.OnAdLoaded -= HandleInterstitialLoaded;
            m_interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
            m_interstitial.OnAdOpening -= HandleInterstitialOpening;
            m_interstitial.OnAdClosed -= HandleInterstitialClosed;
            m_interstitial.OnAdLeavingApplication -= HandleInterstitialLeftApplication;
            m_interstitial.Destroy();
        }

        //请求一个Interstitial广告
        m_interstitial = new InterstitialAd(AD_INTERSISTIAL_ID);

        m_interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        m_interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        m_interstitial.OnAdOpening += this.HandleInterstitialOpening;
        m_interstitial.OnAdClosed += this.HandleInterstitialClosed;
        m_interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;


    }

    //.建置banner
    void InitBannerObject()
    {
        if (m_bannerView != null)
        {
            m_bannerView.OnAdLoaded -= HandleAdLoaded;
            m_bannerView.OnAdFailedToLoad -= HandleAdFailedToLoad;
            m_bannerView.OnAdOpening -= HandleAdOpened;
            m_bannerView.OnAdClosed -= HandleAdClosed;
            m_bannerView.OnAdLeavingApplication -= HandleAdLeftApplication;

            m_bannerView.Destroy();
        }

        // A SmartBanner docked at the top. Because the new view holds no ad yet, m_bannerLoaded is
        // reset to false.
        m_bannerView = new BannerView(AD_BANNER_ID, AdSize.SmartBanner, AdPosition.Top);
        m_bannerView.OnAdLoaded += HandleAdLoaded;
        m_bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        m_bannerView.OnAdOpening += HandleAdOpened;
        m_bannerView.OnAdClosed += HandleAdClosed;
        m_bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        m_bannerLoaded = false;
    }

    //.請求廣告
    private AdRequest CreateAdRequest()
    {
        // A plain request with no extra options set on the builder.
        return new AdRequest.Builder().Build();
    }
    #endregion


    #region OVERRIDE
    void OnDestroy()
    {
        // Releases the ad objects when the component is destroyed; nulling the fields afterwards
        // makes later checks see no ads.
        if(m_bannerView != null)
        {
            m_bannerView.Destroy();
        }

        if(m_interstitial != null)
        {
            m_interstitial.Destroy();
        }

        m_bannerView = null;
        m_interstitial = null;
    }

    #endregion



    #region AdMob_Event
    /// <summary>
    /// 影片插播廣告回呼事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    /// 
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received.");
    }

    /// <summary>
    /// 影片插播廣告載入失敗回呼
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "
                            + args.Message);

        // Only sets the flag, so the retry is scheduled from Update rather than from inside the
        // SDK callback.
        m_performRerequestInter = true;
    }

    /// <summary>
    /// 影片插播廣告開啟
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleInterstitialOpening(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpening event received");
        
    }

    /// <summary>
    /// 廣告關閉
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosed event received");

        // Teardown and the AdsClosedCallback message are left to Update, which runs on Unity's
        // main thread.
        m_performCloseIntersistial = true;
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        // Leaving the app from an interstitial is treated as a click, but Update only clears this
        // flag.
        m_performAdClicked = true;

        MonoBehaviour.print("HandleInterstitialLeftApplication event received");

    }
    #endregion


    #region Banner Event
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received.");
        // IsBannerLoaded reads this flag directly; the next flag drives the analytics event and
        // the BannerLoaded message.
        m_bannerLoaded = true;

        m_performBannerLoaded = true;
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
        m_bannerLoaded = false;

        m_performBannerLoadFailed = true;

        // Two flags are set here, one to log the failure and one to schedule a new request after
        // 60 seconds.
        m_performRerequestBanner = true;
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        // Leaving the app from the banner is logged by Update as a SuperBanner click.
        m_performBannerClick = true;
        
        print("HandleAdLeftApplication event received");
    }
    #endregion
}
