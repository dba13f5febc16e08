/*
 * Releasing a click here asks this scene's GameManager to close full screen.
 */
using UnityEngine;

public class CloseFullScreenButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.CloseFullScreen();
    }
}
