// Stand-in for the Heyzap ad network SDK (Heyzap): an ad service that cannot be had here. Fetch
// makes an ad available and tells the display listener "available"; Show of an available ad tells
// "show", then for the incentivized ad "incentivized_result_complete", then "hide"; showing the
// banner tells "loaded".
using System;
using UnityEngine;

namespace Heyzap
{
    public delegate void AdDisplayListener(string state, string tag);

    public static class HeyzapAds
    {
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;
        public static void Start(string publisherId, int options) => Debug.Log("Heyzap: started");
        public static void ShowMediationTestSuite() => Debug.Log("Heyzap: mediation test suite");
    }

    /// <summary>The shared part of the two full-screen ads.</summary>
    public class HZFullScreenAd
    {
        AdDisplayListener m_listener;
        bool m_available;
        readonly bool m_incentivized;
        /// <summary>For tests alone: the next fetch fails.</summary>
        public bool FailNextFetch;
        internal HZFullScreenAd(bool incentivized) { m_incentivized = incentivized; }

        internal void SetListener(AdDisplayListener listener) => m_listener = listener;
        internal bool Available => m_available;
        internal void Fetch()
        {
            if (FailNextFetch) { FailNextFetch = false; m_listener?.Invoke("fetch_failed", ""); return; }
            m_available = true;
            m_listener?.Invoke("available", "");
        }
        internal void Show()
        {
            if (!m_available) { m_listener?.Invoke("failed", ""); return; }
            m_available = false;
            m_listener?.Invoke("show", "");
            if (m_incentivized) m_listener?.Invoke("incentivized_result_complete", "");
            m_listener?.Invoke("hide", "");
        }
    }

    public static class HZInterstitialAd
    {
        public static HZFullScreenAd Ad { get; private set; } = new HZFullScreenAd(false);
        static HZInterstitialAd() => Engine.ResetHooks += () => Ad = new HZFullScreenAd(false);
        public static void SetDisplayListener(AdDisplayListener listener) => Ad.SetListener(listener);
        public static void Fetch() => Ad.Fetch();
        public static bool IsAvailable() => Ad.Available;
        public static void Show() => Ad.Show();
    }

    public static class HZIncentivizedAd
    {
        public static HZFullScreenAd Ad { get; private set; } = new HZFullScreenAd(true);
        static HZIncentivizedAd() => Engine.ResetHooks += () => Ad = new HZFullScreenAd(true);
        public static void SetDisplayListener(AdDisplayListener listener) => Ad.SetListener(listener);
        public static void Fetch() => Ad.Fetch();
        public static bool IsAvailable() => Ad.Available;
        public static void Show() => Ad.Show();
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        static AdDisplayListener s_listener;
        public static void SetDisplayListener(AdDisplayListener listener) => s_listener = listener;
        public static void ShowWithOptions(HZBannerShowOptions options) => s_listener?.Invoke("loaded", "");
        public static void Hide() { }
    }
}
