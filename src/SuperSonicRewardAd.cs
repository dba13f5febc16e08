/*
 * Wraps IronSource rewarded video behind IRewardAd, and sends UnityAdClosedCallback at most once
 * per shown ad to say whether it paid out. SDK handlers only set volatile flags and isRewarded;
 * Update turns one flag per frame into a Perform method on the main thread. ShowRewardAd resets
 * the per-show state in notified, adClosedNotInvoked and isRewarded. The rewarded path, the close
 * path and the resume-from-pause path all pass through the notified guard, so the first to arrive
 * sends the result. RealTimeInvoke supplies delays in unscaled time for reloads and delayed
 * results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuperSonicRewardAd : MonoBehaviour, IRewardAd
{
    private volatile bool perform_onAdLoaded = false;
    private volatile bool perform_onAdFailedToLoad = false;
    private volatile bool perform_onAdOpening = false;
    private volatile bool perform_onAdStarted = false;
    private volatile bool perform_onAdFailedShow = false;
    private volatile bool perform_onAdClosed = false;
    private volatile bool perform_onAdRewarded = false;
    private volatile bool perform_onAdLeavingApplication = false;
    private bool lastNoInternet = true;
    private int fetchFailedCounter = 0;

    /// <summary>
    /// True from a successful ShowRewardAd until a close is handled, so resuming from pause can
    /// stand in for a close event that never arrives.
    /// </summary>
    private bool adClosedNotInvoked = false;
    /// <summary>
    /// Set by the rewarded callback and cleared when a show starts or the ad opens; NotifyResult
    /// sends whatever it holds when it runs.
    /// </summary>
    private bool isRewarded = false;

    // Returns whether an ad has been loaded and is ready to show.
    public bool IsReady
    {
        get { return IronSource.Agent.isRewardedVideoAvailable(); }
    }

    // Initialize the ad.
    public void InitializeAndRequest()
    {
        // The first load starts one second after this call.
        Invoke("LoadAd", 1);
    }
    #region event
    void OnEnable()
    {

        // Ad specific events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoShowFailEvent;
    }

    void OnDisable()
    {

        // Ad specific events
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnRewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoShowFailEvent;

    }
    #endregion

    void Update()
    {
        if (perform_onAdLoaded)
        {
            perform_onAdLoaded = false;
            PerformOnAdLoaded();
        }
        else if (perform_onAdFailedToLoad)
        {
            perform_onAdFailedToLoad = false;
            PerformOnAdFailedToLoad();
        }
        else if (perform_onAdOpening)
        {
            perform_onAdOpening = false;
            PerformOnAdOpening();
        }
        else if (perform_onAdStarted)
        {
            perform_onAdStarted = false;
            PerformOnAdStarted();
        }
        else if (perform_onAdClosed)
        {
            // Clearing this stops the pause fallback from running the close path a second time.
            adClosedNotInvoked = false;
            perform_onAdClosed = false;
            PerformOnAdClosed();
        }
        else if (perform_onAdRewarded)
        {
            perform_onAdRewarded = false;
            PerformOnAdRewarded();
        }
        else if (perform_onAdLeavingApplication)
        {
            perform_onAdLeavingApplication = false;
            PerformOnAdLeavingApplication();
        }
        else if (perform_onAdFailedShow)
        {
            perform_onAdFailedShow = false;
            PerformOnAdFailedToShow();

        }


    }

    /// <summary>
    /// Guards the per-show result so only one UnityAdClosedCallback goes out; ShowRewardAd resets
    /// it.
    /// </summary>
    private bool notified = false;
    /// <summary>
    /// Delayed result path used when a close is handled before any reward; it reads isRewarded only
    /// when it finally runs.
    /// </summary>
    private void NotifyResult()
    {

        if (!notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", isRewarded);
            notified = true;
        }
    }
    void InvokeCloseIfNeeded()
    {
        if (adClosedNotInvoked)
        {
            adClosedNotInvoked = false;
            PerformOnAdClosed();
        }
    }

    /// <summary>
    /// Availability maps in both directions: false is treated as a load failure and triggers a
    /// retry after 60 seconds.
    /// </summary>
    void VideoAvailabilityChangedEvent(bool canShowAd)
    {
        if (canShowAd)
        {
            perform_onAdLoaded = true;
        }
        else
        {
            perform_onAdFailedToLoad = true;
        }
    }
    void OnRewardedVideoShowFailEvent(IronSourceError error)
    {

        // A failed show is treated as a close, so the game still receives a result, false unless a
        // reward arrived.
        perform_onAdClosed = true;
        perform_onAdFailedShow = true;
    }
    void OnRewardedVideoAdOpenedEvent()
    {

        perform_onAdOpening = true;
        isRewarded = false;

    }

    void OnRewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        perform_onAdRewarded = true;
        // isRewarded is set right away, before Update handles the flag. If close and reward flags
        // are pending in the same frame, the close, handled first, already reports true.
        isRewarded = true;
    }

    void OnRewardedVideoAdClosedEvent()
    {
        perform_onAdClosed = true;
    }

    void LoadAd()
    {
        // Clearing the handle lets the next PerformOnAdClosed schedule a reload again.
        performLoadAdCor = null;
        IronSource.Agent.loadInterstitial();
    }

    public void ShowRewardAd()
    {
        // Does nothing when no video is available, so no result message is sent for that call.
        if (IsReady)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "ShowVideo", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
            notified = false;
            adClosedNotInvoked = true;
            isRewarded = false;
            IronSource.Agent.showRewardedVideo();
        }
    }

    void OnApplicationPause(bool paused)
    {
        // On resume after a show with no close yet, waits 1.5 real seconds and then runs the close
        // path if it is still missing.
        if (!paused && adClosedNotInvoked)
        {
            StartCoroutine(RealTimeInvoke(InvokeCloseIfNeeded, 1.5f));
        }
    }

    /// <summary>
    /// Each frame t grows by unscaledDeltaTime / duration, so with duration 2 at 60 fps the loop
    /// runs about 120 frames regardless of Time.timeScale; func then runs on the main thread.
    /// </summary>
    IEnumerator RealTimeInvoke(System.Action func, float duration)
    {
        float t = 0;

        while (t < 1)
        {
            t += Time.unscaledDeltaTime / duration;
            yield return 0;
        }
        func();
    }

    private void PerformOnAdFailedToShow()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "ShowFailed", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        Debug.Log("RewardSonic: AdFailedToShow");
    }

    // Raises the Ad Loaded event.
    private void PerformOnAdLoaded()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "Loaded", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        Debug.Log("RewardSonic: OnAdLoaded");
    }

    // Raises the Ad Failed To Load event.
    private void PerformOnAdFailedToLoad()
    {
        // Same counter rule as the interstitial wrapper: it is capped at 20 and restarts at 1
        // whenever the online state flips.
        if (fetchFailedCounter < 20)
        {
            fetchFailedCounter++;
        }

        if (NetworkChecker.Instance.p_isConnectedToInternet)
        {
            if (lastNoInternet)
                fetchFailedCounter = 1;
            lastNoInternet = false;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "FetchFailed" + fetchFailedCounter, 0);
        }
        else
        {
            if (!lastNoInternet)
                fetchFailedCounter = 1;
            lastNoInternet = true;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "FetchFailedNoInternet" + fetchFailedCounter, 0);
        }
        // Retries after 60 real seconds.
        StartCoroutine(RealTimeInvoke(LoadAd, 60));

        Debug.Log("RewardSonic: OnAdFailedToLoad");
    }

    /// <summary>
    /// Pending post-close reload started by PerformOnAdClosed; null when none is pending.
    /// </summary>
    private Coroutine performLoadAdCor;

    // Raises the Ad Opening event.
    private void PerformOnAdOpening()
    {
        Debug.Log("RewardSonic: OnAdOpening");
    }

    // Raises the Ad Started event.
    private void PerformOnAdStarted()
    {
        Debug.Log("RewardSonic: OnAdStarted");
    }

    // Raises the Ad Closed event.
    private void PerformOnAdClosed()
    {
        // If the reward is already known, true is sent at once. Otherwise NotifyResult waits 0.8
        // real seconds so a reward callback arriving just after the close can still set
        // isRewarded.
        if (isRewarded && !notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true);
            notified = true;
        }
        else
        {
            StartCoroutine(RealTimeInvoke(NotifyResult, 0.8f));
        }
        Debug.Log("RewardSonic: OnAdClosed");
        // Only one post-close reload is pending at a time.
        if (performLoadAdCor == null)
        {
            performLoadAdCor = StartCoroutine(RealTimeInvoke(LoadAd, 2f));
        }
    }

    // Raises the Ad Rewarded event.
    private void PerformOnAdRewarded()
    {
        // When the reward is handled before the close, true is reported immediately and notified
        // is set. The later close then only schedules NotifyResult, which does nothing.
        if (!notified)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "SuperReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true);
            notified = true;
        }
        Debug.Log("RewardSonic: OnAdRewarded");
    }

    // Raises the Ad Leaving Application event.
    private void PerformOnAdLeavingApplication()
    {
        Debug.Log("RewardSonic: OnAdLeavingApplication");
    }
}
