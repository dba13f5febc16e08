/*
 * Decides when to prompt the player to rate or like the game, using timestamps and counters kept
 * in PlayerPrefs, and asks GameManager to open the chosen prompt. Awake records the first-run time
 * only once. TryShowRateMePopup checks IsRateMeTime, then picks the rate prompt until it has been
 * shown three times, and the like prompt once after that.
 */
using UnityEngine;
using System;

public class RateMeLikeMe : SingletonPerScene<RateMeLikeMe>
{
	public int m_minimumScores = 0;
	[HideInInspector]
	public bool m_showAlways = false;

	void Awake()
	{
		base.Awake();
		if(!PlayerPrefs.HasKey("_installTime"))
		{
			PlayerPrefs.SetString("_installTime", DateTime.UtcNow.Ticks.ToString());
		}
	}

	/// <summary>
	/// Stored times are DateTime ticks, and a missing key parses as 0, which gives a span of
	/// centuries, so that condition passes. Unless m_showAlways is set, all of these must hold: a
	/// day since the last prompt, a prompt quota left, an hour since install, a score above
	/// m_minimumScores or a new segment, and 100 seconds since the last ad.
	/// </summary>
	public bool IsRateMeTime(int scores, bool isNewSegmentUnlocked)
	{
		var current = DateTime.UtcNow.Ticks;
		var installed = Int64.Parse(PlayerPrefs.GetString("_installTime", "0"));
		TimeSpan ts1 = new TimeSpan(current - installed);

		long secondsInDay = 3600 * 24;

		var previousTimeRateMeShowed = Int64.Parse(PlayerPrefs.GetString("_rateMeLastTime", "0"));
		TimeSpan ts2 = new TimeSpan(current - previousTimeRateMeShowed);
		var lastTimeAdWasShown = Int64.Parse(PlayerPrefs.GetString("_adsShownTime", "0"));
		TimeSpan lastAdWasShownTimeAgo = new TimeSpan(current - lastTimeAdWasShown);

		return m_showAlways || (ts2.TotalSeconds > secondsInDay	
        && (PlayerPrefs.GetInt ("_ratedShowTimes", 0) < 3 || PlayerPrefs.GetInt ("_likedShowTimes", 0) < 1)
			&& ts1.TotalSeconds > 3600
			&& (m_minimumScores < scores || isNewSegmentUnlocked)
			&& lastAdWasShownTimeAgo.TotalSeconds > 100
			)
			;
	}



	public void TryShowRateMePopup(int scores, bool isNewSegmentUnlocked)
	{
		if(IsRateMeTime(scores,isNewSegmentUnlocked))
		{
			if (PlayerPrefs.GetInt ("_ratedShowTimes", 0) < 3) 
			{
				PlayerPrefs.SetInt ("_ratedShowTimes", PlayerPrefs.GetInt ("_ratedShowTimes", 0) + 1);
				PlayerPrefs.SetString ("_rateMeLastTime", DateTime.UtcNow.Ticks.ToString ());
				SingletonPerScene<GameManager>.Instance.RateMeClicked ();
			} 
			else if (PlayerPrefs.GetInt ("_likedShowTimes", 0) < 1) {
				PlayerPrefs.SetInt ("_likedShowTimes", PlayerPrefs.GetInt ("_likedShowTimes", 0) + 1);
				PlayerPrefs.SetString ("_rateMeLastTime", DateTime.UtcNow.Ticks.ToString ());
				SingletonPerScene<GameManager>.Instance.LikeMeClicked ();
			}
		}
	}
}
