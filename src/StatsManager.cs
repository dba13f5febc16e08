/*
 * Tracks the current run's score from the height of a reference transform and speeds up Unity's
 * time scale as it grows. It keeps the high score, total distance and a list of recent scores in
 * player prefs, and reports them to the ranking service. CameraMoved writes Score, whose setter
 * raises OnScoreChanged and rescales time. Awake hooks the restart, game-over and score-sync
 * events that reset the score, restore time and report leaderboards. Start loads the wrapped
 * counters, explicit calls save them, and PutMarker places markers at the heights of past scores.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class StatsManager : SingletonPerScene<StatsManager>
{
	#region Public_Variables
	
	[HideInInspector]
	public bool DEBUG_sequenceObstacles = false;  // debug flag
	
	public Transform m_scoreReferenceTarget = null;  // the child of the player object that is used as reference for score (should always be on the same height as the player origo)
    public Transform m_markersPlaceholder = null; // placeholder object containing all markers when actived
    
    /// <summary>
    /// Static, so it outlives any one instance; OnDestroy swaps in an empty handler so no
    /// subscriber from an unloaded scene is called.
    /// </summary>
    public static Action<int> OnScoreChanged;
	
	public Transform m_markerPrefab = null;
    public Transform m_markerHighscorePrefab = null;
    
    public float m_scoreFactor = 1f;
	#endregion

    #region Privat_Variables
    /// <summary>
    /// Parallel lists, kept index-aligned: entry i of m_historyTimes holds the UTC tick count of
    /// the run that scored m_historyScores[i].
    /// </summary>
    List<int> m_historyScores;
    List<string> m_historyTimes;
    private bool m_needReconnect = true;
    
    /// <summary>
    /// Each counter sits in an AntiHackInt, read and written through p_value; the named ones are
    /// persisted under those prefs keys.
    /// </summary>
    AntiHackInt m_score = new AntiHackInt();
    AntiHackInt m_totalDistance = new AntiHackInt("totaldistancePlay");
    AntiHackInt m_highscore = new AntiHackInt("__HighscoresPlay");
    AntiHackInt m_highscoreTampered = new AntiHackInt("__HighscoreTampered");
    AntiHackInt m_timeScaleMultipler = new AntiHackInt("__TimeScaleMultipler");
    #endregion

    #region Public_Properties

    public int Score
    {
        get { return m_score.p_value; }
        // Time scale is recomputed only when the value changes and OnScoreChanged has a
        // subscriber. Example: score 250 with multiplier 1 gives (1 + 250/500) * 1 = 1.5; value /
        // 500f is float division, so it is not truncated.
        set
        {
            // should unity time scale change
            if (m_score.p_value != value && OnScoreChanged != null)
            {
                OnScoreChanged(value);
                if ( DEBUG_sequenceObstacles )
                    Time.timeScale = 1f;
                else
                    Time.timeScale = (1f + value / 500f) * TimeScaleMultipler;
            }

            m_score.p_value = value;
        }
    }

    public float TimeScaleMultipler
    {
        // Stored as an integer in millionths, so 1.5 is held as 1500000 and fractions below one
        // millionth are dropped.
        get { return m_timeScaleMultipler.p_value / 1000000f; }
        set
        {
            int val = (int)(value * 1000000f);
            if (val != m_timeScaleMultipler.p_value)
            {
                m_timeScaleMultipler.p_value = val;
                Time.timeScale = (1f + Score / 500f) * value;
            }
        }
    }
    
    public int TotalDistance
	{
		get { return m_totalDistance.p_value; }
		set { m_totalDistance.p_value = value; }
	}
	
	public int HighScore
	{
		get { return m_highscore.p_value; }
		set { m_highscore.p_value = value; }
	}
    
    public int HighScoreTampered
    {
        get { return m_highscoreTampered.p_value; }
    }
    #endregion
    
    #region Monobehaviour_Functions

    new public void Awake()
    {
        base.Awake();
        // Runs before the events below are hooked and gives the time-scale formula a multiplier of
        // one to start with.
        TimeScaleMultipler = 1f;

        // Was logged out, if no Reconcent comes - will follow this threads
        if (RankingCloudAdapter.Instance.p_rankingInstance.p_WasLoggedIn && !RankingCloudAdapter.Instance.p_rankingInstance.p_IsAuthenticated && m_needReconnect)
        {
            // Cleared before the delayed login is scheduled, so the game-over handler below stops
            // skipping its reports from then on.
            m_needReconnect = false;
            Invoke("ReconnectGameCenter", 0.2f);
        }

        RankingCloudAdapter.OnScoreNeedSync += (bool forceUpdate) =>
        {
            // A forced sync pushes both boards unconditionally. Otherwise a board is only updated
            // when its stored ranking value is below the local one.
            if (forceUpdate)
            {
                // Random.Range with ints excludes the upper bound, so a fresh threshold from 2500
                // to 2999 is drawn on every check and high scores at or above it are not reported.
                if (StatsManager.Instance.HighScore < UnityEngine.Random.Range(2500, 3000))
                    RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST, StatsManager.Instance.HighScore);

                RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL, StatsManager.Instance.TotalDistance);
            }
            else
            {
                if (RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST) != null)
                    if (RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST).Value.m_score < StatsManager.Instance.HighScore && StatsManager.Instance.HighScore < UnityEngine.Random.Range(2500, 3000))
                        RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST, StatsManager.Instance.HighScore);

                if (RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.TOTAL) != null)
                    if (RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.TOTAL).Value.m_score < StatsManager.Instance.TotalDistance)
                        RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL, StatsManager.Instance.TotalDistance);
            }
        };

        GameManager.OnGameRestart += () =>
        {
            Score = 0;
        };

        GameManager.OnGameOver += () =>
        {
            Time.timeScale = 1f;

            // Reporting is skipped while the player had been logged in, is not authenticated and
            // no reconnect has been scheduled yet.
            if ( !( RankingCloudAdapter.Instance.p_rankingInstance.p_WasLoggedIn && !RankingCloudAdapter.Instance.p_rankingInstance.p_IsAuthenticated && m_needReconnect ) )
            {
				// BEST is reported when this run beats the local high score, or when the ranking's
				// stored best lags the local high score; both the run score and the high score
				// must also fall under separately drawn thresholds.
				if ( Score > HighScore ||  ( RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST) != null && RankingCloudAdapter.Instance.p_rankingInstance.GetRankingData(RCLeaderboard.BEST).Value.m_score < HighScore ) )
					if ( Score < UnityEngine.Random.Range(2500,3000) && HighScore < UnityEngine.Random.Range(2500,3000) )
						RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.BEST, Score);
				
				// TotalDistance / 5000 * 5000 is integer maths that rounds down to a bucket, so
				// 12345 logs as 10000. The last value is the high score as a whole percentage of
				// total distance.
				if ( TotalDistance > 2500 )
					GoogleAnalyticsV4.instance.LogEvent("ScoresRatio", ""+(TotalDistance /5000* 5000), ""+(TotalDistance /5000* 5000), Convert.ToInt32((float)HighScore/(float)TotalDistance*100f) );
				
				// TOTAL is reported with this run's score added to the stored total distance.
				RankingCloudAdapter.Instance.p_rankingInstance.ReportScore(RCLeaderboard.TOTAL, TotalDistance + Score);
            }
            
            // Hides every marker under the placeholder at game over; the markers are deactivated,
            // not destroyed.
            foreach ( Transform m in m_markersPlaceholder )
                m.gameObject.SetActive(false);
        };

        // Score history is read here in Awake, while the AntiHackInt counters are only read in
        // Start.
        m_historyScores = PlayerPrefsX.GetIntArray("_historyScores").ToList<int>();
        m_historyTimes = PlayerPrefsX.GetStringArray("_historyTimes").ToList<string>();
	}

    private void Start()
    {
        m_highscore.LoadFromPrefs();
        m_totalDistance.LoadFromPrefs();
        m_highscoreTampered.LoadFromPrefs();
    }
    
    private void OnDestroy()
    {
        // Resets the static event so no handler stays attached once this instance is gone.
        OnScoreChanged = (int a) => { };
    }
    #endregion

    #region Public_Functions
    
    public void SaveTotalDistanceToPrefs()
	{
		m_totalDistance.SaveToPrefs();
	}
	
	public void SaveHighScoreToPrefs()
	{
	    m_highscore.SaveToPrefs();
	}
	#endregion

    #region Private_Functions
	private void ReconnectGameCenter()
	{
		RankingCloudAdapter.Instance.p_rankingInstance.Login();
	}
    #endregion

    #region Functions_Called_From_Monobehaviours
    public void PutMarker(float min, float max)
    {
        StartCoroutine(PutMarkerCor(min, max));
    }
    
    IEnumerator PutMarkerCor(float min, float max)
    {
        int time1 = (int)(DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond);

        List<Transform> currentMarkers = new List<Transform>();

        for (int i = 0; i < m_historyScores.Count; i++)
        {
            // Both bounds are exclusive, so a past score equal to min or max gets no marker.
            if (m_historyScores[i] > min && m_historyScores[i] < max )
            {
                bool overlap = false;
                // A score within 5 units of a marker already placed in this call is skipped, so
                // close scores do not stack their labels.
                foreach (Transform v in currentMarkers)
                    if (Mathf.Abs(v.position.y - m_historyScores[i]) < 5f)
                        overlap = true;
                
                if (overlap)
                    continue;
                
                // Scores above the current high score use the highscore prefab. The marker sits at
                // y equal to the score, matching the score-from-height mapping in CameraMoved.
                Transform marker = m_historyScores[i] > HighScore ? Instantiate(m_markerHighscorePrefab) : Instantiate(m_markerPrefab);

                marker.position = new Vector3(0f, m_historyScores[i], 0f);
                marker.SetParent(m_markersPlaceholder);

                marker.GetComponent<TextMesh>().text = m_historyScores[i].ToString();
                marker.GetComponent<GUIAdjuster>().AdjustPosition();
                Array.ForEach(marker.GetComponentsInChildren<GUIMeshAdjuster>(), a => a.AdjustPosition());
                
                currentMarkers.Add(marker);

                // Spawns one marker every 0.02 seconds rather than all in one frame.
                yield return new WaitForSeconds(0.02f);
            }
        }
        
        int wait = 3500 - (int)(DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond - time1);

        yield return new WaitForSeconds(((float)wait) / 1000f);
    }

    private void changeLanguageInDistanceMarker()
    {
    }

    public void UpdateHistoryScoresAndDistance()
    {
        // Adds the finished run to the total and saves it, even for runs too short to enter the
        // history.
        TotalDistance += Score;
		SaveTotalDistanceToPrefs();
		
        // Only scores above 5 are recorded.
        if (Score > 5)
        {
            m_historyScores.Add(Score);
            m_historyTimes.Add(System.DateTime.UtcNow.Ticks.ToString());

            // Keeps at most 50 entries: when the 51st arrives, the oldest score and its time are
            // dropped together so the lists stay aligned.
            if (m_historyScores.Count > 50)
            {
                m_historyScores.RemoveAt(0);
                m_historyTimes.RemoveAt(0);
            }

            PlayerPrefsX.SetIntArray("_historyScores", m_historyScores.ToArray());
            PlayerPrefsX.SetStringArray("_historyTimes", m_historyTimes.ToArray());
        }
    }

    public void CameraMoved(float cameraBottom)
    {
        if (SingletonPerScene<GameManager>.Instance.GameState != E_GameState.GameOver &&
            SingletonPerScene<GameManager>.Instance.GameState != E_GameState.BeforeGameOver)
        {
            // Convert.ToInt32 rounds halves to even, so a height of 12.5 gives 12 and 13.5 gives
            // 14. Updates stop in the GameOver and BeforeGameOver states, freezing the final
            // score.
            Score = Convert.ToInt32(this.m_scoreReferenceTarget.position.y);
        }
    }

    #endregion
}
