/*
 * Routes game events to advertising. Awake subscribes handlers to static GameManager, ranking and
 * social events. Start picks one of two ad networks at random, adds its components and keeps them
 * behind the IAdEvents and IRewardAd interfaces. A loss may offer a reward ad to continue, game
 * over shows the banner after a delay, and a restart may be preceded by an interstitial.
 * Interstitials are limited by cooldowns stored in PlayerPrefs as UTC tick strings. The handlers
 * use fields set in Start, so the events they listen to must not fire before Start has run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AdAdapter : MonoBehaviour
{
    ParameterCustomizer m_parameterCustomizer;
    public static System.Action<bool> OnBannerVisible;
    [HideInInspector]
    public bool m_showAlways;
    [HideInInspector]
    public bool m_alwaysResurrect;
    private bool p_blockBGAds { get; set; }
    void Awake()
    {
        p_blockBGAds = false;
        // Stores the first-run time only once, so the no-ads period after install counts from the
        // first launch.
        if (!PlayerPrefs.HasKey("_adsFreeTime"))
        {
            PlayerPrefs.SetString("_adsFreeTime", System.DateTime.UtcNow.Ticks.ToString());
        }
        GameManager.OnGamePause += () =>
        {
            // The banner is shown only while the Remove Ads product amount is zero.
            if (ProductManager.instance.GetProductInfo("Remove Ads").amount == 0)
                ShowBanner();
        };
        GameManager.OnRewardPressed += () =>
        {
            StartCoroutine(ShowUnityAds());
        };
        GameManager.OnRemoveAds += () =>
        {
            p_blockBGAds = true;
        };
        GameManager.OnGameResume += () =>
        {
            HideBanner();
        };
        GameManager.OnHasLost += () =>
        {
            int score = SingletonPerScene<StatsManager>.Instance.Score;
            int highScore = SingletonPerScene<StatsManager>.Instance.HighScore;
            m_gameCount++;
            // A continue is offered when m_alwaysResurrect is set, or when all of these hold: a
            // reward ad is ready, the score is above the minimum but below the high score, no
            // continue was offered since the last game over, and the score beats either rule. For
            // example, with a high score of 100, a relative multiplier of 0.5 and an independent
            // one of 0.8, a score of 60 also needs enough counted games, while 85 passes at once.
            if ((m_alwaysResurrect || (m_rewardAd.IsReady
              && score > m_parameterCustomizer.p_minimumScoreThreshold
              && score < highScore
              && !m_unityAdsShown
              && ((score > (highScore * m_parameterCustomizer.p_highScoreMultRelative) && m_gameCount >= m_parameterCustomizer.p_minimumGamesCount)
              || (score > (highScore * m_parameterCustomizer.p_highScoreMultIndependent)))))              
              )
            {
                // Only a continue won on the relative rule resets the counter, so in the example
                // 60 starts the count over and 85 does not.
                if (score < highScore * m_parameterCustomizer.p_highScoreMultIndependent)
                {
                    m_gameCount = 0;
                }
				GoogleAnalyticsV4.instance.LogEvent("KeepRunningShown", "KeepRunningShown", string.Empty, 0);
                // Blocks a second offer until OnGameOver clears the flag.
                m_unityAdsShown = true;
                SingletonPerScene<GameManager>.Instance.ContinueResurrectAvailable();
            }
            else
            {
                SingletonPerScene<GameManager>.Instance.GameOver();
            }
        };
        GameManager.OnResurrectClicked += () =>
        {
			GoogleAnalyticsV4.instance.LogEvent("KeepRunningUsed", "KeepRunningUsed", string.Empty, 0);
			StartCoroutine(ShowUnityAds());
            m_gameCount = 0;
        };
        GameManager.OnGameOver += () =>
        {
            m_unityAdsShown = false;
            // Invoke calls ShowBanner by name 0.8 s later, so that method must keep its name.
            if (ProductManager.instance.GetProductInfo("Remove Ads").amount == 0)
                Invoke("ShowBanner", 0.8f);
        };

        GameManager.OnGameShowAdBeforeRestart += () =>
        {
            p_blockBGAds = false;
            if (ProductManager.instance.GetProductInfo("Remove Ads").amount == 0)
                HideBanner();
            TilesManager tm = GameObject.FindWithTag("Tiles").GetComponent<TilesManager>();
            // The game restarts at once, with no interstitial, when a rate prompt is due, ads were
            // removed, a cooldown has not passed or no interstitial is loaded. Otherwise
            // AdsClosedCallback restarts the game when the ad closes in the IntersistialTime
            // state.
            if (SingletonPerScene<RateMeLikeMe>.Instance.IsRateMeTime(SingletonPerScene<StatsManager>.Instance.Score, tm.p_tileUnlockedInTurn)
            || ProductManager.instance.GetProductInfo("Remove Ads").amount != 0 || (!IsTimeAllowShowFullAds()||!m_adsInterface.IsFullScreenAdLoaded()))
                SingletonPerScene<GameManager>.Instance.RestartGame();
            else
                ShowInterstitial(false);
        };
        RankingCloudAdapter.OnGCActivityWillShow += () => p_blockBGAds = true;
        RankingCloudAdapter.OnLoginActivityShow += () => p_blockBGAds = true;
        FacebookTwitterManager.OnSocialActivityShow += (bool willPopup) => p_blockBGAds = willPopup;
    }

    void Start()
    {
        m_parameterCustomizer = new ParameterCustomizer();
        // Random.value lies between 0 and 1, so the Heyzap branch is taken with about the given
        // probability and the SuperSonic branch otherwise.
        if (m_parameterCustomizer.p_superSonicHeyzapPropablitiy < UnityEngine.Random.value)
        {
			GoogleAnalyticsV4.instance.LogEvent("MediationTest", "Initilized", "SuperSonic", 0);
            GameObject go = new GameObject();
            go.AddComponent<IronSourceEvents>();
            this.gameObject.AddComponent<SuperSonicObject>();
            this.gameObject.AddComponent<SuperSonicRewardAd>();
        }
        else
        {
			GoogleAnalyticsV4.instance.LogEvent("MediationTest", "Initilized", "Heyzap", 0);
			this.gameObject.AddComponent<HeyzapObject>();
            this.gameObject.AddComponent<HeyzapRewardAd>();      
        }
        // Whichever added component implements IAdEvents becomes the ad interface.
        m_adsInterface = this.GetComponent(typeof(IAdEvents)) as IAdEvents;
        m_adsInterface.InitSdk();
        m_rewardAd = this.gameObject.GetComponent<IRewardAd>();
        // Starting the counter at the minimum lets the relative continue rule apply from the first
        // loss.
        m_gameCount = m_parameterCustomizer.p_minimumGamesCount;
        m_rewardAd.InitializeAndRequest();
        // The first interstitial request runs one second later, and Invoke finds it by name.
        Invoke("RequestInterstitial", 1.0f);
    }

    void OnLevelWasLoaded(int level)
    {
        if (SceneManager.GetActiveScene().name.Equals("GameScene") && ProductManager.instance.GetProductInfo("Remove Ads").amount == 0)
        {
            // Banners are requested only in GameScene while ads are not removed, after
            // RequestCor's delay.
            StartCoroutine(RequestCor(RequestBanner, 0.2f));
        }
    }

    void OnDestroy()
    {
        // Replacing the static action with an empty one drops listeners left over from this scene,
        // while later null checks still pass.
        OnBannerVisible = (bool a) => { };
    }

    void OnApplicationPause(bool pause)
    {
        if (SingletonPerScene<CrimsonNotification.LocalNotificationAdapter>.Instance != null)
            SingletonPerScene<CrimsonNotification.LocalNotificationAdapter>.Instance.Bridge_OnApplicationPause(pause);
    }


    public void SubscribeEscape()
    {
        // Each call adds another handler, so calling it twice sends two quit requests per press.
        InputManager.OnEscapePressed += () => m_adsInterface.ApplicationQuitRequest();
    }
    public void ShowBanner()
    {
        m_isBannerShallShown = true;
        // A HeyzapBanner component counts as ready even before the banner reports that it has
        // loaded.
        if (m_adsInterface.IsBannerLoaded() || (GetComponent<HeyzapBanner>() != null))
        {
            if (OnBannerVisible != null)
                OnBannerVisible(true);
            m_adsInterface.ShowBannerAd();
        }
        else
        {
            print("Banner is not ready yet.");
        }
    }

    public bool IsUnityAdsReady()
    {
        return m_rewardAd != null && m_rewardAd.IsReady;
    }

    public void HideBanner()
    {
        m_isBannerShallShown = false;
        if (m_adsInterface.IsBannerLoaded())
            m_adsInterface.HideBannerAd();
        if (OnBannerVisible != null)
            OnBannerVisible(false);
    }

    IEnumerator ShowUnityAds()
    {
        yield return new WaitForSeconds(0.2f);
        p_blockBGAds = true;
        m_rewardAd.ShowRewardAd();
    }

    void ShowForceAd()
    {
        ShowInterstitial(true);
    }

    /// <summary>
    /// Waits ten frames and then delay seconds before calling requestFunc; with 0.2 that is ten
    /// frames plus 0.2 s.
    /// </summary>
    IEnumerator RequestCor(System.Action requestFunc, float delay)
    {
        int i = 0;
        while (i < 10) // delay second request
        {
            yield return 0;
            i++;
        }
        yield return new WaitForSeconds(delay);
        requestFunc();
    }

    public void RequestInterstitial()
    {
        if (!m_adsInterface.IsFullScreenAdLoaded())
            m_adsInterface.RequestInterstitial();
    }

    public void RequestBanner()
    {
        if (!m_adsInterface.IsBannerLoaded())
        {
            m_adsInterface.RequestBanner();
        }
    }

    bool m_isBannerShallShown = false;

    public bool IsTimeAllowShowFullAds()
    {
        // Ticks are 100 ns units. A missing shown time parses as 0, which makes the elapsed span
        // huge, so that cooldown passes.
        long freeStartTime = long.Parse(PlayerPrefs.GetString("_adsFreeTime", "0"));
        long lastAdShownTime = long.Parse(PlayerPrefs.GetString("_adsShownTime", "0"));
        System.TimeSpan passed_free = new System.TimeSpan(System.DateTime.UtcNow.Ticks - freeStartTime);
        System.TimeSpan passed = new System.TimeSpan(System.DateTime.UtcNow.Ticks - lastAdShownTime);
        bool _adsFreeTime = passed_free.TotalSeconds > m_parameterCustomizer.p_timeNoAdsAfterGameInstall;
        bool _adsShownTime = passed.TotalSeconds > m_parameterCustomizer.p_timeNoAdsBetweenAdsShown;
        // && binds before ||, so m_showAlways overrides both cooldowns. For example, with a 300 s
        // install limit and a 60 s gap, an install 400 s ago and a last ad 30 s ago give false
        // unless m_showAlways is set.
        return _adsFreeTime && _adsShownTime || m_showAlways;
    }
    public void ShowInterstitial(bool force)
    {
        if (IsTimeAllowShowFullAds() || force)
        {
            if (m_adsInterface.IsFullScreenAdLoaded())
            {
                // The shown time is saved only when an ad is actually displayed, which restarts
                // the gap cooldown. force skips the time check but not the loaded check.
                PlayerPrefs.SetString("_adsShownTime", System.DateTime.UtcNow.Ticks.ToString());
                m_adsInterface.ShowFullscreenAd();
            }
            else
            {
                print("Interstitial is not ready yet.");
            }
        }
    }
    bool m_unityAdsShown;
    int m_gameCount = 5;
    IAdEvents m_adsInterface;
    public void BannerLoaded()
    {
        // A banner that loads while it is not wanted is hidden at once, and then listeners get the
        // wanted state.
        if (!m_isBannerShallShown)
            HideBanner();
        if (OnBannerVisible != null)
            OnBannerVisible(m_isBannerShallShown);
    }

    bool m_blockAdAfterPause = false;

    public void AdsClosedCallback()
    {
        // The next interstitial is requested in both cases; only in the IntersistialTime state
        // does closing the ad also restart the game.
        if (SingletonPerScene<GameManager>.Instance.GameState == E_GameState.IntersistialTime)
        {
            RequestInterstitial();
            SingletonPerScene<GameManager>.Instance.RestartGame();
        }
        else
        {
            RequestInterstitial();
        }
    }

    IRewardAd m_rewardAd;
    public void UnityAdClosedCallback(bool adSucesfullyWatched)
    {
        // Passes on to GameManager whether the reward ad was fully watched.
        SingletonPerScene<GameManager>.Instance.UnityAdClosed(adSucesfullyWatched);
    }

}
