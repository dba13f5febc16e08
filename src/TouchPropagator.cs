using UnityEngine;

/// <summary>
/// Relays a tap on this sprite to RewardButtonsCtrl: it plays the touch sound on press and passes
/// the release to the cooldown-limited OnTouchEnded.
/// </summary>
public class TouchPropagator : SpriteState
{
    public RewardButtonsCtrl m_rewardButtonsCtrl;

    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();
        m_rewardButtonsCtrl.OnTouchEnded();
    }
}
