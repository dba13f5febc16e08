/*
 * Starts the Heyzap SDK with automatic fetching turned off, so interstitials are fetched only
 * through RequestInterstitial. Interstitial events become volatile flags, and Update handles them
 * one per frame. It adds a HeyzapBanner component to the same GameObject, initializes it, and
 * passes the banner calls on to it. Fetch failures are counted separately for online and offline
 * spells and retried after 60 seconds. A close, including one raised by a failed show, is passed
 * on through SendMessage("AdsClosedCallback"). In debug builds, loading a scene named GAMESCENE in
 * any letter case opens the mediation test suite.
 */
using System;
using System.Diagnostics;
using Heyzap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeyzapObject : MonoBehaviour, IAdEvents
{
    private volatile bool performClose = false;
    private volatile bool performFetchFailed = false;
    private volatile bool performClick = false;
    private volatile bool performShow = false;
    private volatile bool performFetchSuccess = false;
    private volatile bool performShowFailed = false;
    /// <summary>
    /// Capped at 20, and reset to 1 whenever the connection state differs from the one at the
    /// previous failure.
    /// </summary>
    private int fetchFailedCounter = 0;

    /// <summary>
    /// Starts true, so the first failure while online resets the counter to 1.
    /// </summary>
    private bool lastNoInternet = true;

    private HeyzapRewardAd rewardedObject;
    private HeyzapBanner heyzapBanner;

    public void InitSdk()
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
        Heyzap.HZInterstitialAd.SetDisplayListener(HeyzapEventListener);
        // Being on the same GameObject, the banner's SendMessage("BannerLoaded") reaches this
        // object's components as well.
        heyzapBanner = gameObject.AddComponent<HeyzapBanner>();
        heyzapBanner.InitSdk();


        // The handler stays subscribed and runs on every scene load; ToUpper makes the name match
        // regardless of case.
        SceneManager.sceneLoaded += (scene, mode) => {
            if (scene.name.ToUpper().Equals("GAMESCENE") && UnityEngine.Debug.isDebugBuild)
            {
                HeyzapAds.ShowMediationTestSuite();
            }
        };

    }

    void Update()
    {
        // Close is checked first; any other pending flags wait for later frames.
        if (performClose)
        {
            performClose = false;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "Closed", 0);
            SendMessage("AdsClosedCallback", SendMessageOptions.RequireReceiver);
        }
        else if (performFetchFailed)
        {
            // Worked example: three failures while online log FetchFailed1, FetchFailed2 and
            // FetchFailed3; a failure after the connection drops logs FetchFailedNoInternet1. From
            // the 20th failure on, the label stays at 20.
            if (fetchFailedCounter < 20) { fetchFailedCounter += 1; }
            if (NetworkChecker.Instance.p_isConnectedToInternet)
            {
                if (lastNoInternet)
                {
                    fetchFailedCounter = 1;
                }
                lastNoInternet = false;
                GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "FetchFailed" + fetchFailedCounter, 0);
            }
            else
            {
                if (!lastNoInternet)
                {
                    fetchFailedCounter = 1;
                }
                lastNoInternet = true;
                GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "FetchFailedNoInternet" + fetchFailedCounter, 0);
            }
            // Each failure schedules one more RequestInterstitial by name, and it fetches only if
            // no ad is available by then.
            Invoke("RequestInterstitial", 60f);
            performFetchFailed = false;
        }
        else if (performFetchSuccess)
        {
            // The label is FetchSuccess when online and FetchSuccessNoInternet when offline.
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "FetchSuccess" + (NetworkChecker.Instance.p_isConnectedToInternet ? string.Empty : "NoInternet"), 0);
            performFetchSuccess = false;
        }
        else if (performClick)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "Clicked", 0);
            performClick = false;
        }
        else if (performShow)
        {
            performShow = false;
        }
        else if (performShowFailed)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "ShowFailed" + (NetworkChecker.Instance.p_isConnectedToInternet ? string.Empty : "NoInternet"), 0);
            performShowFailed = false;
        }
    }

    /// <summary>
    /// The states are checked independently. Because "failed" also sets performClose and Update
    /// checks close first, AdsClosedCallback goes out one frame before ShowFailed is logged.
    /// </summary>
    private void HeyzapEventListener(string adState, string adTag)
    {
        UnityEngine.Debug.Log("HAYZAP: adstate " + adState + " ;Tag " + adTag);
        if (adState.Equals("show"))
        {
            performShow = true;
        }
        if (adState.Equals("hide"))
        { //after user closes ad or ad is dismissed by show failure
            performClose = true;
        }
        if (adState.Equals("click"))
        {
            performClick = true;
        }
        if (adState.Equals("failed"))
        { //Something wrong happens, like show is called without successfully fetch()
            performShowFailed = true;
            performClose = true; //if show fails, should reload an ad request, otherwise no ad will show, hide callback may not be called. 
        }
        if (adState.Equals("available"))
        {
            performFetchSuccess = true;
        }
        if (adState.Equals("fetch_failed"))
        {
            performFetchFailed = true;
        }
        if (adState.Equals("audio_starting"))
        {
        }
        if (adState.Equals("audio_finished"))
        {
        }
    }

    public void ApplicationQuitRequest()
    {
        Application.Quit();
    }

    public bool IsFullScreenAdLoaded()
    {
        // Asks the SDK directly each time; no availability is cached here.
        return Heyzap.HZInterstitialAd.IsAvailable();

    }

    public void ShowFullscreenAd()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapIntersistial", "ShowAd", 0); 
        // Show is called without checking availability; if it fails, the listener's "failed" state
        // turns it into a close.
        Heyzap.HZInterstitialAd.Show();
    }

    public void RequestInterstitial()
    {

        if (!IsFullScreenAdLoaded())
            Heyzap.HZInterstitialAd.Fetch();
    }

    public bool IsBannerLoaded()
    {
        return heyzapBanner.IsBannerLoaded();
    }

    public void ShowBannerAd()
    {
        heyzapBanner.ShowBannerAd();
    }

    public void HideBannerAd()
    {
        heyzapBanner.HideBannerAd();
    }

    public void RequestBanner()
    {
        heyzapBanner.RequestBanner();
    }
}
