/*
 * Adds the ranking and save components to its GameObject and turns their SendMessage notifications
 * into static Action events for game code. Each private handler matches a message name those
 * components send. Each handler null-checks its Action, so an event with no listener is skipped. A
 * worker thread can probe internet access and store the result in a volatile flag that
 * p_isConnectedToInternet reads.
 */
using UnityEngine;
using System;
using System.Net;
using System.Threading;

public class RankingCloudAdapter : SingletonPerScene<RankingCloudAdapter> {

	/// <summary>
	/// Static, so listeners can subscribe without a reference to the instance.
	/// </summary>
	public static Action OnPlayerScoreUpdated;
	public static Action OnLoginActivityShow;
	public static Action OnGCActivityWillShow;
	public static Action<bool> OnAuthenticationChanged;

	public static Action<bool> OnScoreNeedSync;
	public static Action<bool> OnAchievementNeedSync;
	public static Action OnSaveSuccessfullyLoaded;
	public static Action OnSaveLoadFailed;
	public static Action<bool> OnSaveInitialized;

	[HideInInspector]
	public IRanking p_rankingInstance { get; set; }
	[HideInInspector]
	public ISavedGames p_saveGameInstance { get; set; }

	public LeaderboardCfg[] m_ANDROIDLeaderboardCfg;
	public LeaderboardCfg[] m_IOSLeaderboardCfg;
	public AchievementsCfg[] m_ANDROIDAchievementsCfg;
	public AchievementsCfg[] m_IOSAchievementsCfg;
	public AchivementReveal[] m_hiddenAchievements;
	/// <summary>
	/// Volatile because the worker thread writes it and the main thread reads it.
	/// </summary>
	private volatile bool m_isConnectedToInternet;
	public bool p_isConnectedToInternet {
		get {
			return m_isConnectedToInternet;
		}
	}

	private volatile bool m_workerRunning;

	/// <summary>
	/// The ranking and save components (IOSGameCenter and IOSSaveGame) are added to this
	/// GameObject so their SendMessage calls reach the handlers here.
	/// </summary>
	void Awake () {
		base.Awake ();
		GooglePlayConnection connection = SA_Singleton<GooglePlayConnection>.Instance;

        p_rankingInstance = gameObject.AddComponent<IOSGameCenter>();
        p_saveGameInstance = gameObject.AddComponent<IOSSaveGame>();
	}

	/// <summary>
	/// Runs after every Awake, so the components exist. The ranking component is fed the
	/// Android configs.
	/// </summary>
	void Start () {
		p_rankingInstance.Init (m_ANDROIDLeaderboardCfg, m_ANDROIDAchievementsCfg, m_hiddenAchievements);
	}


	/// <summary>
	/// Access counts as available when opening the stream succeeds, and a WebException sets it
	/// false. The finally clears the running flag so a later check can start.
	/// </summary>
	private void NetworkReachabilityWorker () {
		WebClient client = null;
		System.IO.Stream stream = null;

		try {
			client = new WebClient();
			stream = client.OpenRead("http://www.google.com");
			m_isConnectedToInternet = true;
		}
		catch(WebException exc) {
			Debug.LogError (exc.Message);
			m_isConnectedToInternet = false;
		}
		finally {
			if (client != null) {
				client.Dispose();
			}

			if (stream != null) {
				stream.Dispose();
			}

			m_workerRunning = false;
		}
	}

	private void DetermineNetworkReachability () {
		// Prevents starting a second worker while one is still probing; the flag is set before the
		// thread starts.
		if (m_workerRunning) {
			return;
		}

		m_workerRunning = true;
		Thread workerThread = new Thread(NetworkReachabilityWorker);
		workerThread.Start();

	}

	// handlers
	private void Login () {
		p_rankingInstance.Login ();
	}

	/// <summary>
	/// Handler names must match the strings the components send; a renamed handler still compiles
	/// but no longer receives its message.
	/// </summary>
	private void LoginStateChanged (bool isLoggedIn) {
		if (OnAuthenticationChanged != null) {
			OnAuthenticationChanged (isLoggedIn);
		}
	}

	private void LoginShow () {
		if (OnLoginActivityShow != null) {
			OnLoginActivityShow ();
		}
	}

	private void LeaderboardShown () {
		if (OnGCActivityWillShow != null) {
			OnGCActivityWillShow ();
		}
	}

	private void PlayerScoreUpdated () {
		if (OnPlayerScoreUpdated != null) {
			OnPlayerScoreUpdated ();
		}
	}

	/// <summary>
	/// Sent after achievement descriptions load, which is when the reveal rules can see cached
	/// data.
	/// </summary>
	private void OnAchievementsUpdated () {
		p_rankingInstance.CheckAchievementNeedReveal ();
	}
	
	private void SynchronizeScore (bool forceUpdate) {
		if (OnScoreNeedSync != null) {
			OnScoreNeedSync (forceUpdate);
		}
	}

	private void SaveLoadFailed () {
		if (OnSaveLoadFailed != null) {
			OnSaveLoadFailed ();
		}
	}

	private void SaveSuccessfullyLoaded () {
		if (OnSaveSuccessfullyLoaded != null) {
			OnSaveSuccessfullyLoaded ();
		}
	}

	private void SaveGameInitized (bool withSuccess) {
		if (OnSaveInitialized != null) {
			OnSaveInitialized (withSuccess);
		}
	}

	private void SynchronizeAchievement (bool forceUpdate) {
		if (OnAchievementNeedSync != null) {
			OnAchievementNeedSync (forceUpdate);
		}
	}
}
