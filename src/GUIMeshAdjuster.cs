using UnityEngine;

/// <summary>
/// Keeps a text mesh of a marker at a horizontal point of the camera's viewport; its height stays
/// with the marker.
/// </summary>
public class GUIMeshAdjuster : MonoBehaviour
{
	public Camera m_camera;
	public float m_Xviewport = 0.9f;

	public void AdjustPosition()
	{
		Camera cam = m_camera != null ? m_camera : Camera.main;
		if (cam == null)
		{
			return;
		}

		Vector3 position = transform.position;
		transform.position = new Vector3(cam.ViewportToWorldPoint(new Vector3(m_Xviewport, 0f, 0f)).x, position.y, position.z);
	}
}
