// Stand-in for the ironSource ad network SDK (IronSource, IronSourceEvents, IronSourceAdUnits,
// IronSourceError, IronSourcePlacement): an ad service that cannot be had here. init makes the
// rewarded video available; loadInterstitial readies an interstitial; showing tells opened, then
// for the rewarded video rewarded, then closed, through IronSourceEvents' events.
using System;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourceError
{
    public int code;
    public string description;
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public override string ToString() => code + " : " + description;
}

public class IronSourcePlacement
{
}

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }
    internal static void InterstitialShowFailed() => onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
    internal static void VideoAvailable() => onRewardedVideoAvailabilityChangedEvent?.Invoke(true);
    internal static void VideoShown()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void VideoShowFailed() => onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
}

public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();
    static IronSource() => Engine.ResetHooks += () => Agent = new IronSource();
    bool m_interstitialReady, m_videoAvailable;

    /// <summary>
    /// The rewarded video becomes available at once when that unit is listed. The real SDK loads it
    /// in the background and reports it only when loaded.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("ironSource: init " + string.Join(",", adUnits));
        if (Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0) SetVideoAvailable();
    }
    public void validateIntegration() => Debug.Log("ironSource: integration valid");
    /// <summary>
    /// Empty here. The real SDK passes the pause state on to its native side.
    /// </summary>
    public void onApplicationPause(bool isPaused) { }

    void SetVideoAvailable() { m_videoAvailable = true; IronSourceEvents.VideoAvailable(); }

    public bool isInterstitialReady() => m_interstitialReady;
    /// <summary>
    /// Readies the interstitial at once and never fails, unlike the real SDK, which loads over the
    /// network and can raise the load-failed event.
    /// </summary>
    public void loadInterstitial()
    {
        m_interstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }
    public void showInterstitial()
    {
        if (!m_interstitialReady) { IronSourceEvents.InterstitialShowFailed(); return; }
        m_interstitialReady = false;
        IronSourceEvents.InterstitialShown();
    }

    public bool isRewardedVideoAvailable() => m_videoAvailable;
    public void showRewardedVideo()
    {
        if (!m_videoAvailable) { IronSourceEvents.VideoShowFailed(); return; }
        IronSourceEvents.VideoShown();
        // Another video is ready at once, as the network preloads the next one.
        SetVideoAvailable();
    }
}
