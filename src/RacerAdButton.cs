/*
 * A one-click button that plays the touch sound on press and passes the release to the serialized
 * ButtonCustomAdsManager.
 */
using UnityEngine;

public class RacerAdButton : OneClickButton 
{
	[SerializeField]
	private Sprite racerP;
	[SerializeField]
	private Sprite racerN;
	[SerializeField]
	private Sprite shadowP;
	[SerializeField]
	private Sprite shadowN;

	private AdType adType = AdType.Shadow;

	[SerializeField]
	private ButtonCustomAdsManager buttonCustomAdsManager;

	private float refreshTypeTime = -1f;

    public override void OnClickBegan()
    {
        base.OnClickBegan();
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();
		buttonCustomAdsManager.OnButtonAdsClick();
    }

	private void OnEnable() 
	{
	}

	private void refreshIcon()
	{
		ShowIcon(true);
	}

	/// <summary>
	/// Hides or shows both sprites and the collider together, so a hidden button also ignores taps.
	/// This object needs a Collider2D.
	/// </summary>
	private void ShowIcon(bool active)
	{
		m_clicked.GetComponent<SpriteRenderer>().enabled = m_released.GetComponent<SpriteRenderer>().enabled = active;
		GetComponent<Collider2D>().enabled = active;
	}

	enum AdType
	{
		Shadow,
		Racer
	}
}
