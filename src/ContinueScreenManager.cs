/*
 * Runs the continue screen that is loaded as the "Continue" scene. A timer bar counts down and the
 * screen closes either through GameManager's resurrect and continue-closed events or when the
 * timer expires. Closing ends the game in both the close and timeout paths, but not for
 * resurrection. In every case it restores the camera and game state stored by CacheState and
 * unloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class ContinueScreenManager : MonoBehaviour
{
    public Camera m_cam;
    public Renderer m_progressGradientR;
    private Camera m_cachedCam;
    private E_GameState m_cachedGameState;
    public float continueTime = 10f;
    /// <summary>
    /// Must be called before the screen closes, because CloseScreen hands these values back to
    /// GameManager.
    /// </summary>
    public void CacheState(Camera cam, E_GameState gs)
    {
        this.m_cachedCam = cam;
        this.m_cachedGameState = gs;
    }
    void OnEnable()
    {
        StartCoroutine("Timer");
        m_cam.orthographicSize = GameManager.CameraAspectRatio();
        SingletonPerScene<GameManager>.Instance.SetupPopup(m_cam); 
        GameManager.OnResurrectClicked += this.OnResurrectClicked;
        GameManager.OnContinueClosed += this.OnContinueClosed;
    }
    /// <summary>
    /// After one frame and a 1.5 s delay, _Cutoff grows from 0 to just past 1 over continueTime
    /// seconds. Example: at 60 fps with continueTime 10, each frame adds 1/600.
    /// </summary>
    IEnumerator Timer()
    {
        yield return 0;
        yield return new WaitForSeconds(1.5f);
        float t = 0;
        while (t <= 1)
        {
            t += Time.deltaTime / continueTime;
            m_progressGradientR.material.SetFloat("_Cutoff", t);
            yield return 0;
        }
        // Expiry takes the same path as a manual close, and GameManager.ContinueClosed is also
        // called.
        OnContinueClosed();
        SingletonPerScene<GameManager>.Instance.ContinueClosed();
    }

    private void OnResurrectClicked()
    {
        CloseScreen();
    }

    private void OnContinueClosed()
    {
        SingletonPerScene<GameManager>.Instance.GameOver();
        CloseScreen();
    }

    /// <summary>
    /// Stops the timer and removes both handlers before the scene is unloaded, so the static events
    /// keep no reference to this object.
    /// </summary>
    private void CloseScreen()
    {
        StopCoroutine("Timer");
        GameManager.OnResurrectClicked -= this.OnResurrectClicked;
        GameManager.OnContinueClosed -= this.OnContinueClosed;
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnPopupClose(this.m_cachedCam, this.m_cachedGameState);
        SceneManager.UnloadScene("Continue");
    }
}
