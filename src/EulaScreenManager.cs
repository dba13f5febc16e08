/*
 * Shows the EULA as a popup scene: the camera and game state passed to CacheState are held until
 * GameManager raises its close event, which records acceptance in PlayerPrefs, restores gameplay
 * with them and unloads the Eula scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EulaScreenManager : MonoBehaviour {
    public Camera m_cam;

    Camera m_cachedCam;
    E_GameState m_cachedGameState;

    /// <summary>
    /// Must run before the popup closes, since OnEulaClosed passes these values back to
    /// GameManager.
    /// </summary>
    public void CacheState(Camera cam, E_GameState gs) {
        m_cachedCam = cam;
        m_cachedGameState = gs;
    }

    void OnEnable()
    {
        m_cam.orthographicSize = GameManager.CameraAspectRatio();
        GameManager.Instance.SetupPopup(m_cam);

        GameManager.OnEulaClosed += new System.Action(OnEulaClosed);
    }

    void OnEulaClosed()
    {
        PlayerPrefs.SetInt("_EULA", 1);

        // A new delegate for the same method and target compares equal, so this removes the
        // handler added in OnEnable.
        GameManager.OnEulaClosed -= new System.Action(OnEulaClosed);

        GameManager.Instance.SetupGamePlayOnPopupClose(m_cachedCam, m_cachedGameState);
        SceneManager.UnloadScene("Eula");
    }
}
