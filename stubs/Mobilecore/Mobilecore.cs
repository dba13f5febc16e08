// Stand-in for the Mobilecore ad network's Unity plugin (UnityAndroid): an ad service that cannot
// be had here. It keeps what it is asked; nothing is ready or showing, and OnBackPressed is false.
using System.Collections.Generic;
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
        public int m_minAge, m_maxAge;
        public MobilecoreGender m_gender;
        public void setAgeRange(int min, int max) { m_minAge = min; m_maxAge = max; }
        public void setGender(MobilecoreGender gender) { m_gender = gender; }
    }

    public class MobilecoreAndroid
    {
        /// <summary>The calls made, in order, for the host and tests.</summary>
        public readonly List<string> Requests = new List<string>();
        public MobilecoreAndroid(string devHash, int logLevel, GameObject listener, MobilecoreUserProperties properties, string[] adUnits) =>
            Ask("init " + string.Join(",", adUnits));
        void Ask(string what) { Requests.Add(what); Debug.Log("Mobilecore: " + what); }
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
