/*
 * Runs one game scene. On Awake it sets up the cameras, the frame rate and the saved-data
 * migration. It then tracks the current game state and relays gameplay and UI calls to other
 * objects through static events. Most public methods set GameState and then raise the matching
 * event. The EULA, About, popup, Continue and Game Over screens load as additive scenes from
 * coroutines, which block touch input and pass a camera and a state to that screen's manager; the
 * Setup methods later point InputManager at the right camera and turn touch back on. Google
 * Analytics gets a screen view and a session on Start, a day-based retention report on Start and
 * on every restart, and game-start counts from StartGame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Game manager.
/// he's the one who handles game states and raises the game events...
/// </summary>
public class GameManager : SingletonPerScene<GameManager> {

    /// <summary>
    /// The events are static, so they outlive this scene object; OnDestroy replaces most of them
    /// with empty handlers so that a reloaded scene does not call handlers left by destroyed
    /// objects.
    /// </summary>
    public static System.Action OnGamePause;
    public static System.Action OnGameResume;
    public static System.Action OnGameRestart;
    public static System.Action OnGameShowAdBeforeRestart;
    public static System.Action OnGameOver;
    public static System.Action OnGameStart;
    public static System.Action OnAboutClicked;
    public static System.Action OnAboutClosed;
    public static System.Action OnRateMeClicked;
    public static System.Action OnRateMeClosed;
    public static System.Action OnHasLost;
    public static System.Action OnResurrect;
    public static System.Action OnContinueClosed;
    public static System.Action OnResurrectClicked;
    public static System.Action OnRemoveAds;
    public static System.Action OnRewardPressed;
    public static System.Action OnRewardRewarded;
    public static System.Action OnLikeMeClicked;
    public static System.Action OnLikeMeClosed;
    public static System.Action<PowerUpManager.PowerUp> OnPowerUpStart;
    public static System.Action<PowerUpManager.PowerUp, bool> OnPowerUpEnded;
    public static System.Action OnCharacterDotSpawned;
    public static System.Action OnLanguageButtonClicked;
    public static System.Action OnCloseFullScreen;
    public static System.Action OnOpenCustomAds;
    public static System.Action OnEulaClosed;

    /// <summary>
    /// Only this class can change the state; the screen managers reach it through
    /// SetupGamePlayOnPopupClose.
    /// </summary>
    public E_GameState GameState {get; private set;}
    public TilesManager m_tilesManager;

    private InputManager m_inputManager;
    /// <summary>
    /// Guards the PlayFab game-over handler so that LoadPlayFab is scheduled once per manager
    /// instance.
    /// </summary>
    private bool  playFabIsInitialized;
    [SerializeField] private PlayFabManager playFabManager;
    

	// Use this for initialization
	void Awake () {
        base.Awake();
        // Resets the time scale in case an earlier scene left it changed.
        Time.timeScale = 1;
        playFabIsInitialized = false;
        DG.Tweening.DOTween.Init(recycleAllByDefault: false, useSafeMode: true, logBehaviour: DG.Tweening.LogBehaviour.ErrorsOnly).SetCapacity (50, 20);
        m_inputManager = GetComponent<InputManager>();
        Camera[] allCams = FindObjectsOfType<Camera>();

        foreach(Camera c in allCams)
        {
            // Worked example: a 1080x1920 screen gives 744*1920/1080*0.5/100 ≈ 6.61, which the
            // clamp leaves alone; a 1920x1080 screen gives ≈ 2.09, which becomes 5.5 except on the
            // BGCamera-tagged camera.
            float cameraValue = 744.0f * Screen.height / Screen.width * 0.5f / 100.0f;
            if (!c.gameObject.CompareTag("BGCamera"))
            {
                cameraValue = Mathf.Clamp(cameraValue, 5.5f, 10.0f);
            }
            c.orthographicSize = cameraValue;
        }

        GameState = E_GameState.BeforeGameplay;
        Application.targetFrameRate = 60;
        // This must be read before Versioning() runs, because Versioning() writes every one of
        // these keys; the EULA therefore opens only on a run where none of them existed yet.
        bool hasCheckedVersioning =
        PlayerPrefs.HasKey("__VERSION1_0_3") ||
        PlayerPrefs.HasKey("__VERSION1_1_0") ||
        PlayerPrefs.HasKey("__VERSION1_2") ||
        PlayerPrefs.HasKey("__VERSION1_3") ||
        PlayerPrefs.HasKey("__VERSION1_4");

        Versioning();

        // Only subscribes a game-over handler here; PlayFab content is loaded later.
        PlayFab();

        if (!hasCheckedVersioning)
        {
            OpenEula();
        }
    }

    void OnEnable()
    {
        // Subscribing while enabled and unsubscribing while disabled keeps the retention report
        // from firing for an inactive manager.
        OnGameRestart += OnRestartingGame;
    }

    void OnDisable()
    {
        OnGameRestart -= OnRestartingGame;
    }

    void OnRestartingGame () {
        
        RetentionAnalyticReport();
    }

    /// <summary>
    /// Returns the same clamped size that Awake gives every camera not tagged BGCamera.
    /// </summary>
    public static float CameraAspectRatio()
    {
        return Mathf.Clamp(744.0f * Screen.height / Screen.width * 0.5f / 100.0f, 5.5f, 10.0f);
    }

    void Start () {
        
        // The experiment ID goes into custom dimension 1 of the screen view, so sessions can be
        // split by experiment.
        string experimentId = SingletonPerScene<GoogleTagManagerPlugin>.Instance.GetString("experimentId", false);
        Debug.Log("Experiment ID: " + experimentId);

        GoogleAnalyticsV4.instance.LogScreen(
            new AppViewHitBuilder()
                .SetScreenName("GameScene").SetCustomDimension(1, experimentId)
            );
        GoogleAnalyticsV4.instance.DispatchHits();
        GoogleAnalyticsV4.instance.StartSession();

        // Runs here and again on each restart; the day records it stores keep each day number from
        // being logged twice.
        RetentionAnalyticReport();
    }

    void OnApplicationQuit()
    {
        GoogleAnalyticsV4.instance.StopSession ();
    }

    void Versioning()
    { 
        // Migration runs only while the "__VERSION1_2" key is missing; the keys are then all set,
        // so it runs at most once per install.
        if (!PlayerPrefs.HasKey("__VERSION1_2"))
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install migrates zeros.
            int __highscore = PlayerPrefs.GetInt("__Highscores");
            AntiHackInt __highscorePlay = new AntiHackInt("__HighscoresPlay");
            int totaldistance = PlayerPrefs.GetInt("totaldistance");
            AntiHackInt __totaldistancePlay = new AntiHackInt("totaldistancePlay");
            AntiHackInt __highscoreTampered = new AntiHackInt("__HighscoreTampered");

            int mapCount = m_tilesManager.m_allTiles.Count(v => v.m_scoreToUnlock>0 && v.IsUnlocked);
            // && binds tighter than ||. With distance 150000 and 50 maps, the first clause holds
            // and the stored distance becomes 50*1500 = 75000; a distance over 300000 is always
            // replaced the same way.
            if (totaldistance > 130000 && mapCount < 86 || totaldistance> 300000)
            {
                 __totaldistancePlay.p_value = mapCount* 1500;
            }else
            {
                __totaldistancePlay.p_value = totaldistance;
            }
            
            // A highscore over 1000 goes to the "__HighscoreTampered" value instead of the play
            // highscore, which then stays at its default.
            if(__highscore > 1000)
            {
                __highscoreTampered.p_value = __highscore;
            }else
            {
                __highscorePlay.p_value = __highscore;
            }
             
            __highscorePlay.SaveToPrefs();
            __totaldistancePlay.SaveToPrefs();
            __highscoreTampered.SaveToPrefs();


        }

        // Marks every listed version as handled, so later launches skip both the migration and the
        // EULA.
        PlayerPrefs.SetInt("__VERSION1_0_3", 1);
        PlayerPrefs.SetInt("__VERSION1_1_0", 1);
        PlayerPrefs.SetInt("__VERSION1_2", 1);
        PlayerPrefs.SetInt("__VERSION1_3", 1);
        PlayerPrefs.SetInt("__VERSION1_4", 1);
        PlayerPrefs.Save();

    }

    void RetentionAnalyticReport()
    {
        string __installTimekey = "_installTime";
        // When "_installTime" is missing, the current time is used, so the elapsed days come out
        // as 0. A stored value that is not a number makes long.Parse throw.
        long __installTime = long.Parse(PlayerPrefs.GetString(__installTimekey, DateTime.UtcNow.Ticks.ToString()));
        TimeSpan days = new TimeSpan(DateTime.UtcNow.Ticks - __installTime);


        // Takes the floor of whole days since install: 36 hours gives 1.5 days, which becomes day
        // 1.
        int todayDay = Mathf.FloorToInt(Convert.ToSingle(days.TotalDays));
        int[] __dx = PlayerPrefsX.GetIntArray("_dxs");
        List<int> __dxRecords = new List<int>();
        // The empty check only avoids converting an empty array; the list starts out empty either
        // way.
        if (__dx.Length > 0)
        {
            __dxRecords = __dx.ToList();
        }

        // TrueForAll is true for an empty list, so the first report always logs; after that, each
        // day number logs once.
        if (__dxRecords.TrueForAll(v=>v!= todayDay))
        {
            Debug.Log("RetentionAnalytics: Logged day : "+todayDay);
            GoogleAnalyticsV4.instance.LogEvent(
                "DX", "DX",
                "DX",
                todayDay);
            List<int> days2 = new List<int>(new int[] {
                0,
                1,
                3,
                7,
                14,
            });

            // Day 0, 1, 3, 7 and 14 also log a "D<n>" event whose value is the player's total
            // distance.
            if( days2.Any(v=>v == todayDay ) )
            {
                GoogleAnalyticsV4.instance.LogEvent(
                    "D" + todayDay,
                    "D" + todayDay,
                    "D" + todayDay,
                    StatsManager.Instance.TotalDistance);
            }
            // Appends the day and saves at once, so a crash cannot cause the same day to be logged
            // again.
            __dxRecords.Add(todayDay);
            PlayerPrefsX.SetIntArray("_dxs", __dxRecords.ToArray());
            PlayerPrefs.Save();
        }
    }
	
    void OnDestroy()
    {
        // Not every event is reset here; the power-up, character-dot, custom-ads and EULA events
        // keep their handlers.
        OnGamePause = () => { };
        OnGameResume = () => { };
        OnGameRestart = () => { };
        OnGameShowAdBeforeRestart = () => { };
        OnGameOver = () => { };
        OnGameStart = () => { };
        OnAboutClicked = () => { };
        OnAboutClosed = () => { };
        OnRateMeClicked = () => { };
        OnRateMeClosed = () => { };
        OnHasLost = () => { };
        OnResurrect = () => { };
        OnContinueClosed = () => { };
        OnResurrectClicked = () => { };
        OnRemoveAds = () => { };
        OnRewardPressed = () => { };
        OnRewardRewarded = () => { };
        OnLikeMeClicked = () => { };
        OnLikeMeClosed = () => { };
        OnLanguageButtonClicked = () => { };
        OnCloseFullScreen = () => { };
    }

    public void StartGame()
    {
        GameState = E_GameState.Gameplay;

        // Takes the last unlocked entry in m_allTiles order. LINQ First throws if no tile is
        // unlocked.
        TileMap __tileMapUsed = m_tilesManager.m_allTiles.Reverse().First(v=> v.IsUnlocked);
        if (!PlayerPrefs.HasKey("__DailyReport"))
        {
            // Stores a deadline 24 hours ahead, in seconds counted from DateTime's zero tick, as a
            // string.
            PlayerPrefs.SetString("__DailyReport", new TimeSpan(DateTime.UtcNow.AddHours(24).Ticks).TotalSeconds.ToString());
        }

        double savedRemaining = double.Parse(PlayerPrefs.GetString("__DailyReport"));
        // Once the deadline has passed, it moves 24 hours on and the "Unique" events fire, so they
        // log at most once per 24-hour window.
        if ( savedRemaining < new TimeSpan(DateTime.UtcNow.Ticks).TotalSeconds)
        {
            PlayerPrefs.SetString("__DailyReport", new TimeSpan(DateTime.UtcNow.AddHours(24).Ticks).TotalSeconds.ToString());

            GoogleAnalyticsV4.instance.LogEvent("GameStartedUnique",
                __tileMapUsed.m_tile.m_id.ToString(),
                __tileMapUsed.m_tile.m_id.ToString(),
                1);

            GoogleAnalyticsV4.instance.LogEvent("HighScoreUnique",
                StatsManager.Instance.HighScore.ToString(),
                StatsManager.Instance.HighScore.ToString(),
                1);

        }
        // Logs on every start, unlike the unique events above.
        GoogleAnalyticsV4.instance.LogEvent("GameStarted",
            __tileMapUsed.m_tile.m_id.ToString(), 
            __tileMapUsed.m_tile.m_id.ToString(),
            1);

        OnGameStart?.Invoke();
    }
    
    public void OpenCustomAds()
    {
        OnOpenCustomAds?.Invoke();
    }

    public void CharacterDotSpawned()
    {
        OnCharacterDotSpawned?.Invoke();
    }

    public void PowerUpStart(PowerUpManager.PowerUp powerUp)
    {
        OnPowerUpStart?.Invoke(powerUp);
    }

    public void PowerUpEnded(PowerUpManager.PowerUp powerUp, bool inGameplay)
    {
        OnPowerUpEnded?.Invoke(powerUp, inGameplay);
    }

    public void PauseGame () {
        GameState = E_GameState.Pause;
        OnGamePause?.Invoke();
    }

    public void ResumeGame () {
        GameState = E_GameState.Gameplay;
        OnGameResume?.Invoke();
    }

    public void ShowAdBeforeRestart()
    {
        GameState = E_GameState.IntersistialTime;
        OnGameShowAdBeforeRestart?.Invoke();
    }

    public void RestartGame () {
        GameState = E_GameState.BeforeGameplay;
        OnGameRestart?.Invoke();
    }
    

    public void HasLost () {
        GameState = E_GameState.HasLost;
        OnHasLost?.Invoke();
    }

    public void UnityAdClosed(bool adSucesfullyWatched)
    {
        // A watched ad on the game-over screens gives the reward; a watched ad anywhere else
        // resurrects; an unwatched ad ends the game.
        if (adSucesfullyWatched && (GameState == E_GameState.GameOver || GameState == E_GameState.BeforeGameOver))
        {
            //this was clicked from the gameover screen, so give the reward
            RewardRewarded();
        }
        else if (adSucesfullyWatched)
        {
            //in this case, resurrection must be available
            Resurrect();
        }else if(!adSucesfullyWatched)
        {
            // GameOver() does nothing if the state is already BeforeGameOver or GameOver.
            GameOver();
        }
    }

    void RewardRewarded()
    {
        OnRewardRewarded?.Invoke();
    }

    void Resurrect () {
        OnResurrect?.Invoke();
    }

    public void GameOver () {
        // The guard keeps repeated calls from loading the Game Over scene more than once.
        if (GameState != E_GameState.BeforeGameOver && GameState != E_GameState.GameOver)
        {
            // The coroutine gets the state from before this call: coming from Resurrect gives a
            // 1.0 s wait, and any other state gives 1.9 s.
            StartCoroutine (ShowGameOverScreen (GameState));
            OnGameOver?.Invoke ();
            GameState = E_GameState.BeforeGameOver;
        }
    }

    void OpenEula () {
        // The state is captured before it becomes Eula, so the EULA screen keeps the earlier state
        // (BeforeGameplay when called from Awake). The coroutine is started by name, so the name
        // must match the method.
        StartCoroutine ("ShowEulaScreen", GameState);
        GameState = E_GameState.Eula;
    }

    public void EulaClosed () {
        GameState = E_GameState.Pause;
        OnEulaClosed?.Invoke ();
    }

    public void RewardPressed () {
        OnRewardPressed?.Invoke ();
    }

    public void AboutPressed () {
        StartCoroutine ("ShowAboutScreen");
        OnAboutClicked?.Invoke ();
        GameState = E_GameState.About;
    }

    public void RemoveAdsPressed () {
        OnRemoveAds?.Invoke ();
    }

    public void AboutClosed () {
        GameState = E_GameState.Pause;
        // Gives input back to the main camera once the About screen has closed.
        m_inputManager.m_controllerCamera = Camera.main;
        OnAboutClosed?.Invoke ();
    }

    public void RateMeClicked () {
        // As with the EULA, the coroutine starts before the state changes to RateMe.
        StartCoroutine ("ShowRateMeScreen", GameState);
        OnRateMeClicked?.Invoke ();
        GameState = E_GameState.RateMe;
    }

    public void RateMeClosed () {
        OnRateMeClosed?.Invoke ();
    }

    public void LikeMeClicked () {
        StartCoroutine ("ShowLikeMeScreen", GameState);
        OnLikeMeClicked?.Invoke ();
        GameState = E_GameState.LikeMe;
    }

    public void LikeMeClosed () {
        OnLikeMeClosed?.Invoke ();
    }

    public void ContinueResurrectAvailable () {
        // The state is set first; ShowContinueScreen reads GameState when its load finishes, not
        // the argument passed here.
        GameState = E_GameState.Resurrect;
        StartCoroutine ("ShowContinueScreen", GameState);
    }

    public void ContinueClosed () {
        OnContinueClosed?.Invoke ();
        // After this, GameOver() ignores calls until something else changes the state.
        GameState = E_GameState.BeforeGameOver;
    }

    public void ResurrectClicked () {
        OnResurrectClicked?.Invoke ();
    }

    public void LanguageClicked()
    {
        OnLanguageButtonClicked?.Invoke();
    }

    public void CloseFullScreen()
    {
        OnCloseFullScreen?.Invoke();
    }

    public void SetupGameOverScreen () {
        // Throws if no object is tagged GameOverCamera or if that object has no Camera.
        m_inputManager.m_controllerCamera = GameObject.FindGameObjectWithTag ("GameOverCamera").GetComponent<Camera> ();
    }

    public void SetupGamePlayOnRestarting () {
        m_inputManager.m_controllerCamera = Camera.main;

        Transform parent = m_inputManager.m_controllerCamera.transform.parent;
        // Resets the camera rig to the origin in x and y but keeps its depth, then clears the
        // camera's own local offset and rotation.
        parent.position = new Vector3 (0, 0, parent.position.z);
        m_inputManager.m_controllerCamera.transform.localPosition = Vector3.zero;
        m_inputManager.m_controllerCamera.transform.localRotation = Quaternion.identity;
    }

    public void SetupAboutScreen (Camera cam) {
        m_inputManager.m_controllerCamera = cam;
        // Turns touch back on, since the coroutine that opened the screen turned it off.
        m_inputManager.IgnoreTouch = false;
    }

    public void SetupEula (Camera cam) {
        m_inputManager.m_controllerCamera = cam;
        m_inputManager.IgnoreTouch = false;
    }

    public void SetupPopup (Camera cam) {
        m_inputManager.m_controllerCamera = cam;
        m_inputManager.IgnoreTouch = false;
    }

    public void SetupGamePlayOnPopupClose (Camera cam, E_GameState gameState) {
        m_inputManager.m_controllerCamera = cam;
        GameState = gameState;
    }

    /// <summary>
    /// LoadScene with Additive mode finishes on the next frame, so the first yield is needed before
    /// the screen's manager can be found.
    /// </summary>
    IEnumerator ShowEulaScreen (E_GameState gamestateToCache) {
        m_inputManager.IgnoreTouch = true;
        SceneManager.LoadScene ("Eula", LoadSceneMode.Additive);
        yield return 0;
        FindObjectOfType<EulaScreenManager> ().CacheState (Camera.main,gamestateToCache);
        yield return 0;
    }

    IEnumerator ShowAboutScreen () {
        m_inputManager.IgnoreTouch = true;
        SceneManager.LoadScene ("About", LoadSceneMode.Additive);
        yield return 0;
    }

    IEnumerator ShowLikeMeScreen(E_GameState gs)
    {
        yield return StartCoroutine(ShowPopup(gs, "LikeMe"));
        // The cached state is always BeforeGameplay, whatever state the popup opened from.
        GameObject.FindGameObjectWithTag("LikeMeManager").GetComponent<LikeMeManager>().CacheState(Camera.main, E_GameState.BeforeGameplay);
    }

    IEnumerator ShowRateMeScreen (E_GameState gs) {
        yield return StartCoroutine(ShowPopup(gs, "RateMe"));
        GameObject.FindGameObjectWithTag ("RateMeScreenManager").GetComponent<RateMeScreenManager> ().CacheState (Camera.main, E_GameState.BeforeGameplay);
    }

    IEnumerator ShowContinueScreen (E_GameState gs) {
        // The short wait comes before touch is blocked and the scene starts loading.
        yield return new WaitForSeconds (0.2f);
        m_inputManager.IgnoreTouch = true;

        AsyncOperation op = SceneManager.LoadSceneAsync("Continue", LoadSceneMode.Additive);
        op.allowSceneActivation = true;
        // Waits for the async load to finish before finding the screen manager by tag.
        yield return op;
        GameObject.FindGameObjectWithTag ("ContinueScreenManager").GetComponent<ContinueScreenManager> ().CacheState (Camera.main,this.GameState);
    }

    IEnumerator ShowPopup(E_GameState gs, string levelName)
    {
        m_inputManager.IgnoreTouch = true;
        SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
        // Two frames are waited so that the additive scene is loaded before the caller looks up
        // its manager.
        yield return 0;
        yield return 0;
    }

    IEnumerator ShowGameOverScreen (E_GameState fromGameState) {
        yield return new WaitForSeconds (0.2f);

        AsyncOperation asyncOp = SceneManager.LoadSceneAsync("GameOverRank", LoadSceneMode.Additive);
        // The scene keeps loading in the background, but it does not appear until activation is
        // allowed after the delay.
        asyncOp.allowSceneActivation = false;

        yield return new WaitForSeconds (fromGameState == E_GameState.Resurrect ? 1.0f : 1.9f);

        asyncOp.allowSceneActivation = true;

        // GameState becomes GameOver as soon as activation is allowed, not when the scene has
        // finished activating.
        GameState = E_GameState.GameOver;
    }

    private void PlayFab()
    {
        // Subscribes to the static OnGameOver; OnDestroy later replaces that event with an empty
        // handler, which removes this subscription.
        GameManager.OnGameOver += () =>
        {
        if (!playFabIsInitialized)
        {
                // The first game over schedules the load 2 seconds later, and the flag blocks any
                // later game overs from scheduling it again.
                Invoke("LoadPlayFab", 2);
                playFabIsInitialized = true;
            }
        };
    }

    private void LoadPlayFab()
    {
        playFabManager.LoadContent();
    }
}
