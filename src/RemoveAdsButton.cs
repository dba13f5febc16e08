/*
 * A one-click button that plays the touch sound on press and calls GameManager.RemoveAdsPressed on
 * release.
 */
using UnityEngine;

public class RemoveAdsButton : OneClickButton
{
    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();
        SingletonPerScene<GameManager>.Instance.RemoveAdsPressed();
    }

}
