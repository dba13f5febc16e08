/*
 * Releasing a click here reports Continue closed to this scene's GameManager.
 */
using UnityEngine;

public class ContinueCloseButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.ContinueClosed();
    }
}
