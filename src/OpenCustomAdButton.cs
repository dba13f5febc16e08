/*
 * Plays the touch sound when a press begins, and asks the scene's GameManager to open custom ads
 * when it ends.
 */
using UnityEngine;

public class OpenCustomAdButton : GUIBase 
{
    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();
        SingletonPerScene<GameManager>.Instance.OpenCustomAds();       
    }
}
