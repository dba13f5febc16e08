/*
 * Wraps the IronSource interstitial SDK and an AdMob banner behind IAdEvents, and turns
 * interstitial callbacks into analytics events and a game message. The IronSource handlers, added
 * in OnEnable and removed in OnDisable, only raise volatile flags. Update later handles at most
 * one flag per frame on the main thread, logging through GoogleAnalyticsV4 and sending
 * AdsClosedCallback when an ad closes. A failed load schedules RequestInterstitial 60 seconds
 * later, so loading keeps retrying. InitSdk must run before any banner method because it creates
 * the AdMobObject they call.
 */
using System;
using UnityEngine;

public class SuperSonicObject : MonoBehaviour, IAdEvents
{
    /// <summary>
    /// Written by SDK handlers and cleared in Update; volatile so a write from another thread is
    /// seen by Update.
    /// </summary>
    private volatile bool performClose = false;
    private volatile bool performFetchFailed = false;
    private volatile bool performClick = false;
    private volatile bool performShow = false;
    private volatile bool performFetchSuccess = false;
    private volatile bool performShowFailed = false;

    /// <summary>
    /// Records whether the previous fetch failure happened offline; a switch between online and
    /// offline restarts fetchFailedCounter at 1.
    /// </summary>
    private bool lastNoInternet = true;
    /// <summary>
    /// Capped at 20, so the label stops growing at FetchFailed20.
    /// </summary>
    private int fetchFailedCounter = 0;

    AdMobObject admobObject; 


    public void InitSdk()
    {
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

        IronSource.Agent.validateIntegration();

        // admobObject stays null until this runs, and the banner methods below dereference it.
        admobObject = gameObject.AddComponent<AdMobObject>();

        String interstitialUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

        admobObject.InitSdk(interstitialUnitId, null);
        admobObject.RequestBanner();
    }

    void OnEnable()
    {

        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    void OnDisable()
    {

        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;


    }

    /// <summary>
    /// Handlers only set flags; the analytics and SendMessage work waits for Update.
    /// </summary>
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        performFetchFailed = true;
        Debug.Log("SuperSonic:LoadFailed");
    }

    void InterstitialAdShowSucceededEvent()
    {
        performShow = true;
        Debug.Log("SuperSonic:Show");
    }

    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        // A failed show also counts as a close so the game still gets AdsClosedCallback. Update
        // handles the close first and the ShowFailed event on a later frame.
        performClose = true;
        performShowFailed = true;
        Debug.Log("SuperSonic:FailedShow");
    }

    void InterstitialAdClickedEvent()
    {
        performClick = true;
        Debug.Log("SuperSonic:AdClicked");
    }

    void InterstitialAdClosedEvent()
    {
        performClose = true;
        Debug.Log("SuperSonic:Close");
    }

    void InterstitialAdReadyEvent()
    {
        performFetchSuccess = true;
        Debug.Log("SuperSonic:Fetched");
    }

    void InterstitialAdOpenedEvent()
    {
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// The else-if chain processes one flag per frame in fixed priority: close, fetch failure,
    /// click, fetch success, show, show failure. Flags set together are drained over several
    /// frames.
    /// </summary>
    public void Update()
    {
        if (performClose)
        {
            performClose = false;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "Closed", 0);
            // With default options, Unity reports an error if no component on this GameObject has
            // this method.
            SendMessage("AdsClosedCallback");
        }
        else if (performFetchFailed)
        {
            // Worked case starting from counter 0 and lastNoInternet true: a first online failure
            // increments to 1, is reset to 1 because the state changed, and logs FetchFailed1. The
            // next online failure logs FetchFailed2. A failure while offline increments to 3,
            // resets to 1, and logs FetchFailedNoInternet1.
            if (fetchFailedCounter < 20)
            {
                fetchFailedCounter++;
            }

            if (NetworkChecker.Instance.p_isConnectedToInternet)
            {
                if (lastNoInternet)
                    fetchFailedCounter = 1;
                lastNoInternet = false;
                GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "FetchFailed" + fetchFailedCounter, 0);
            }
            else
            {
                if (!lastNoInternet)
                    fetchFailedCounter = 1;
                lastNoInternet = true;
                GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "FetchFailedNoInternet" + fetchFailedCounter, 0);
            }

            // The retry is invoked by method name after 60 seconds of scaled game time.
            Invoke("RequestInterstitial", 60);
            performFetchFailed = false;
        }
        else if (performClick)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "Click", 0);
            performClick = false;
        }
        else if (performFetchSuccess)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "FetchSuccess" + (NetworkChecker.Instance.p_isConnectedToInternet ? "" : "NoInternet"), 0);
            performFetchSuccess = false;
        }
        else if (performShow)
            {
            // A successful show only clears its flag; nothing is logged.
            performShow = false;
        }
        else if (performShowFailed)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "ShowFailed" + (NetworkChecker.Instance.p_isConnectedToInternet ? "" : "NoInternet"), 0);
            performShowFailed = false;
        }
    }
    #region interface IAdEvents

    public void ApplicationQuitRequest()
    {
        Application.Quit();
    }

    public bool IsFullScreenAdLoaded()
    {
        // Reflects IronSource interstitial readiness only, not the AdMob banner.
        return IronSource.Agent.isInterstitialReady();
    }

    public void ShowFullscreenAd()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperIntersistial", "ShowAd", 0);
        IronSource.Agent.showInterstitial();
    }

    public void RequestInterstitial()
    {
        // Skips the load if an ad is already ready, so a scheduled retry cannot request twice.
        if (!IsFullScreenAdLoaded())
            IronSource.Agent.loadInterstitial();
    }

    #region banner
    public bool IsBannerLoaded()
    {
        return admobObject.IsBannerLoaded();
    }

    public void ShowBannerAd()
    {
        admobObject.ShowBannerAd();
    }

    public void HideBannerAd()
    {
        admobObject.HideBannerAd();
    }

    public void RequestBanner()
    {

        admobObject.RequestBanner();
    }


    #endregion

    #endregion
}
