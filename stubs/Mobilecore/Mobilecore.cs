// Stand-in for the Mobilecore ad network's Unity plugin (UnityAndroid): an ad service that cannot
// be had here. It logs what it is asked; nothing is ready or showing, and OnBackPressed is false.
using UnityEngine;

namespace UnityAndroid
{
    public interface MobilecoreCallbackListener
    {
        void OnConfirmation(string responseString);
    }

    public interface MobilecoreOnAdUnitEventListener
    {
        void OnInterstitialEvent(string eventName);
        void OnStickeezEvent(string eventName);
        void OnDirectToMarketEvent(string eventName);
    }

    public enum MobilecoreGender { MALE, FEMALE }

    public class MobilecoreUserProperties
    {
        public void setAgeRange(int min, int max) { }
        public void setGender(MobilecoreGender gender) { }
    }

    public class MobilecoreAndroid
    {
        public MobilecoreAndroid(string devHash, int logLevel, GameObject listener, MobilecoreUserProperties properties, string[] adUnits) =>
            Ask("init " + string.Join(",", adUnits));
        void Ask(string what) => Debug.Log("Mobilecore: " + what);
        public void SetAdUnitEventListener() => Ask("SetAdUnitEventListener");
        public void ShowInterstitial() => Ask("ShowInterstitial");
        public void DirectToMarket() => Ask("DirectToMarket");
        public void ShowStickee() => Ask("ShowStickee");
        public void HideStickee() => Ask("HideStickee");
        public bool IsDirectToMarketReady() { Ask("IsDirectToMarketReady"); return false; }
        public bool IsStickeeShowing() { Ask("IsStickeeShowing"); return false; }
        public bool IsStickeeShowingOffers() { Ask("IsStickeeShowingOffers"); return false; }
        public bool OnBackPressed() { Ask("OnBackPressed"); return false; }
    }
}
