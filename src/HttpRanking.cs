/*
 * Holds the low and high points-and-rank bounds of two leaderboards, a points ranking and a
 * distance ranking, parsed from a JSON feed. It estimates a player's rank by interpolating
 * linearly between those bounds. UpdateState fills the fields and saves a tick timestamp in
 * PlayerPrefs for each section it finds. The IsUpdateNeeded methods read that timestamp back to
 * decide whether to refresh.
 */
using System;
using UnityEngine;

public class HttpRanking
{
	public int m_distancePoints_l = 0;
	public int m_distanceRank_l = 0;
	public int m_distancePoints_h = 0;
	public int m_distanceRank_h = 0;
	public int m_points_l = 0;
	public int m_rank_l = 0;
	public int m_points_h = 0;
	public int m_rank_h = 0;

	public bool IsUpdateNeededForDistance(int newValue)
	{
		long now = DateTime.UtcNow.Ticks;
		// The timestamp is stored as a tick string. When the key is missing, "0" counts as year
		// one, so the first check always reports that an update is due.
		long lastUpdate = long.Parse(PlayerPrefs.GetString("_distanceUpdate","0"));
		TimeSpan timespan = new TimeSpan(now - lastUpdate);
		long threshold = 3600; // 1 hour
		// True after more than 3600 seconds, or sooner when the new value beats the cached high
		// bound.
		return (timespan.TotalSeconds > threshold || (newValue > m_distancePoints_h));
	}

	public bool IsUpdateNeededForRanking(int newValue)
	{
		long now = DateTime.UtcNow.Ticks;
		long lastUpdate = long.Parse(PlayerPrefs.GetString("_rankingUpdate","0"));
		TimeSpan timespan = new TimeSpan(now - lastUpdate);
		long threshold = 3600; // 1 hour
		return (timespan.TotalSeconds > threshold || (newValue > m_points_h));
	}

	public void UpdateState(string feed)
	{
		var json = SimpleJSON.JSON.Parse(feed);
		var features = json["TotalDistance"];
		var points = json["Ranking"];

		// A section updates its fields and its timestamp only when it has children, so a missing
		// section keeps the old values and the old stamp.
		if(features.Count > 0)
		{
			m_distancePoints_l = features["total_l"].AsInt;
			m_distanceRank_l = features["totalrank_l"].AsInt;
			m_distancePoints_h = features["total_h"].AsInt;
			m_distanceRank_h = features["totalrank_h"].AsInt;
			PlayerPrefs.SetString("_distanceUpdate",DateTime.UtcNow.Ticks.ToString());
		}
		if(points.Count > 0)
		{
			m_points_l = points["points_l"].AsInt;
			m_rank_l = points["rank_l"].AsInt;
			m_points_h = points["points_h"].AsInt;
			m_rank_h = points["rank_h"].AsInt;
			PlayerPrefs.SetString("_rankingUpdate",DateTime.UtcNow.Ticks.ToString());
		}
	}

	public int GetRankingRank(int points)
	{
		// Example: points 100..200 map to ranks 50..10. A score of 150 gives a ratio of 0.5 and a
		// rank of 50 + (int)(-40 * 0.5) + 1 = 31. A score below the low bound gives rank_l + 1.
		// Equal bounds give a ratio of 0.
		float ratio = Mathf.InverseLerp(m_points_l, m_points_h, points);
		ratio = Mathf.Clamp01(ratio);
		return m_rank_l + (int)((m_rank_h - m_rank_l) * ratio) + 1;
	}

	public int GetDistanceRank(int points)
	{
		float ratio = Mathf.InverseLerp(m_distancePoints_l, m_distancePoints_h, points);
		ratio = Mathf.Clamp01(ratio);
		return m_distanceRank_l + (int)((m_distanceRank_h - m_distanceRank_l) * ratio) + 1;
	}
}
