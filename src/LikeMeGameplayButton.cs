/*
 * Adds a second released sprite to the one-click button and blinks it until the button is pressed.
 * When a click ends, it stores a time 24 hours ahead in PlayerPrefs, so blinking stays off until
 * that time. The time is kept as total seconds counted from DateTime tick zero in UTC, and the
 * enable check compares it in the same unit.
 */
using UnityEngine;
using System.Collections;
using System;

public class LikeMeGameplayButton : OneClickButton
{
	public GameObject m_releasedN2;

	private void OnEnable()
	{		
		if(double.Parse(PlayerPrefs.GetString("_fbclickTime", "0")) < new TimeSpan(DateTime.UtcNow.Ticks).TotalSeconds || !PlayerPrefs.HasKey("_fbclickTime"))
		{
			StartCoroutine("BlinkReleasedButton");
		}
	}


	private void OnDisable()
	{
		StopCoroutine("BlinkReleasedButton");
	}

	/// <summary>
	/// Loops until StopCoroutine with the same name stops it: 0.6 s on the normal released sprite,
	/// then 0.2 s on m_releasedN2. The string name is needed because StopCoroutine by name only
	/// stops coroutines that were started by name.
	/// </summary>
	private IEnumerator BlinkReleasedButton()
	{ 
		while(true)
		{
			yield return new WaitForSeconds(0.6f);
			m_released.SetActive(false);
			m_releasedN2.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			m_released.SetActive(true);
			m_releasedN2.SetActive(false);

		}
	}

	public override void OnClickEnded()
	{
		base.OnClickEnded();
		PlayerPrefs.SetString("_fbclickTime", new TimeSpan(DateTime.UtcNow.AddHours(24).Ticks).TotalSeconds.ToString());
		Application.OpenURL("http://www.facebook.com/telrenex");
	}

	public override void OnClickBegan()
	{
		base.OnClickBegan();
		StopCoroutine("BlinkReleasedButton");
	}

	protected override void RefreshSprites(bool clicked)
	{
		base.RefreshSprites(clicked);
		m_releasedN2.SetActive(!clicked);
	}
}
