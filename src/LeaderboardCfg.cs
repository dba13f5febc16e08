/*
 * Serializable config rows: a leaderboard enum with its store id and name, an achievement enum
 * with its id, and pairs of a trigger achievement and one to reveal.
 */
using System;

[Serializable]
public class LeaderboardCfg
{
	public RCLeaderboard leaderboardEnum;
	public string leaderboardId;
	public string leaderboardName;
}

[Serializable]
public class AchievementsCfg
{
	public RCAchievement achievementEnum;
	public string achievementId;
}

[Serializable]
public class AchivementReveal
{
	public RCAchievement achivementTrigger;
	public RCAchievement achivementToReveal;
}
