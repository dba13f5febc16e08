/*
 * A one-click button that plays the touch sound on press and starts its stored power-up through
 * GameManager on release.
 */
using UnityEngine;

public class PowerUpButtons : OneClickButton {

    public PowerUpManager.PowerUp powerUp;

    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();
        SingletonPerScene<GameManager>.Instance.PowerUpStart(powerUp);
    }

    /// <summary>
    /// Swaps the button's power-up and both sprites at run time. Both m_clicked and m_released need
    /// a SpriteRenderer.
    /// </summary>
    public void SetButtonTypeAndSprite(PowerUpManager.PowerUp _powerUp, Sprite released, Sprite clicked)
    {
        m_clicked.GetComponent<SpriteRenderer>().sprite = clicked;
        m_released.GetComponent<SpriteRenderer>().sprite = released;
        powerUp = _powerUp;
    }
}
