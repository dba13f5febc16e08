/*
 * Drives the game-over screen: on enable it builds a RewardLogic, subscribes to game and ranking
 * events, prepares the screen and starts the end-game animation. ApplyRewards picks a reward from
 * the progress percent, falls back to Nothing when Unity Ads isn't ready, then shows reward
 * buttons, the double-multiplier countdown or the fast-forward shutter band. OnRewardRewarded
 * applies a granted reward to the TilesManager: doubling starts the countdown and replays the
 * score animation, unlock-now unlocks the next tile and saves, fast-forward advances progress and
 * animates the shutter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public partial class GameOverRankManager : MonoBehaviour
{
	const float FADE_DUR = 3f;

	public Camera m_cam;
	public SpriteRenderer m_segmentShutter;
	public SpriteRenderer m_fastForwardShutter;
	public GameObject m_loginButton;
	public GameObject m_preloaderButton;
	public RewardButtonsCtrl m_rewardButtonsCtrl;
	public GameObject m_x2Timer;

	/// <summary>
	/// True while the double multiplier runs; ApplyRewards then shows the countdown instead of
	/// offering a reward.
	/// </summary>
	bool m_doubleProgress;
	Effects effects;
	GameOverAnimation gameOverAnim;

	#region Loops

	void OnEnable()
	{
		// Rebuilt on every enable, so ApplyRewards and OnRewardRewarded must only run after
		// OnEnable.
		m_rewardLogic = new RewardLogic();

		effects = GetComponent<Effects>();
		gameOverAnim = GetComponent<GameOverAnimation>();
		
		m_cam.orthographicSize = GameManager.CameraAspectRatio();

		// Each handler added here is removed in OnDisable, so a disabled screen stops reacting to
		// these events.
		GameManager.OnGameRestart += OnRestart;
		GameManager.OnRewardRewarded += OnRewardRewarded;
		RankingCloudAdapter.OnPlayerScoreUpdated += OnPlayerScoreUpdated;
		RankingCloudAdapter.OnAuthenticationChanged += OnAuthenticationChanged;
		RankingCloudAdapter.OnLoginActivityShow += OnLoginActivityShow;

		SingletonPerScene<GameManager>.Instance.SetupGameOverScreen();
		m_doubleProgress = m_rewardLogic.IsDoubleMultiplerOn();
		gameOverAnim.Init(m_rewardLogic.IsDoubleMultiplerOn());
		StartCoroutine(gameOverAnim.AnimateEndGame(false));
	}


	void OnDisable()
	{
		GameManager.OnGameRestart     -= OnRestart;
		GameManager.OnRewardRewarded	-= OnRewardRewarded;
		RankingCloudAdapter.OnAuthenticationChanged -= OnAuthenticationChanged;
		RankingCloudAdapter.OnPlayerScoreUpdated    -= OnPlayerScoreUpdated;
		RankingCloudAdapter.OnLoginActivityShow		-= OnLoginActivityShow;
	}

	void OnRestart()
	{
		SingletonPerScene<RateMeLikeMe>.Instance.TryShowRateMePopup(gameOverAnim.m_scores, gameOverAnim.m_segmentUnlocked);
		// The rate-me popup is tried first because it reads scores and the unlocked segment from
		// the animation before the scene goes away.
		SceneManager.UnloadScene("GameOverRank");
	}

	void OnRewardRewarded()
	{
		var tilesManager = GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>();

		var _rewardStr = m_rewardLogic.p_rewardType.ToString();
		Debug.LogError(_rewardStr);
		GoogleAnalyticsV4.instance.LogEvent("RewardRewarded:"+_rewardStr, "RewardRewarded:"+_rewardStr, "RewardRewarded:"+_rewardStr, 1);

		Debug.Log("aaaaaaaaaaaaaaaaaaaaaasdafdfd"+m_rewardLogic.p_rewardType );
		if (m_rewardLogic.p_rewardType == RewardLogic.RewardType.DoubleMultipler)
		{
			m_rewardLogic.SetDoubleMultiplerTimer();
			StartCoroutine(DoubleTimerCor());
			m_doubleProgress = true;
			tilesManager.UpdateProgressScore();
			StartCoroutine(UpdateProgressScoreUI());
		}
		else if (m_rewardLogic.p_rewardType == RewardLogic.RewardType.UnlockNow)
		{
			Debug.Log("aaaaaaaaaaaaaaaaaaaaa");
			tilesManager.UpdateProgressToUnlock();
			StartCoroutine(gameOverAnim.DoShutterAnimation(tilesManager.TileToUnlock, 1f, true));
			m_rewardButtonsCtrl.HideButtons();

			var score = tilesManager.ProgressScore;

			if (tilesManager.TileToUnlock != null)
			{
				// Records the unlocked segment so OnRestart can pass it to the rate-me popup.
				gameOverAnim.m_segmentUnlocked = tilesManager.UnlockNextTileAndResetProgress();
			}

			GameObject.FindWithTag("Managers").GetComponent<SaveLoadManager>().SaveOnRestart();
		}
		else if (m_rewardLogic.p_rewardType == RewardLogic.RewardType.FastForward)
		{
			tilesManager.UpdateProgressByPercent(m_rewardLogic.GetFastForwardUnlockPercent());
			// Shutter fill as a fraction of the unlock target; for example a target of 200 with
			// progress 150 gives 0.75, while the debug flag uses 30 as the target.
			var normTime = Mathf.InverseLerp(0, tilesManager.DEBUG_fastUnlock ? 30 : tilesManager.TileToUnlock.m_scoreToUnlock, tilesManager.ProgressScore);
			// Adds 1.5 s of delay when the first end-game animation is still playing, so the two
			// animations don't overlap.
			StartCoroutine(gameOverAnim.DoShutterAnimation(tilesManager.TileToUnlock, normTime, false, 1f + (gameOverAnim.m_endAnimFinished ? 0 : 1.5f)));
			m_rewardButtonsCtrl.HideButtons();

		}
		else
		{
			Debug.LogError("ERROR :::::: Reward BAD STATE !!!!");
		}
	}

	IEnumerator UpdateProgressScoreUI()
	{
		// Waits for the first end-game animation, then clears the flag and replays it with doubled
		// values.
		while (!gameOverAnim.m_endAnimFinished)
		{
			yield return 0;
		}

		gameOverAnim.m_endAnimFinished = false;
		StartCoroutine(gameOverAnim.AnimateEndGame(true));
	}

	void OnLoginActivityShow()
	{
		m_loginButton.SetActive(false);
		m_preloaderButton.SetActive(true);
	}

	void OnAuthenticationChanged(bool isAuthenticated)
	{
		// Exactly one of login and preloader is shown.
		m_loginButton.SetActive(!isAuthenticated);
		m_preloaderButton.SetActive(isAuthenticated);
	}

	void OnPlayerScoreUpdated()
	{
		gameOverAnim.OnPlayerScoreUpdated();
	}

	IEnumerator DoubleTimerCor()
	{
		m_rewardButtonsCtrl.HideButtons();
		m_x2Timer.SetActive(true);
		var sec = m_x2Timer.transform.Find("sec").GetComponent<TextMesh>();
		var min = m_x2Timer.transform.Find("min").GetComponent<TextMesh>();

		do
		{
			// Splits remaining seconds; for example 3725 gives secs 5, then 62 minutes wrap to 02,
			// shown as "02:" and "05" because hours are dropped.
			var timeToEnd = Convert.ToInt32(m_rewardLogic.DoubleMultiplerTimeLeft());
			var secs = timeToEnd % 60;
			timeToEnd = timeToEnd / 60;
			var mins = timeToEnd % 60;
			sec.text = secs.ToString("00");
			min.text = mins.ToString("00") + ":";
			yield return 0;
		}
		while (m_rewardLogic.IsDoubleMultiplerOn());
		m_x2Timer.SetActive(false);
	}

	IEnumerator MovingObstacleScaleFix(ObstacleMove obsMove, Tile tile)
	{
		// Original bounds are captured once so each frame rescales from them instead of
		// compounding.
		var firstBounds = obsMove.m_firstBounds;
		var secondBounds = obsMove.m_secondBounds;
		yield return new WaitForSeconds(0.2f);
		var t = 0f;
		// Keeps tracking the tile and shutter scale for FADE_DUR seconds after a 0.2 s delay.
		while (t <= FADE_DUR)
		{
			obsMove.m_firstBounds = firstBounds * tile.transform.localScale.x * m_segmentShutter.transform.localScale.x;
			obsMove.m_secondBounds = secondBounds * tile.transform.localScale.x * m_segmentShutter.transform.localScale.x;
			t += Time.deltaTime;
			yield return 0;
		}
	}
	#endregion
}


/// <summary>
/// Apply any rewards available
/// </summary>
public partial class GameOverRankManager : MonoBehaviour
{
	RewardLogic m_rewardLogic;


	/// <summary>
	/// Apply any rewards available
	/// </summary>
	public void ApplyRewards(float currentProgressPercent)
	{
		m_rewardLogic.DetermineRewardType(currentProgressPercent);

		// Without ready ads no reward can be watched, so the type is forced to Nothing and the
		// buttons stay hidden.
		if (!FindObjectOfType<AdAdapter>().IsUnityAdsReady())
		{
			m_rewardLogic.SetForceState(RewardLogic.RewardType.Nothing);
		}
		else if (m_rewardLogic.p_rewardType != RewardLogic.RewardType.Nothing)
		{
			m_rewardButtonsCtrl.gameObject.SetActive(true);
		}

		// The countdown replaces the buttons only when the multiplier is running and nothing else
		// is offered; otherwise the button type is set and the shown reward is logged.
		if (m_doubleProgress && m_rewardLogic.p_rewardType == RewardLogic.RewardType.Nothing)
		{
			StartCoroutine(DoubleTimerCor());
		}
		else
		{
			m_rewardButtonsCtrl.GetComponent<RewardButtonsCtrl>().SetButtonType(m_rewardLogic.p_rewardType);

			var _reward = m_rewardLogic.p_rewardType.ToString();
			GoogleAnalyticsV4.instance.LogEvent("RewardShown:" + _reward, "RewardShown:" + _reward, "RewardShown:" + _reward, 1);
		}

		if (m_rewardLogic.p_rewardType == RewardLogic.RewardType.FastForward)
		{
			// Highlights the band gained by fast-forward; for example progress 0.4 with a 0.25
			// unlock percent marks 0.4 to 0.65.
			m_fastForwardShutter.material.SetFloat("_MinY", currentProgressPercent);
			m_fastForwardShutter.material.SetFloat("_MaxY", currentProgressPercent + m_rewardLogic.GetFastForwardUnlockPercent());
			m_fastForwardShutter.gameObject.SetActive(true);
		}
	}
}
