/*
 * Takes banner ad events from the Heyzap display listener, stores each as a volatile flag, and
 * handles them in Update, where the analytics events and SendMessage calls are made. bannerLoaded
 * becomes true only when Update handles a load, and becomes false as soon as the listener sees an
 * error; IsBannerLoaded returns it. InitSdk must run first so events reach BannerEvents. Show and
 * hide each log an analytics event, then call the SDK, with the banner placed at the top.
 */
using System.Diagnostics;
using UnityEngine;

public class HeyzapBanner : MonoBehaviour
{
    /// <summary>
    /// One flag per event kind, so several events of the same kind before the next frame are
    /// handled as one.
    /// </summary>
    private volatile bool perform_bannerLoaded = false;
    private volatile bool perform_bannerClicked = false;
    private volatile bool perform_bannerError = false;


    private bool bannerLoaded = false;

    public void InitSdk()
    {
        Heyzap.HZBannerAd.SetDisplayListener(BannerEvents);
    }

    /// <summary>
    /// Each state is checked on its own; a state matching none of the three strings is only logged.
    /// </summary>
    private void BannerEvents(string adState, string adTag)
    {
        UnityEngine.Debug.Log("HeyzapBanner: adState " + adState + "  adTag " + adTag);

        if (adState == "loaded")
        {
            perform_bannerLoaded = true;
        }
        if (adState == "error")
        {
            perform_bannerError = true;
            // Cleared at once in the listener, with any load still waiting for Update, while it
            // only becomes true in Update.
            perform_bannerLoaded = false;
            bannerLoaded = false;
        }
        if (adState == "click")
        {
            perform_bannerClicked = true;
        }
    }

    private void Update()
    {
        // The else-if chain handles at most one event per frame: a pending load comes before an
        // error, and a click waits until neither is pending.
        if (perform_bannerLoaded)
        {
            perform_bannerLoaded = false;
            // The last argument is 1 when the device reports an internet connection and 0
            // otherwise.
            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapBanner", "Loaded",
            NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);

            bannerLoaded = true;

            // RequireReceiver makes Unity log an error if no component on this GameObject has a
            // BannerLoaded method.
            SendMessage("BannerLoaded", SendMessageOptions.RequireReceiver);
        }
        else if (perform_bannerError)
        {
            perform_bannerError = false;

            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapBanner", "Error",
            NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        }

        else if (perform_bannerClicked)
        {
            perform_bannerClicked = false;

            GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapBanner", "Clicked",
            NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
        }
    }

    public bool IsBannerLoaded()
    {
        return bannerLoaded;
    }

    public void ShowBannerAd()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapBanner", "ShowBanner", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);

        Heyzap.HZBannerShowOptions showOptions = new Heyzap.HZBannerShowOptions();
        showOptions.Position = "top";
        Heyzap.HZBannerAd.ShowWithOptions(showOptions);
    }

    public void HideBannerAd()
    {
        GoogleAnalyticsV4.instance.LogEvent("MediationTest", "HeyzapBanner", "HideBanner", NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);

        Heyzap.HZBannerAd.Hide();
    }

    public void RequestBanner()
    {
    }
}
