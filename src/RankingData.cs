/// <summary>
/// Holds the local player's leaderboard score and rank as one value.
/// </summary>
public struct RankingData {
	public long m_score;
	public int m_rank;

	public RankingData(long score, int rank) {
		m_score = score;
		m_rank = rank;
	}

}
