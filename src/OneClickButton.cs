/*
 * Shows either the pressed child object or the released one. Began and resumed clicks show the
 * pressed object; ended and canceled clicks show the released one.
 */
using UnityEngine;

public class OneClickButton : GUIBase
{
	public GameObject m_clicked;
	public GameObject m_released;

	public void Start()
	{
		RefreshSprites(false);
	}

	public override void OnClickBegan()
	{
		RefreshSprites(true);

	}

	public override void OnClickEnded()
	{
		RefreshSprites(false);

	}

	public override void OnClickCanceled()
	{
		RefreshSprites(false);
	}

	public override void OnClickResumed()
	{
		RefreshSprites(true);
	}

	protected virtual void RefreshSprites(bool clicked)
	{
		m_clicked.SetActive(clicked);
		m_released.SetActive(!clicked);
	}
}
