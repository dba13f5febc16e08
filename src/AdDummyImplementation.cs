/*
 * Implements IAdEvents with no ads: every load check reports false, show and request calls do
 * nothing, and the quit request exits the application.
 */
using UnityEngine;

public class AdDummyImplementation : MonoBehaviour, IAdEvents
{
    public void InitSdk() { }
    public bool IsFullScreenAdLoaded() { return false; }
    public bool IsBannerLoaded() { return false; }
    public void ShowFullscreenAd() { }
    public void ShowBannerAd() { }
    public void HideBannerAd() { }
    public void RequestInterstitial() { }
    public void RequestBanner() { }
    public void ApplicationQuitRequest() { Application.Quit(); }
}
