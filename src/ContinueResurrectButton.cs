/*
 * Releasing a click here reports resurrect clicked to this scene's GameManager.
 */
using UnityEngine;

public class ContinueResurrectButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.ResurrectClicked();
    }
}
