/*
 * Runs the rating popup scene. On enable it adjusts the layout and the camera and waits for
 * GameManager's close event. It then restores gameplay with the camera and state passed earlier to
 * CacheState, and unloads the RateMe scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RateMeScreenManager : MonoBehaviour 
{
	public Camera m_cam;

	public List<Transform> m_descToRepos;

	private Camera m_cachedCam;
	private E_GameState m_cachedGameState;

	public void CacheState(Camera cam, E_GameState gs)
	{
		m_cachedCam = cam;
		m_cachedGameState = gs;
	}

	void OnEnable()
	{
		// French text needs the listed description transforms lowered by 0.4 units, either on a
		// French system or in the language test mode.
		if(Application.systemLanguage == SystemLanguage.French || (LangDetector.m_langToTest == SystemLanguage.French && LangDetector.m_testMode))
		{
			m_descToRepos.ForEach(v =>
				{
					var pos = v.localPosition;
					pos.y -= 0.4f;
					v.localPosition = pos;
				});
		}

		m_cam.orthographicSize = GameManager.CameraAspectRatio();
		SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam);
		GameManager.OnRateMeClosed += OnRateMeClosed;
	}

	private void OnRateMeClosed()
	{
		GameManager.OnRateMeClosed -= OnRateMeClosed;
		SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
		SceneManager.UnloadScene("RateMe");
	}
}
