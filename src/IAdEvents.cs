/// <summary>
/// Declares ad operations: starting the SDK, checking and requesting full-screen and banner ads,
/// showing them, hiding the banner, and a quit request.
/// </summary>
public interface IAdEvents
{
    void InitSdk();
    bool IsFullScreenAdLoaded();
    bool IsBannerLoaded();
    void ShowFullscreenAd();
    void ShowBannerAd();
    void HideBannerAd();
    void RequestInterstitial();
    void RequestBanner();
    void ApplicationQuitRequest();
}
