/*
 * Decides whether to prompt for a rating, using install and last-prompt times kept in PlayerPrefs
 * and the ad timestamp written by AdManager.
 */
using UnityEngine;
using System;

public class RateMe : Singleton<RateMe>
{
	public int m_minimumScores;

	[HideInInspector]
	public bool m_showAlways;

	void Awake ()
	{
		base.Awake ();

		if (!PlayerPrefs.HasKey("_installTime"))
		{
			PlayerPrefs.SetString("_installTime", DateTime.UtcNow.Ticks.ToString());
		}
	}

	public void TryShowRateMePopup (int scores, bool isNewSegmentUnlocked)
	{
		long now = DateTime.UtcNow.Ticks;
		long installDate = long.Parse(PlayerPrefs.GetString("_installTime","0"));
		TimeSpan installTime = new TimeSpan (now - installDate);

		int oneHour = 3600;
		int oneDay = 3600 * 24;

		long lastDateRateMePopup = long.Parse(PlayerPrefs.GetString("_rateMeLastTime","0"));
		TimeSpan lastTimeRateMePopup = new TimeSpan (now - lastDateRateMePopup);

		long lastDateAdded = long.Parse(PlayerPrefs.GetString("_adsShownTime","0"));
		TimeSpan lastAdsTime = new TimeSpan (now - lastDateAdded);

		// The && terms bind tighter than ||, so m_showAlways alone passes. Otherwise all must
		// hold: a day since the last prompt, no "_rated" key, an hour since install, a score
		// strictly above m_minimumScores (50 needs 51) or a new segment, and 120 seconds since an
		// ad.
		if (m_showAlways || lastTimeRateMePopup.TotalSeconds > oneDay && !PlayerPrefs.HasKey("_rated") &&
		    installTime.TotalSeconds > oneHour && (m_minimumScores < scores || isNewSegmentUnlocked) && lastAdsTime.TotalSeconds > 120)
		{
			// Saved before prompting, so a further call within a day shows nothing.
			PlayerPrefs.SetString("_rateMeLastTime", DateTime.UtcNow.Ticks.ToString());
			GameManager.Instance.RateMeClicked();
		}
	}
}
