/*
 * Releasing a click here reports About pressed to this scene's GameManager.
 */
using UnityEngine;

public class AboutButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.AboutPressed();
    }
}
