// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): an ad service that cannot
// be had here. LoadAd raises OnAdLoaded; Show raises OnAdOpening, then OnAdClosed.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        internal bool m_loaded;

        public void LoadAd(AdRequest request)
        {
            // Loads at once and always succeeds, raising OnAdLoaded before returning; the real SDK
            // loads over the network and can raise OnAdFailedToLoad instead.
            m_loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }
        internal void Open()
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
        public void Destroy() => m_loaded = false;
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void Show() { }
        public void Hide() { }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }
        public bool IsLoaded() => m_loaded;
        public void Show()
        {
            if (!m_loaded) return;
            m_loaded = false;
            Open();
        }
    }
}
