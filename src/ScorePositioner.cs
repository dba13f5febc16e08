/*
 * Moves this object to y -0.95 while a banner ad is visible and back to y 0 when it is hidden,
 * listening only while enabled.
 */
using UnityEngine;

public class ScorePositioner : MonoBehaviour
{
	void OnEnable()
	{
		AdAdapter.OnBannerVisible += OnBannerVisible;
	}

	void OnDisable()
	{
		AdAdapter.OnBannerVisible -= OnBannerVisible;
	}

	void OnBannerVisible(bool visible)
	{
		if(visible)
		{
			transform.position = new Vector3(transform.position.x, -0.95f, transform.position.z);
		}
		else
		{
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}
	}
}
