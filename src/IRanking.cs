/// <summary>
/// Declares a leaderboard and achievement service: setup from leaderboard, achievement and reveal
/// configs, login, per-leaderboard data that may be absent (null), score reporting, showing
/// leaderboards, and the reveal check.
/// </summary>
public interface IRanking
{
    bool p_IsAuthenticated { get; }
    bool p_WasLoggedIn { get; }
    void Init(LeaderboardCfg[] leaderboardsCfg, AchievementsCfg[] achievementsCfg, AchivementReveal[] hiddenAchievements);
    void Login();
    RankingData? GetRankingData(RCLeaderboard leaderboard);
    void ReportScore(RCLeaderboard leaderboard, long score);
    void ShowLeaderboards();
    void ShowLeaderboards(RCLeaderboard leaderboard);
    void CheckAchievementNeedReveal();
}
