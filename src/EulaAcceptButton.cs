/*
 * Releasing a click here reports the Eula closed to this scene's GameManager.
 */
using UnityEngine;

public class EulaAcceptButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.EulaClosed();
    }
}
