/*
 * Changes only the alpha of each material colour on the Renderers under the given tiles Transform.
 * Fades are DOTween tweens sharing the id "SceneFader" plus this component's instance id, so a new
 * fade or a restart kills the one before it.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades the active tiles' renderers: out on game over, back at once on restart, then in again.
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
		// Stops any fade still running, which would otherwise keep overwriting the alpha set just
		// below.
		DOTween.Kill("SceneFader" + GetInstanceID());
		SetAlpha(activeTiles, 1f);
	}

	public void PlayRestartSequence(Transform activeTiles)
	{
		SetAlpha(activeTiles, 0f);
		FadeTo(activeTiles, 1f, m_fadeInDuration);
	}

	private void SetAlpha(Transform activeTiles, float alpha)
	{
		// Passing true includes inactive children, while FadeTo skips them, so inactive tiles get
		// their alpha set but are never faded.
		foreach (Renderer r in activeTiles.GetComponentsInChildren<Renderer>(true))
		{
			Color c = r.material.color;
			r.material.color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	private void FadeTo(Transform activeTiles, float alpha, float duration)
	{
		DOTween.Kill("SceneFader" + GetInstanceID());
		foreach (Renderer r in activeTiles.GetComponentsInChildren<Renderer>())
		{
			Color c = r.material.color;
			r.material.DOColor(new Color(c.r, c.g, c.b, alpha), duration).SetId("SceneFader" + GetInstanceID());
		}
	}
}
