/*
 * Coordinates banner and fullscreen ads around game events, gating fullscreen ads by time stored
 * in PlayerPrefs as UTC tick strings. Awake subscribes to game and input events and initialises
 * the IAdEvents component on the same GameObject, which does the actual loading and showing. Start
 * requests both ad kinds shortly after. Interstitials need both enough time since first launch and
 * enough time since the last shown ad, and the restart flow waits for the ad to close when one is
 * shown.
 */
using UnityEngine;
using System;

public class AdManager : Singleton<AdManager>
{
	public Action OnAdsDismissed;
	public float m_timeAfterGameInstalled;
	public float m_timeBetweenAds;
	[HideInInspector]
	public bool m_showAlways;

	float TimeAfterGameInstalled
	{
		get
		{
			// Setting m_showAlways to true drops both waits to zero, so only ad availability still
			// gates interstitials.
			return m_showAlways ? 0 : m_timeAfterGameInstalled;
		}
	}

	float TimeBetweenAds
	{
		get
		{
			return m_showAlways ? 0 : m_timeBetweenAds;
		}
	}

	void Awake ()
	{
		base.Awake ();

		// Written only on first launch, so it serves as the install-time baseline for
		// TimeAfterGameInstalled.
		if (!PlayerPrefs.HasKey("_adsFreeTime"))
		{
			PlayerPrefs.SetString("_adsFreeTime", DateTime.UtcNow.Ticks.ToString());
		}

		GameManager.OnGamePause += () => {
			ShowBanner ();
		};

		GameManager.OnGameResume += () => {
			HideBanner ();
		};

		GameManager.OnGameOver += () => {
			// The 0.8 second delay runs ShowBanner by name through Invoke.
			Invoke("ShowBanner",0.8f);
		};

		GameManager.OnGameShowAdBeforeRestart += () => {
			HideBanner ();
			// If no ad can be shown the game restarts at once; otherwise AdsClosedCallback is the
			// path that restarts it.
			if (IsTimeAllowShowFullAds () && m_adsInterface.IsFullScreenAdLoaded ()) {
				ShowInterstitial (false);
			} else {
				GameManager.Instance.RestartGame ();
			}
		};

		InputManager.OnEscapePressed += () => {
			ShowAdAndQuit ();
		};

		// The component must be found before InitSdk, since every ad call goes through it.
		m_adsInterface = GetComponent (typeof(IAdEvents)) as IAdEvents;

		m_adsInterface.InitSdk ();
	}

	void OnApplicationPause (bool pause)
	{
		// Time.time over 10 skips the first seconds of play, and the state check stops a second
		// interstitial while one is already pending.
		if (!pause && Time.time > 10 && GameManager.Instance.GameState != E_GameState.IntersistialTime) {
			ShowInterstitial (false);
		}
	}

	void Start ()
	{
		Invoke ("RequestInterstitial", 0.4f);

		Invoke ("RequestBanner", 0.4f);
	}
	
	private IAdEvents m_adsInterface;

	public void AdsClosedCallback ()
	{
		if (GameManager.Instance.GameState == E_GameState.IntersistialTime) {
			GameManager.Instance.RestartGame ();
		}
	}

	public void RequestInterstitial ()
	{
		if (!m_adsInterface.IsFullScreenAdLoaded ())
		{
			m_adsInterface.RequestInterstitial ();
		}
	}

	void ShowAdAndQuit ()
	{
		if (!PlayerPrefs.HasKey ("_lastQuitTime")) {
			PlayerPrefs.SetString ("_lastQuitTime", DateTime.UtcNow.Ticks.ToString ());
			m_adsInterface.ApplicationQuitRequest();
		} else {
			long lastQuitTime = long.Parse (PlayerPrefs.GetString ("_lastQuitTime", "0"));
			TimeSpan sinceLastQuit = new TimeSpan (DateTime.UtcNow.Ticks - lastQuitTime);

			// Limits quit ads to one per 60 seconds; within that window the app quits directly.
			if (sinceLastQuit.TotalSeconds > 60 || m_showAlways) {
				PlayerPrefs.SetString ("_lastQuitTime", DateTime.UtcNow.Ticks.ToString ());
				m_adsInterface.ApplicationQuitRequest();
			} else {
				Application.Quit ();
			}
		}
	}

	public void RequestBanner ()
	{
		if (!m_adsInterface.IsBannerLoaded ())
		{
			m_adsInterface.RequestBanner ();
		}
	}

	public bool IsTimeAllowShowFullAds()
	{
		// A missing key parses as 0 ticks, giving an enormous elapsed time that always passes its
		// check.
		long adsFreeTime = long.Parse (PlayerPrefs.GetString ("_adsFreeTime", "0"));
		long adsShownTime = long.Parse (PlayerPrefs.GetString ("_adsShownTime", "0"));

		TimeSpan sinceAdsFree = new TimeSpan (DateTime.UtcNow.Ticks - adsFreeTime);
		TimeSpan sinceAdsShown = new TimeSpan (DateTime.UtcNow.Ticks - adsShownTime);
		// With 300 and 60 configured, an ad is allowed once 300 seconds have passed since first
		// launch and 60 since the last one.
		return sinceAdsFree.TotalSeconds > TimeAfterGameInstalled && sinceAdsShown.TotalSeconds > TimeBetweenAds;
	}

	public void ShowInterstitial (bool force)
	{
		if (IsTimeAllowShowFullAds() || force) {
			if (m_adsInterface.IsFullScreenAdLoaded ()) {
				// The shown time is recorded only when an ad is really shown; force skips only the
				// timing check.
				PlayerPrefs.SetString ("_adsShownTime", DateTime.UtcNow.Ticks.ToString ());
				m_adsInterface.ShowFullscreenAd();
			} else {
				print ("Interstitial is not ready yet.");
			}
		}
	}

	public void ShowBanner ()
	{
		if (m_adsInterface.IsBannerLoaded ()) {
			m_adsInterface.ShowBannerAd();
		} else {
			print ("Banner is not ready yet.");
		}
	}

	public void HideBanner ()
	{
		m_adsInterface.HideBannerAd();
	}
}
