/*
 * Bridges the game's leaderboard and achievement enums to Unity's Social API on Game Center. It
 * reports progress to sibling components on the same GameObject through SendMessage. Init must run
 * first: it copies the configs and seeds one empty ranking slot per configured leaderboard. After
 * authentication, or after a successful score report, leaderboards load one after another, and
 * each callback stores the local player's score and rank; one debounced PlayerScoreUpdated message
 * follows the last. Achievement calls use cached descriptions, and a cache miss or a report starts
 * a delayed reload whose result lets the reveal rules run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
public class IOSGameCenter : MonoBehaviour, IRanking {
	/// <summary>
	/// Achievement descriptions from the last non-empty load. This is null before any load or after
	/// an empty one, which makes lookups return null and makes CheckAchievementNeedReveal return
	/// early.
	/// </summary>
	private IAchievementDescription[] m_achievementsArr;
	/// <summary>
	/// The player's achievement states from the last non-empty load; an empty load keeps the
	/// previous array.
	/// </summary>
	private IAchievement[] m_achievementsArrEarned;
	/// <summary>
	/// Holds one key per configured leaderboard; each value stays null until a load returns a rank
	/// other than -1.
	/// </summary>
	private Dictionary<RCLeaderboard, RankingData?> m_leaderboards;

	/// <summary>
	/// Time.time of the last leaderboard refresh. Starting at -100 lets the first
	/// UpdateLeaderboardsScore pass the 2-second throttle, since 0 &gt; -98.
	/// </summary>
	private float m_timeLatchLeaderboardUpdate = -100.0f;

	private List<LeaderboardCfg> m_leaderboardMapping;
	private List<AchievementsCfg> m_achievementMapping;
	private List<AchivementReveal> m_hiddenAchievements;

	private bool m_needReconnect = false;
	/// <summary>
	/// Whether the next successful authentication should refresh the leaderboards; each failed
	/// attempt sets it again.
	/// </summary>
	private bool m_mustUpdateLeaderboardsAfterLogin = true;

	public bool p_IsAuthenticated {
		get {
			return Social.localUser.authenticated;
		}
	}

	/// <summary>
	/// Persisted across sessions as the presence of a PlayerPrefs key, not its value. False means
	/// Login sends the login prompt message and the next success takes the first-login sync path.
	/// </summary>
	public bool p_WasLoggedIn {
		get {
			return PlayerPrefs.HasKey ("__SocialLogged");
		}
		set {
			if (value) {
				PlayerPrefs.SetInt ("__SocialLogged", 1);
			} else {
				PlayerPrefs.DeleteKey ("__SocialLogged");
			}
		}
	}

	public string p_playerId {
		get {
			return Social.localUser.id;
		}
	}

	public void Init (LeaderboardCfg[] leaderboardsCfg, AchievementsCfg[] achievementsCfg, AchivementReveal[] hiddenAchievements) {
		m_leaderboardMapping = leaderboardsCfg.ToList ();
		m_achievementMapping = achievementsCfg.ToList ();
		m_hiddenAchievements = hiddenAchievements.ToList ();

		m_leaderboards = new Dictionary<RCLeaderboard, RankingData?> ();

		foreach (LeaderboardCfg cfg in leaderboardsCfg) {
			m_leaderboards.Add (cfg.leaderboardEnum, null);
		}
	}

	/// <summary>
	/// LoginShow is sent only when no earlier login is recorded; the result arrives asynchronously
	/// in GameCenterAuthentication.
	/// </summary>
	public void Login () {
		if (!p_WasLoggedIn) {
			SendMessage ("LoginShow");
		}

		Social.localUser.Authenticate ((success) => {
			GameCenterAuthentication (success);
		});
	}

	/// <summary>
	/// Returns null until the leaderboard's score has loaded. A leaderboard missing from the Init
	/// configs throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	public RankingData? GetRankingData (RCLeaderboard leaderboard) {
		return m_leaderboards [leaderboard];
	}

	public void ShowAchievements () {
		SendMessage ("LeaderboardShown");
		Social.ShowAchievementsUI ();
	}

	public void ReportScore (RCLeaderboard leaderboard, long score) {
		if (p_IsAuthenticated) {
			// First throws InvalidOperationException when the enum has no config. Reporting uses
			// leaderboardName, while loading uses leaderboardId. A successful report schedules a
			// leaderboard refresh one second later.
			Social.ReportScore (score, m_leaderboardMapping.First (v => v.leaderboardEnum == leaderboard).leaderboardName, (success) => {
				OnScoreSubmitted (success);
			});
		}
	}

	public void ShowLeaderboards () {
		SendMessage ("LeaderboardShown");
		Social.ShowLeaderboardUI ();
	}

	public void ShowLeaderboards (RCLeaderboard leaderboard) {
		SendMessage ("LeaderboardShown");
		GameCenterPlatform.ShowLeaderboardUI (m_leaderboardMapping.First (v => v.leaderboardEnum == leaderboard).leaderboardName, TimeScope.AllTime);
	}

	public void UpdateRankings () {
		UpdateLeaderboardsScore ();
	}


	/// <summary>
	/// Steps accumulate in PlayerPrefs under a key built from the enum name, and the running total
	/// is sent as a percentage of 10000 steps. For example, 2500 stored steps give InverseLerp 0.25
	/// and a report of 25, and totals above 10000 clamp to 100. When descriptions are not cached
	/// yet, the steps are not stored and only a reload starts; hidden achievements are skipped
	/// without a reload.
	/// </summary>
	public void AchievementIncrement (RCAchievement achievement, int numsteps) {
		if (p_IsAuthenticated && numsteps > 0) {
			string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievement).achievementId;
			IAchievementDescription achievementDesc = GetAchievement (achievement);
			if (achievementDesc != null) {
				if (!achievementDesc.hidden) {
					PlayerPrefs.SetInt ("_AchProgress__" + achievement, PlayerPrefs.GetInt ("_AchProgress__" + achievement, 0) + numsteps);
					float fraction = Mathf.InverseLerp(0, 10000, PlayerPrefs.GetInt ("_AchProgress__" + achievement, 0));
					Social.ReportProgress (achievementId, fraction * 100, (success) => {
						Debug.Log ("Achievement incremented status: " + success);
					});
					// Reloads so the cached states reflect the report; the reload is debounced.
					LoadAchievements ();
				}
			} else {
				LoadAchievements ();
			}
		}
	}

	/// <summary>
	/// Reports 100 percent for a visible achievement; as with increments, an uncached description
	/// only triggers a reload.
	/// </summary>
	public void AchievementUnlock (RCAchievement achievement) {
		if (p_IsAuthenticated) {
			string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievement).achievementId;
			IAchievementDescription achievementDesc = GetAchievement (achievement);
			if (achievementDesc != null) {
				if (!achievementDesc.hidden) {
					Social.ReportProgress (achievementId, 100.0f, (success) => {
						Debug.Log ("Achievement unlocked status: " + success);	
					});
					LoadAchievements ();
				}
			} else {
				LoadAchievements ();
			}
		}
	}

	/// <summary>
	/// Inverts unlock's visibility check: only an achievement whose description is hidden is
	/// reported, with 0 percent progress.
	/// </summary>
	public void AchievementReveal (RCAchievement achievement) {
		if (p_IsAuthenticated) {
			string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievement).achievementId;
			IAchievementDescription achievementDesc = GetAchievement (achievement);
			if (achievementDesc != null) {
				if (achievementDesc.hidden) {
					Social.ReportProgress (achievementId, 0.0f, (success) => {
						Debug.Log ("Achievement unlocked status: " + success);	
					});
					LoadAchievements ();
				}
			} else {
				LoadAchievements ();
			}
		}
	}

	/// <summary>
	/// Searches the cached descriptions linearly for the configured id. It returns null, with a
	/// warning, when the cache is empty or lacks the id.
	/// </summary>
	private IAchievementDescription GetAchievement (RCAchievement achievementName) {
		string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievementName).achievementId;
		IAchievementDescription[] achArr = m_achievementsArr != null ? m_achievementsArr : new IAchievementDescription[0];
		foreach (var achievement in achArr) {
			if (achievement.id.Equals (achievementId)) {
				return achievement;
			}
		}
		Debug.LogWarning("RETURN NULL FOR ACHIEVEMENT :" + achievementName);
		return null;
	}

	/// <summary>
	/// An id missing from the cached states counts as not earned.
	/// </summary>
	private bool IsAchievementEarned (RCAchievement achievement) {
		string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievement).achievementId;
		IAchievement[] achArr = m_achievementsArrEarned != null ? m_achievementsArrEarned : new IAchievement[0];
		foreach (var achievementEarned in achArr) {
			if (achievementEarned.id.Equals (achievementId)) {
				return achievementEarned.completed;
			}
		}
		return false;
	}


	/// <summary>
	/// Reads the hidden flag from the player's achievement states, not from the descriptions. An id
	/// missing there, or an empty cache, counts as hidden.
	/// </summary>
	private bool IsAchievementHidden (RCAchievement achievement) {
		string achievementId = m_achievementMapping.First (v => v.achievementEnum == achievement).achievementId;
		IAchievement[] achArr = m_achievementsArrEarned != null ? m_achievementsArrEarned : new IAchievement[0];
		foreach (var hiddenAchievement in achArr) {
			if (hiddenAchievement.id.Equals (achievementId)) {
				return hiddenAchievement.hidden;
			}
		}
		return true;
	}


	private Coroutine loadAchievements = null;

	/// <summary>
	/// Restarting the coroutine means calls made within one second collapse into a single load, one
	/// second after the last of them.
	/// </summary>
	private void LoadAchievements () {
		if (loadAchievements != null) {
			StopCoroutine (loadAchievements);
		}
		loadAchievements = StartCoroutine (AchievementsLoader ());
	}

	private IEnumerator AchievementsLoader () {
		yield return new WaitForSeconds (1);
		Debug.Log ("LOADING ACHIEVEMENTS ______________________________");
		// Both loads are asynchronous, so the coroutine ends and clears its handle before either
		// callback fires.
		Social.LoadAchievementDescriptions ((descriptions) => {
			if (descriptions.Length > 0) {
				Debug.Log ("Description loaded + " + descriptions.Length);
				m_achievementsArr = descriptions;
				// Only a non-empty description load notifies siblings; the adapter then runs
				// CheckAchievementNeedReveal.
				SendMessage ("OnAchievementsUpdated");
			} else {
				Debug.Log ("Failed to load achievement descriptions");
				m_achievementsArr = null;
			}
		});

		Social.LoadAchievements ((achievements) => {
			if (achievements.Length > 0) {
				m_achievementsArrEarned = achievements;
				Debug.Log ("Load achievements achieved " + achievements.Length);
			} else {
				Debug.Log ("No achievements returned");
			}
		});

		loadAchievements = null;
	}

	// handlers
	private void GameCenterAuthentication (bool status) {
		// On the first success with no PlayerPrefs flag, the flag is set, score and achievement
		// syncs are requested, the refresh is skipped and the throttle is reset. On later
		// successes, leaderboards refresh once if a failure or a fresh start asked for it. Failure
		// clears the flag, so the next Login shows the login prompt again.
		if (status) {
			Debug.Log ("AUTHENTICATION SUCCESS");
			if (!p_WasLoggedIn) {
				p_WasLoggedIn = true;

				SendMessage ("SynchronizeScore", true);
				SendMessage ("SynchronizeAchievement", true);

				m_mustUpdateLeaderboardsAfterLogin = false;
				m_timeLatchLeaderboardUpdate = -100.0f;
			}

			// Sent after the first-login sync messages, so those handlers run before listeners see
			// the new state.
			SendMessage ("LoginStateChanged", true);

			if (m_mustUpdateLeaderboardsAfterLogin) {
				UpdateLeaderboardsScore ();
			}
			m_mustUpdateLeaderboardsAfterLogin = false;
		} else {
			m_mustUpdateLeaderboardsAfterLogin = true;
			p_WasLoggedIn = false;
			Debug.Log ("AUTHENTICATION FAILED");
			SendMessage ("LoginStateChanged", false);
		}
	}

	/// <summary>
	/// Refreshes at most once per two seconds of Time.time and starts the chain at the first
	/// configured leaderboard, so at least one config must exist.
	/// </summary>
	private void UpdateLeaderboardsScore () {
		if (( Time.time > m_timeLatchLeaderboardUpdate + 2.0f )) {
			m_timeLatchLeaderboardUpdate = Time.time;
			LoadLeaderboard (m_leaderboardMapping [0].leaderboardId);
		}
	}

	// Leaderboard
	ILeaderboard bestScoreLeaderboard = null;

	private void LoadLeaderboard (string leaderboardId) {
		Debug.Log ("A11");
		// The field keeps the newest leaderboard object, but the callback uses the captured local,
		// so each callback sees the leaderboard it loaded.
		ILeaderboard leaderboard = bestScoreLeaderboard = Social.CreateLeaderboard ();
		leaderboard.id = leaderboardId;
		leaderboard.LoadScores((success) => {
			OnPlayerScoreUpdated(success, leaderboard);
		});
	}

	/// <summary>
	/// Handles one load in a chain: it finds the config with the matching id, stores the score
	/// unless the rank is -1, and loads the next config. With three configs, loading 0 leads to 1
	/// and then 2, where the chain stops. The success flag is not checked.
	/// </summary>
	void OnPlayerScoreUpdated (bool success, ILeaderboard leaderboard) {
		for (int i = 0; i < m_leaderboardMapping.Count; ++i) {
			Debug.Log ("A22" + leaderboard.id + " ::" + m_leaderboardMapping [i].leaderboardId);
			if (leaderboard.id.Equals (m_leaderboardMapping [i].leaderboardId)) {
				if (leaderboard.localUserScore.rank != -1) {
					m_leaderboards [m_leaderboardMapping [i].leaderboardEnum] = new RankingData (leaderboard.localUserScore.value, leaderboard.localUserScore.rank);
					// Cancels and re-schedules so that a chain of loads produces one
					// PlayerScoreUpdated, 0.8 seconds after the last stored score.
					if (IsInvoking ("ScoreUpdatedNotify")) {
						CancelInvoke ("ScoreUpdatedNotify");
					}
					Debug.Log ("Updated " + leaderboard.localUserScore.value + " :: " + leaderboard.localUserScore.rank);
					Invoke ("ScoreUpdatedNotify", 0.8f);
				}

				if (i + 1 < m_leaderboardMapping.Count) {
					LoadLeaderboard (m_leaderboardMapping [i + 1].leaderboardId);
					break;
				}
			}
		}
	}

	void OnScoreSubmitted (bool success) {
		if (success) {
			// Invoke calls by method name, so renaming UpdateLeaderboardsScore would stop this
			// refresh without a compile error.
			Invoke ("UpdateLeaderboardsScore", 1.0f);
		}
		Debug.Log ("OnScoreSubmited:" + success);
	}

	void ScoreUpdatedNotify () {
		Debug.Log ("OnScoreNotify");
		SendMessage ("PlayerScoreUpdated");
	}

	/// <summary>
	/// Runs each reveal rule: when the trigger achievement is earned and the target still counts as
	/// hidden, the target is revealed. Nothing runs before descriptions are cached.
	/// </summary>
	public void CheckAchievementNeedReveal () {
		if (m_achievementsArr == null) {
			return;
		}

		foreach (var achirementRevealCfg in m_hiddenAchievements) {
			if (IsAchievementEarned (achirementRevealCfg.achivementTrigger) && IsAchievementHidden (achirementRevealCfg.achivementToReveal)) {
				AchievementReveal (achirementRevealCfg.achivementToReveal);
			}
		}
	}
}
