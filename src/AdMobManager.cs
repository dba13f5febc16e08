/*
 * Implements IAdEvents on top of an AdMobObject component. InitSdk adds that component to the same
 * game object and configures it with the banner and interstitial unit constants. Every other
 * member forwards to that object, so InitSdk must run before any of them.
 */
using UnityEngine;

public class AdMobManager : MonoBehaviour, IAdEvents
{
    AdMobObject m_adsObject;

    const string AD_INTERSISTIAL_ID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    const string AD_BANNER_ID = "YOUR_ADMOB_BANNER_UNIT_ID";
    const string AD_INTERSISTIAL_ID_EXIT = "YOUR_ADMOB_EXIT_INTERSTITIAL_UNIT_ID";

    #region IAdEvents implementation
    public void InitSdk()
    {
        m_adsObject = this.gameObject.AddComponent<AdMobObject>();
        m_adsObject.InitSdk(AD_BANNER_ID, AD_INTERSISTIAL_ID);
    }
    /// <summary>
    /// Exits straight away without showing an exit interstitial.
    /// </summary>
    public void ApplicationQuitRequest()
    {
        Application.Quit();
    }
    public bool IsFullScreenAdLoaded()
    {
        return m_adsObject.IsFullScreenAdLoaded();
    }

    public bool IsBannerLoaded()
    {
        return m_adsObject.IsBannerLoaded();
    }

    public void ShowBannerAd()
    {
        m_adsObject.ShowBannerAd();
    }
    public void HideBannerAd()
    {
        m_adsObject.HideBannerAd();
    }
    public void RequestBanner()
    {
        m_adsObject.RequestBanner();
    }

    public void RequestInterstitial()
    {
        m_adsObject.RequestInterstitial();
    }

    public void ShowFullscreenAd()
    {
        m_adsObject.ShowFullscreenAd();
    }
    #endregion
}
