using UnionAssets.FLE;
using UnityEngine;

public class AdMobAndroidManager : MonoBehaviour, IAdEvents
{
    /// <summary>
    /// Unit ids passed to the ad controller in InitSdk.
    /// </summary>
    private const string AD_INTERSISTIAL_ID = "ca-app-pub-0000000000000000/0000000000";
    private const string AD_BANNER_ID = "ca-app-pub-0000000000000000/1111111111";

    GoogleMobileAdBanner m_banner;
    /// <summary>
    /// Set by the interstitial loaded event and cleared by the opened event, so it is true only
    /// between a load and the next show.
    /// </summary>
    volatile bool m_isIntersistialReady = false;

    /// <summary>
    /// Pending-work flags read and cleared by Update. Being volatile, a write from another thread
    /// is seen by the next Update check.
    /// </summary>
    volatile bool m_performCloseIntersistial = false;
    volatile bool m_performRerequestBanner = false;
    volatile bool m_performRerequestInter = false;
    volatile bool m_performQuit = false;
    volatile bool m_performAdClicked = false;

    volatile bool m_performBannerLoaded = false;


    /// <summary>
    /// Handles at most one pending flag per frame, in this else-if priority order, so a later flag
    /// waits for the frames after. Each flag is cleared before acting, so its action runs once.
    /// </summary>
    void Update()
    {
        if (m_performCloseIntersistial)
        {
            m_performCloseIntersistial = false;
            // With RequireReceiver, Unity logs an error if no component on this GameObject has
            // this method.
            SendMessage("AdsClosedCallback", SendMessageOptions.RequireReceiver);
        }
        else if (m_performRerequestBanner)
        {
            m_performRerequestBanner = false;
            // Invoke calls by method name after 60 seconds, so renaming RequestBanner silently
            // breaks the retry.
            Invoke("RequestBanner", 60);
        }
        else if (m_performRerequestInter)
        {
            m_performRerequestInter = false;
            Invoke("RequestInterstitial", 60);
        }
        else if (m_performBannerLoaded)
        {
            m_performBannerLoaded = false;
            SendMessage("BannerLoaded", SendMessageOptions.RequireReceiver);
        }
        else if (m_performAdClicked)
        {
            GoogleAnalyticsV3.instance.LogEvent("AdClicked", "AdClicked", string.Empty, 0);
            m_performAdClicked = false;
        }
        else if (m_performQuit)
        {
            m_performQuit = false;
            Application.Quit();
        }
    }
    /// <summary>
    /// Listeners are keyed by event-name strings, which must match the controller's names exactly.
    /// </summary>
    private void OnEnable()
    {
        AndroidAdMobController.instance.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        AndroidAdMobController.instance.addEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
        AndroidAdMobController.instance.addEventListener("on_interstitial_ad_left_application", OnIntersistialLeftApplication);
        AndroidAdMobController.instance.addEventListener("on_interstitial_ad_failed_loading", OnIntersistialFailedLoading);
        AndroidAdMobController.instance.addEventListener("on_interstitial_ad_closed", OnIntersistialClosed);
    }

    public void InitSdk()
    {
        AndroidAdMobController.instance.Init(AD_BANNER_ID, AD_INTERSISTIAL_ID);
    }

    public bool IsFullScreenAdLoaded()
    {
        return m_isIntersistialReady;
    }

    //	Request intersistial
    public void RequestInterstitial()
    {
        AndroidAdMobController.instance.LoadInterstitialAd();
    }

    public void ShowFullscreenAd()
    {
        AndroidAdMobController.instance.ShowInterstitialAd();
    }

    public void HideBannerAd()
    {
    }

    public void RequestBanner()
    {
            // Each call stores a new banner over the previous reference.
            m_banner = AndroidAdMobController.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
    }

    public bool IsBannerLoaded()
    {
        // False until RequestBanner has run and the banner reports loaded.
        return m_banner != null && m_banner.IsLoaded;
    }

    public void ShowBannerAd()
    {
    }

    public void ApplicationQuitRequest()
    {
    }


    private void OnInterstisialsLoaded()
    {
        m_isIntersistialReady = true;
    }
    private void OnInterstisialsOpen()
    {
        m_isIntersistialReady = false;
    }

    private void OnIntersistialLeftApplication()
    {
    }
    private void OnIntersistialFailedLoading()
    {
    }
    private void OnIntersistialClosed()
    {
    }
}
