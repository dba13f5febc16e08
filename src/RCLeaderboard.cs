/// <summary>
/// Names the two leaderboards, BEST and TOTAL, that scores are reported to and shown for.
/// </summary>
public enum RCLeaderboard
{
    BEST,
    TOTAL
}
