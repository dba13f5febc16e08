/*
 * A restart button that sets up a new game and requests an ad as soon as a press begins, not on
 * release.
 */
using UnityEngine;

public class RestartGameOver : GUIBase 
{
    public override void OnClickBegan() 
    {
        SingletonPerScene<GameManager>.Instance.SetupGamePlayOnRestarting();
        SingletonPerScene<GameManager>.Instance.ShowAdBeforeRestart();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    /// <summary>
    /// Ignores taps for the first 2 seconds after the object wakes by keeping the collider off
    /// until Invoke runs EnableCollider.
    /// </summary>
    private void Awake()
    {
        GetComponent<Collider2D>().enabled = false;
        Invoke("EnableCollider",2f);
    }

    private void EnableCollider() 
    {
        GetComponent<Collider2D>().enabled = true;
    }

}
