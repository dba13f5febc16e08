/*
 * Shows and hides every direct child of this object in response to static game events, hiding them
 * while the dot moves or when the game ends and showing them again when it stops or the game
 * restarts. Handlers are added in OnEnable and removed in OnDisable, so a disabled screen gets no
 * events.
 */
using UnityEngine;

public class PauseScreen : MonoBehaviour
{
    void OnEnable()
    {
        CharacterDot.OnDotStartMoving += OnStartMoving;
        CharacterDot.OnDotStopMoving += OnEndMoving;
        GameManager.OnGameRestart += OnRestart;
        // Game over reuses the start-moving handler, so the children are hidden.
        GameManager.OnGameOver  += OnStartMoving;
    }

    void OnDisable()
    {
        CharacterDot.OnDotStartMoving -= OnStartMoving;
        CharacterDot.OnDotStopMoving -= OnEndMoving;
        GameManager.OnGameRestart -= OnRestart;
        GameManager.OnGameOver -= OnStartMoving;
    }

    void OnStartMoving()
    {
        foreach(Transform t in transform)
            t.gameObject.SetActive(false);
    }

    void OnEndMoving(bool isGameOver)
    {
        // A stop that ends the game leaves the children hidden.
        if( ! isGameOver)
            foreach (Transform t in transform)
                t.gameObject.SetActive(true);
    }

    void OnRestart()
    {
        foreach (Transform t in transform)
            t.gameObject.SetActive(true);
    }
}
