using System.Collections;
using UnityEngine;

/// <summary>
/// The game-over screen's animation of a round: the run goes into the history and the best, the
/// labels count up, and the shutter shows the progress toward the next locked segment, which
/// unlocks when the progress reaches it. The rewards come last.
/// </summary>
public class GameOverAnimation : MonoBehaviour
{
	public AnimationCurve m_unlockCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.3f), new Keyframe(1f, 0f));
	public float m_shutterDuration = 1f;

	[HideInInspector]
	public int m_scores;
	[HideInInspector]
	public bool m_segmentUnlocked;
	[HideInInspector]
	public bool m_endAnimFinished;

	private bool m_doubleMultiplierOn;
	private GameOverTextAnim m_textAnim;
	private GameOverRankManager m_rankManager;
	private TilesManager m_tilesManager;
	private float m_shownProgress;

	public void Init(bool doubleMultiplierOn)
	{
		m_doubleMultiplierOn = doubleMultiplierOn;
		m_textAnim = GetComponent<GameOverTextAnim>();
		m_rankManager = GetComponent<GameOverRankManager>();
		m_tilesManager = GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>();
		m_scores = StatsManager.Instance.Score;
		m_segmentUnlocked = false;
		m_endAnimFinished = false;
		m_shownProgress = 0f;
	}

	/// <summary>
	/// again is true when it runs a second time after the double multiplier's reward: the progress
	/// that the reward added is shown, and the run is not counted again.
	/// </summary>
	public IEnumerator AnimateEndGame(bool again)
	{
		StatsManager stats = StatsManager.Instance;
		SoundManager sound = SoundManager.Instance;

		if (!again)
		{
			stats.UpdateHistoryScoresAndDistance();
			if (stats.Score > stats.HighScore)
			{
				stats.HighScore = stats.Score;
				stats.SaveHighScoreToPrefs();
				sound.PlaySound(E_Sound.PersonalBest);
			}

			m_textAnim.RunScore = 0;
			m_textAnim.BestScore = stats.HighScore;
			OnPlayerScoreUpdated();

			sound.PlayScoreCountOnSource();
			yield return StartCoroutine(m_textAnim.BounceAndUpdateRecord());
			sound.KillSourceCount();

			m_tilesManager.UpdateProgressScore();
			if (m_doubleMultiplierOn)
			{
				m_tilesManager.UpdateProgressScore();
			}
		}

		float progress = 1f;
		bool unlocked = false;
		TileMap tileToUnlock = m_tilesManager.TileToUnlock;
		if (tileToUnlock != null)
		{
			float scoreToUnlock = m_tilesManager.DEBUG_fastUnlock ? 30 : tileToUnlock.m_scoreToUnlock;
			progress = Mathf.Clamp01(m_tilesManager.ProgressScore / scoreToUnlock);
			unlocked = m_tilesManager.UnlockNextTileAndResetProgress();
			if (unlocked)
			{
				m_segmentUnlocked = true;
				sound.PlaySound(E_Sound.LevelUnlocked);
				progress = 1f;
			}
		}
		yield return StartCoroutine(DoShutterAnimation(tileToUnlock, progress, unlocked));

		if (!again)
		{
			m_rankManager.ApplyRewards(progress);
		}
		m_endAnimFinished = true;
	}

	/// <summary>
	/// The shutter over the segment's picture opens up to the progress; an unlocked segment bounces.
	/// </summary>
	public IEnumerator DoShutterAnimation(TileMap tile, float progress, bool unlocked, float delay = 0f)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		SpriteRenderer shutter = m_rankManager.m_segmentShutter;
		if (tile == null)
		{
			shutter.gameObject.SetActive(false);
			yield break;
		}

		shutter.gameObject.SetActive(true);
		yield return StartCoroutine(m_textAnim.ShutterManipulate(shutter.material, "_Progress", m_shownProgress, progress, m_shutterDuration));
		m_shownProgress = progress;
		if (unlocked)
		{
			yield return StartCoroutine(m_textAnim.ScaleTr(shutter.transform, m_unlockCurve, 0.5f));
		}
	}

	/// <summary>
	/// Shows the ranks that the ranking service has for the player, where it has any.
	/// </summary>
	public void OnPlayerScoreUpdated()
	{
		IRanking ranking = RankingCloudAdapter.Instance.p_rankingInstance;
		RankingData? best = ranking.GetRankingData(RCLeaderboard.BEST);
		RankingData? total = ranking.GetRankingData(RCLeaderboard.TOTAL);
		if (best != null)
		{
			m_textAnim.BestRank = best.Value.m_rank;
		}
		if (total != null)
		{
			m_textAnim.TotalRank = total.Value.m_rank;
		}
	}
}
