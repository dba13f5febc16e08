/*
 * Fetches and shows Heyzap incentivized ads. Listener events become volatile flags, and Update
 * passes them one per frame to the Perform methods. The outcome goes to UnityAdClosedCallback as a
 * bool, sent at most once between calls to ShowRewardAd: notified is cleared by a show and set by
 * the first of three paths to report, namely the rewarded handler, the close handler or the
 * delayed NotifyResult. A close without a reward waits 0.8 s of real time before reporting false.
 * After a close the next fetch comes 2 seconds later, and after a fetch failure 60 seconds later.
 * InitializeAndRequest must run first so events reach the listener.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class HeyzapRewardAd : MonoBehaviour, IRewardAd
{
    private volatile bool perform_onAdLoaded = false;
    private volatile bool perform_onAdFailedToLoad = false;
    private volatile bool perform_onAdOpening = false;
    private volatile bool perform_onAdStarted = false;
    private volatile bool perform_onAdClosed = false;
    private volatile bool perform_onAdFailedShow = false;
    private volatile bool perform_onAdRewarded = false;
    private volatile bool perform_onAdLeavingApplication = false;

    /// <summary>
    /// True from a show until a close is handled; read on resume to catch a close the SDK never
    /// reported.
    /// </summary>
    private bool adClosedNotInvoked = false;
    /// <summary>
    /// Written directly by the listener, not through Update, so a close handled in the same frame
    /// already sees a completed reward.
    /// </summary>
    private bool isRewarded = false;
    private bool notified = false;

    /// <summary>
    /// Counted the same way as the interstitial fetch failures: capped at 20 and reset to 1 when
    /// connectivity changes between failures.
    /// </summary>
    private int fetchFailedCounter = 0;

    private bool lastNoInternet = true;

    public bool IsReady
    {
        get
        {
            return Heyzap.HZIncentivizedAd.IsAvailable();
        }
    }

    public void InitializeAndRequest()
    {
        Heyzap.HZIncentivizedAd.SetDisplayListener(HeyzapListener);
        Heyzap.HZIncentivizedAd.Fetch();
    }

    /// <summary>
    /// "failed" also sets the closed flag, so a failed show still reports a result and schedules a
    /// new fetch.
    /// </summary>
    private void HeyzapListener(string adState, string adTag)
    {
        UnityEngine.Debug.Log("HZIncentivizedAd " + adState + " : adTag " + adTag);

        if (adState.Equals("show"))
        {
            perform_onAdOpening = true;
        }
        if (adState.Equals("hide"))
        { //after user closes ad or ad is dismissed by show failure
            perform_onAdClosed = true;
        }
        if (adState.Equals("click"))
        {
            perform_onAdLeavingApplication = true;
        }
        if (adState.Equals("failed"))
        { //Something wrong happens, like show is called without successfully fetch()
          //if show fails, invoke should request. to reset onAdClose flag
            perform_onAdClosed = true;
            perform_onAdFailedShow = true;
        }
        if (adState.Equals("available"))
        {
            perform_onAdLoaded = true;
        }
        if (adState.Equals("fetch_failed"))
        {
            perform_onAdFailedToLoad = true;
        }
        if (adState.Equals("audio_starting"))
        {
        }
        if (adState.Equals("audio_finished"))
        {
        }


        if (adState.Equals("incentivized_result_complete"))
        {
            isRewarded = true;
            perform_onAdRewarded = true;
        }

        if (adState.Equals("incentivized_result_incomplete"))
        { //result incomplete in case skipped before result displayed due to backgrounding.
            isRewarded = false;
        }
    }

    public void ShowRewardAd()
    {
        // With no ad available nothing is shown and no callback is sent.
        if (IsReady)
        {
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "ShowVideo", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
            notified = false;
            adClosedNotInvoked = true; //set invoke on close check flag
            isRewarded = false;
            Heyzap.HZIncentivizedAd.Show();
        }
    }

    void OnApplicationPause(bool paused)
    {
        //if inner broswer is closed, and app is brought to foreground again, InvokeCloseIfNeeded
        //because android has no callback to determine broswer is back to app.
        if (!paused && adClosedNotInvoked)
        {
            // The 1.5 s real-time delay leaves room for the SDK's own hide event; if Update
            // handled it first, adClosedNotInvoked is already false and InvokeCloseIfNeeded does
            // nothing.
            StartCoroutine(RealTimeInvoke(InvokeCloseIfNeeded, 1.5f));
        }
    }

    private IEnumerator RealTimeInvoke(Action func, float duration)
    {
        // t runs from 0 to 1 in steps of unscaled frame time divided by duration, so a timeScale
        // of 0 does not stall it. At 60 fps with a duration of 0.8, each frame adds about 0.021
        // and func runs after about 48 frames.
        float t = 0.0f;
        while (t < 1.0f)
        {
            t += Time.unscaledDeltaTime / duration;
            yield return 0;
        }
        func.Invoke();
    }

    void Update()
    {
        // When both are pending, closed is handled before rewarded. The close handler then sees
        // isRewarded already true and reports true itself, and the rewarded handler finds notified
        // set.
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
            // Cleared before reporting, so a later InvokeCloseIfNeeded from a resume does not
            // report the close a second time.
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
            PerformAdShowFailed();
        }
    }

    //avoid  double invoke  when UnityAdClosedCallback is called after 1 sec in adClosedCallback()
    //Test found adClosedCallback was often called about 0.6 sec after callback:Rewarded
    private void NotifyResult()
    {
        // Runs 0.8 s after an unrewarded close; if a reward was reported in between, notified is
        // set and this does nothing.
        if (!notified)
        {
            notified = true;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", isRewarded, SendMessageOptions.RequireReceiver);
        }

    }

    private void InvokeCloseIfNeeded()
    {
        if (adClosedNotInvoked)
        {
            adClosedNotInvoked = false;
            PerformOnAdClosed();
        }
    }

    private void LoadAd()
    {
        UnityEngine.Debug.Log("HZIncentivizedAd :Loada");
        Heyzap.HZIncentivizedAd.Fetch();
    }

    private void PerformAdShowFailed()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "ShowFailed", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        UnityEngine.Debug.Log("RewardHeyzap: OnShowFailed");
    }

    private void PerformOnAdLoaded()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "Loaded", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        UnityEngine.Debug.Log("RewardHeyzap: OnAdLoaded");
    }

    private void PerformOnAdFailedToLoad()
    {
        if (fetchFailedCounter < 20) { fetchFailedCounter += 1; }
        if (NetworkChecker.Instance.p_isConnectedToInternet)
        {
            if (lastNoInternet)
            {
                fetchFailedCounter = 1;
            }
            lastNoInternet = false;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "FetchFailed" + fetchFailedCounter, 0);
        }
        else
        {
            if (!lastNoInternet)
            {
                fetchFailedCounter = 1;
            }
            lastNoInternet = true;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "FetchFailedNoInternet" + fetchFailedCounter, 0);
        }
        // Each failure schedules one more LoadAd; while it is pending, the close handler's
        // IsInvoking check skips its own 2-second fetch.
        Invoke("LoadAd", 60f);
        UnityEngine.Debug.Log("RewardHeyzap: OnAdFailedToLoad");
    }

    private void PerformOnAdOpening()
    {
        UnityEngine.Debug.Log("RewardHeyzap: OnAdOpening");
    }

    private void PerformOnAdStarted()
    {
        UnityEngine.Debug.Log("RewardHeyzap: OnAdStarted");
    }

    private void PerformOnAdClosed()
    {
        // Example: a close arrives with no reward yet, and the reward follows 0.6 s later.
        // PerformOnAdRewarded sends true, and NotifyResult at 0.8 s finds notified set and sends
        // nothing.
        if (isRewarded && !notified)
        {
            notified = true;
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true, SendMessageOptions.RequireReceiver);
        }
        else
        {
            StartCoroutine(RealTimeInvoke(NotifyResult, 0.8f));
        }

        UnityEngine.Debug.Log("RewardHeyzap: OnAdClosed");
        // Skipped while a retry after a fetch failure or an earlier close is still pending, so
        // only one fetch is queued.
        if (!IsInvoking("LoadAd"))
        {
            Invoke("LoadAd", 2f);
        }
    }

    private void PerformOnAdRewarded()
    {
        if (!notified)
        {
            // The callback argument is always true here, because this handler runs only after
            // incentivized_result_complete.
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "Closed", isRewarded ? 1 : 0);
            SendMessage("UnityAdClosedCallback", true, SendMessageOptions.RequireReceiver);
            notified = true;
        }
        UnityEngine.Debug.Log("RewardHeyzap: OnAdRewarded");
    }

    private void PerformOnAdLeavingApplication()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapReward", "Clicked", 0);
        UnityEngine.Debug.Log("RewardHeyzap: OnAdLeavingApplication");
    }
}
