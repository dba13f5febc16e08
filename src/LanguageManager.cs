/*
 * Owns the player's language choice, saved as an index into Language under the PlayerPrefs key
 * "Language". On the first run it maps the system language to one of the seven codes, falls back
 * to EN, and also stores the code string. After that, ButtonClick cycles the index, updates the
 * TextMesh and raises ChangeLanguage so that listeners swap their content.
 */
using UnityEngine;
using System;

public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// The saved values are these indexes, so reordering the enum changes what existing preferences
	/// mean and changes the cycle order.
	/// </summary>
	public enum Language{EN, CN, FR, DE, KR, PL, ES}
	public TextMesh language;

	/// <summary>
	/// Starts as an empty delegate, so invoking it never fails even when nothing is subscribed.
	/// </summary>
	public static Action ChangeLanguage = delegate { };
	
	// Use this for initialization
	void Awake ()
	{

		// This flag limits detection to the first run, so later launches keep the player's choice.
		if (PlayerPrefs.GetInt ("FirstRunApplicationWithLanguage",0)==0)
		{

			switch (Application.systemLanguage)
			{
				case SystemLanguage.English:
					PlayerPrefs.SetString("Language_CountryCode", Language.EN.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.EN);
					break;
			
				case SystemLanguage.Chinese:
					PlayerPrefs.SetString("Language_CountryCode", Language.CN.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.CN);
					break;
				
				case SystemLanguage.French:
					PlayerPrefs.SetString("Language_CountryCode", Language.FR.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.FR);
					break;

				case SystemLanguage.German:
					PlayerPrefs.SetString("Language_CountryCode", Language.DE.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.DE);
					break;
			
				case SystemLanguage.Korean:
					PlayerPrefs.SetString("Language_CountryCode", Language.KR.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.KR);
					break;
			
				case SystemLanguage.Polish:
					PlayerPrefs.SetString("Language_CountryCode", Language.PL.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.PL);
					break;
			
				case SystemLanguage.Spanish:
					PlayerPrefs.SetString("Language_CountryCode", Language.ES.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.ES);
					break;
			
				default:
					PlayerPrefs.SetString("Language_CountryCode", Language.EN.ToString());
					PlayerPrefs.SetInt("Language", (int)LanguageManager.Language.EN);
					break;
			}

			PlayerPrefs.SetInt("FirstRunApplicationWithLanguage", 1);

		}

		language.text = ((LanguageManager.Language)PlayerPrefs.GetInt("Language")).ToString();

		GameManager.OnLanguageButtonClicked += ButtonClick;

	}
	
	public void ButtonClick()
	{
		// Example: seven names, so ES (6) + 1 = 7 wraps to EN (0). Only the int is changed here,
		// not "Language_CountryCode".
		if ((PlayerPrefs.GetInt("Language", 0) + 1) >= Enum.GetNames(typeof(LanguageManager.Language)).Length )
		{
			PlayerPrefs.SetInt ("Language", 0);
		}
		else
			PlayerPrefs.SetInt("Language", PlayerPrefs.GetInt("Language", 0) + 1);

		language.text = ((LanguageManager.Language)PlayerPrefs.GetInt("Language", 0)).ToString();

		ChangeLanguage();
	}

	
}
