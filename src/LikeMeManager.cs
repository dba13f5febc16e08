/*
 * Sets up its popup camera on enable. When GameManager raises OnLikeMeClosed, it restores the
 * camera and game state stored earlier by CacheState, then destroys itself.
 */
using UnityEngine;

public class LikeMeManager : MonoBehaviour
{
	public Camera m_cam;
	Camera m_cachedCam;
	E_GameState m_cachedGameState;

	public void CacheState(Camera cam, E_GameState gs)
	{
		m_cachedCam = cam;
		m_cachedGameState = gs;
	}

	private void OnEnable()
	{
		m_cam.orthographicSize = GameManager.CameraAspectRatio();
		SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam);
		GameManager.OnLikeMeClosed += OnLikeMeClosed;
	}

	private void OnDisable()
	{
		GameManager.OnLikeMeClosed -= OnLikeMeClosed;
	}

	private void OnLikeMeClosed()
	{
		GameManager.OnLikeMeClosed -= OnLikeMeClosed;
		// CacheState must have run first, or default values are passed here.
		SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
		Destroy(gameObject);
	}
}
