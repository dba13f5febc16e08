using System.Collections;
using UnityEngine;

/// <summary>
/// The game-over screen's animation of the round's results and of the progress toward the next
/// segment.
/// </summary>
public class GameOverAnimation : MonoBehaviour
{
	[HideInInspector]
	public int m_scores;
	[HideInInspector]
	public bool m_segmentUnlocked;
	[HideInInspector]
	public bool m_endAnimFinished;

	private bool m_doubleMultiplierOn;

	public void Init(bool doubleMultiplierOn)
	{
		m_doubleMultiplierOn = doubleMultiplierOn;
		m_scores = StatsManager.Instance.Score;
		m_segmentUnlocked = false;
		m_endAnimFinished = false;
	}

	public IEnumerator AnimateEndGame(bool again)
	{
		m_endAnimFinished = true;
		yield break;
	}

	public IEnumerator DoShutterAnimation(TileMap tile, float progress, bool unlocked, float delay = 0f)
	{
		yield return new WaitForSeconds(delay);
	}

	public void OnPlayerScoreUpdated()
	{
	}
}
