/*
 * Rate-limits platform service calls by queueing commands and running them from a coroutine that
 * ticks every 0.1 seconds. Each command has a quota cost, and a command runs only while the costs
 * in use stay below five. Each cost is released 1.2 seconds after its command ran. Subclasses
 * enqueue work through QueueMethod and implement the abstract Q methods that the queue dispatches
 * to, with parameters parsed from strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class PlayQueueCommand : MonoBehaviour {
	/// <summary>
	/// A command runs only if the total in use plus its cost is strictly below this, so at most 4
	/// units are held at once.
	/// </summary>
	private const int MAX_QUOTES_PER_SEC = 5;
	private const float REUSE_QUOTE_AFTER = 1.2f;

	protected enum CommandType {
		Login,
		ReportScore,
		UpdateRankings,
		ShowLeaderboards,
		ShowAchievements,
		AchievementIncrement,
		AchievementUnlock,
		AchievementReveal,
		LoadAchievements,
		UpdateRanking
	}

	/// <summary>
	/// Cost per command type. Every enum value has an entry, so the indexer lookups find a key.
	/// </summary>
	private readonly Dictionary<CommandType, int> m_quotesCost;


	private struct MethodInfo {
		public CommandType m_type;
		public List<string> m_params;
	}

	private struct MethodInvokedInfo {
		public CommandType m_type;
		public float m_invokeTime;
	}

	private Queue<MethodInfo> m_methodQueued;
	/// <summary>
	/// Commands already run, oldest first, with their start times; used to release their costs.
	/// </summary>
	private Queue<MethodInvokedInfo> m_invokedInfo;
	private int m_usingQuotes;

	/// <summary>
	/// Costs are set in the constructor because the dictionary is readonly. The queues are created
	/// in Awake, so QueueMethod must not be called before Awake.
	/// </summary>
	protected PlayQueueCommand () {
		m_quotesCost = new Dictionary<CommandType, int> ();
		m_quotesCost.Add (CommandType.Login, 1);
		m_quotesCost.Add (CommandType.ReportScore, 2);
		m_quotesCost.Add (CommandType.UpdateRankings, 1);
		m_quotesCost.Add (CommandType.ShowLeaderboards, 1);
		m_quotesCost.Add (CommandType.ShowAchievements, 1);
		m_quotesCost.Add (CommandType.AchievementIncrement, 2);
		m_quotesCost.Add (CommandType.AchievementUnlock, 2);
		m_quotesCost.Add (CommandType.AchievementReveal, 2);
		m_quotesCost.Add (CommandType.LoadAchievements, 1);
		m_quotesCost.Add (CommandType.UpdateRanking, 1);
	}

	void Awake () {
		m_methodQueued = new Queue<MethodInfo> ();
		m_invokedInfo = new Queue<MethodInvokedInfo> ();
		StartCoroutine (PlaySevicesUpdate ());
	}

	/// <summary>
	/// Each tick releases first and then tries one queued command. WaitForSeconds uses scaled time,
	/// so with a time scale of 0 the loop pauses, while quota times use unscaled time.
	/// </summary>
	IEnumerator PlaySevicesUpdate () {
		while (true) {
			CheckQuotes ();

			if (m_methodQueued.Count > 0) {
				CallMethodFromQueue ();
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	protected void OnEnable () {
		
	}

	protected void OnDisable () {
		
	}

	/// <summary>
	/// Releases at most one command per tick, and only the oldest, so costs free in the order
	/// commands ran. For example, a ReportScore run at 10.0 frees its 2 units on the first tick
	/// after 11.2 unscaled.
	/// </summary>
	private void CheckQuotes () {

		if (m_invokedInfo.Count > 0) {
			MethodInvokedInfo minfo = m_invokedInfo.Peek ();
			if (Time.unscaledTime > minfo.m_invokeTime + REUSE_QUOTE_AFTER) {
				m_invokedInfo.Dequeue ();
				m_usingQuotes -= m_quotesCost [minfo.m_type];
			}
		}
	}

	private void CallMethodFromQueue () {
		var itm = m_methodQueued.Peek ();
		// Only the head is tried, so a costly command at the front blocks cheaper ones behind it.
		// With 3 units in use, a ReportScore at the head waits because 3 + 2 = 5 is not below 5; a
		// Login there would run.
		if ((m_usingQuotes + m_quotesCost [itm.m_type]) < MAX_QUOTES_PER_SEC) {
			m_methodQueued.Dequeue ();
			m_usingQuotes += m_quotesCost [itm.m_type];
			m_invokedInfo.Enqueue (new MethodInvokedInfo {
				m_type = itm.m_type,
				m_invokeTime = Time.unscaledTime
			});
			Debug.Log ("Invoked " + itm.m_type + " on time " + Time.unscaledTime);
			switch (itm.m_type) {
				case CommandType.Login:
					QConnect ();
					break;
				case CommandType.ReportScore:
					// Parameters travel as strings; the second must parse as a decimal Int64, or
					// Parse throws here.
					QSubmitScore (itm.m_params [0], System.Int64.Parse (itm.m_params [1]));
					break;
				case CommandType.ShowLeaderboards:
					// A null first parameter selects the UI for all leaderboards.
					if (itm.m_params [0] == null) {
						QShowLeaderboardsUI ();
					} else {
						QShowLeaderboard (itm.m_params [0]);
					}
					break;
				case CommandType.UpdateRankings:
					QUpdateRankings ();
					break;
				case CommandType.ShowAchievements:
					QShowAchievements ();
					break;
				case CommandType.AchievementIncrement:
					QAchievementIncrement (itm.m_params [0], System.Int32.Parse (itm.m_params [1]));
					break;
				case CommandType.AchievementReveal:
					QAchievementReveal (itm.m_params [0]);
					break;
				case CommandType.AchievementUnlock:
					QAchievementUnlock (itm.m_params [0]);
					break;
				case CommandType.LoadAchievements:
					QLoadAchievements ();
					break;
				case CommandType.UpdateRanking:
					QUpdateRanking (itm.m_params [0]);
					break;
				}
			}

	}

	/// <summary>
	/// The params list always holds three entries, with unused ones null, so dispatch can index
	/// them directly.
	/// </summary>
	protected void QueueMethod (CommandType command, string param1 = null, string param2 = null, string param3 = null) {
		m_methodQueued.Enqueue (new MethodInfo {
			m_type = command,
			m_params = new List<string> { param1, param2, param3 }
		});
	}

	abstract protected void QConnect ();

	abstract protected void QSubmitScore (string leaderboardId, long scores);

	abstract protected void QShowLeaderboard (string leaderboardId);

	abstract protected void QShowLeaderboardsUI ();

	abstract protected void QUpdateRankings ();
	abstract protected void QUpdateRanking (string leaderboardId);

	abstract protected void QShowAchievements ();

	abstract protected void QAchievementIncrement (string achievementId, int numSteps);

	abstract protected void QAchievementUnlock (string achievementId);
	abstract protected void QAchievementReveal (string achievementId);

	abstract protected void QLoadAchievements ();
}
