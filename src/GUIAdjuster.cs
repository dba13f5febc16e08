using UnityEngine;

/// <summary>
/// Keeps a screen element at a point of its camera's viewport, whatever the screen's size. The pivot
/// says which point of the element's renderer sits there.
/// </summary>
public class GUIAdjuster : MonoBehaviour
{
	public Camera m_camera;
	public float m_Xviewport = 0.5f;
	public float m_Yviewport = 0.5f;
	public bool m_adjustY = true;
	public E_Pivot m_pivot = E_Pivot.Center;

	void OnEnable()
	{
		AdjustPosition();
	}

	public void AdjustPosition()
	{
		Camera cam = m_camera != null ? m_camera : Camera.main;
		if (cam == null)
		{
			return;
		}

		Vector3 target = cam.ViewportToWorldPoint(new Vector3(m_Xviewport, m_Yviewport, 0f));
		Renderer r = GetComponent<Renderer>();
		float halfWidth = r != null ? r.bounds.extents.x : 0f;
		if (m_pivot == E_Pivot.LeftCenter)
		{
			target.x += halfWidth;
		}
		else if (m_pivot == E_Pivot.RightCenter)
		{
			target.x -= halfWidth;
		}

		Vector3 position = transform.position;
		transform.position = new Vector3(target.x, m_adjustY ? target.y : position.y, position.z);
	}
}
