/*
 * Releasing a click here reports About closed to this scene's GameManager.
 */
using UnityEngine;

public class AboutCloseButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.AboutClosed();
    }
}
