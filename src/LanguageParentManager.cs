/*
 * Activates the Language children whose language matches the saved index and deactivates the rest.
 * It does this on Start and on every ChangeLanguage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class LanguageParentManager : MonoBehaviour
{
	private List<Language> languageList;
	
	void Start()
	{
		languageList = new List<Language>();
		// Passing true includes inactive children, which must be found so they can be shown again.
		languageList = GetComponentsInChildren<Language>(true).ToList<Language>();
		MakeActiveLanguage();
		LanguageManager.ChangeLanguage += MakeActiveLanguage;
	}
	
	void OnDestroy()
	{
		LanguageManager.ChangeLanguage -= MakeActiveLanguage;
	}
	
	void MakeActiveLanguage()
	{
		var found = false;
		foreach (Language item in languageList)
		{
			if ((int)item.LanguageProp == PlayerPrefs.GetInt("Language"))
			{
				item.gameObject.SetActive(true);
				found = true;
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		if (!found)
		{
			// When nothing matches, the EN child is shown. This requires an EN child, because Find
			// returns null otherwise.
			languageList.Find(x => x.LanguageProp.Equals(LanguageManager.Language.EN)).gameObject.SetActive(true);
		}
	}

}
