using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades the active tiles: out on game over, back at once on restart, then in again.
/// </summary>
public class SceneFader : MonoBehaviour
{
	public float m_fadeOutDuration = 1.5f;
	public float m_fadeInDuration = 0.5f;

	public void PlayGameOverSequence(Transform activeTiles)
	{
		FadeTo(activeTiles, 0f, m_fadeOutDuration);
	}

	public void RestartShadersAndAlpha(Transform activeTiles)
	{
		DOTween.Kill("SceneFader" + GetInstanceID());
		foreach (SpriteRenderer r in activeTiles.GetComponentsInChildren<SpriteRenderer>(true))
		{
			r.color = new Color(r.color.r, r.color.g, r.color.b, 1f);
		}
	}

	public void PlayRestartSequence(Transform activeTiles)
	{
		foreach (SpriteRenderer r in activeTiles.GetComponentsInChildren<SpriteRenderer>(true))
		{
			r.color = new Color(r.color.r, r.color.g, r.color.b, 0f);
		}
		FadeTo(activeTiles, 1f, m_fadeInDuration);
	}

	private void FadeTo(Transform activeTiles, float alpha, float duration)
	{
		DOTween.Kill("SceneFader" + GetInstanceID());
		foreach (SpriteRenderer r in activeTiles.GetComponentsInChildren<SpriteRenderer>())
		{
			SpriteRenderer target = r;
			float start = target.color.a;
			DOTween.To(a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), start, alpha, duration).SetId("SceneFader" + GetInstanceID());
		}
	}
}
