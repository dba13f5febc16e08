/*
 * A base component that picks a language folder under Resources from the system language, or from
 * m_langToTest in test mode. It fills a shared id-to-text table on Awake or OnEnable, as
 * m_updateMode chooses. French loads the Lang/fr/Texts XML through XmlContent, and every other
 * language uses the built-in English dictionary. The path and the table are static, so all
 * instances share them, and the XML is parsed again only when the path changes. Subclasses read
 * text with TextForId and language-specific assets with LoadLocalizedAsset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LangDetector : MonoBehaviour 
{
	public E_UpdateMode m_updateMode;

	public static SystemLanguage m_langToTest;

	/// <summary>
	/// Starts empty, so the first French UpdateLang never matches it and always loads the XML.
	/// </summary>
	private static string m_path = string.Empty;
	private static Dictionary<string, string> m_translations = new Dictionary<string, string>();
	public static bool m_testMode = false;
	
	public virtual void Awake () 
	{
		if (m_updateMode == E_UpdateMode.Awake)
		{
			UpdateLang();
		}
	}

	public virtual void OnEnable () 
	{
		if (m_updateMode == E_UpdateMode.OnEnable)
		{
			UpdateLang();
		}
	}

	private void UpdateLang()
	{
		string path = "Lang";
		var lang = Application.systemLanguage;
		if (m_testMode)
		{
			lang = m_langToTest;
		}
		switch(lang){	
			case SystemLanguage.French:
				path += "/fr/";
				break;
			default:
				path += "/en/";
				// The English branch returns early, replacing the table with a freshly built
				// dictionary on every call and skipping the path check below.
				m_path = path;
				// dictionary anglais
				m_translations = EnglishTranslationDict();
				return;
		}
		// English also sets m_path, so switching from English back to French does not match and
		// reloads the XML.
		if (!path.Equals(m_path))
		{
			m_translations.Clear();
			m_path = path;
			var content = XmlContent.Parse(this.LoadLocalizedAsset<TextAsset>("Texts").text); 
			foreach (XmlContent.Translation trans in content.texts) 
			{
				// Dictionary.Add throws when the XML repeats an id.
				m_translations.Add(trans.id, trans.text);
			}
		}
	}

	protected bool IsDefaultLanguage()
	{
		// True only after UpdateLang has run for a language other than French.
		return (m_path.Equals("Lang/en/"));
	}

	public string TextForId(string id)
	{
		// Falls back in two steps. An id missing from the French table returns the English text,
		// and an id unknown to both returns an empty string.
		if (m_translations.ContainsKey(id))
			return m_translations[id];
		// Each call to EnglishTranslationDict builds a new dictionary, so a fallback hit builds it
		// twice.
		if (EnglishTranslationDict().ContainsKey(id))
			return EnglishTranslationDict()[id];
		return string.Empty;
	}
	
	public T LoadLocalizedAsset<T>(string name) where T : UnityEngine.Object
	{
		// Example: m_path "Lang/fr/" and name "Texts" load "Lang/fr/Texts". Resources.Load returns
		// null when no such asset exists.
		return Resources.Load<T>(m_path + name);
	}
	
	private Dictionary<string, string> EnglishTranslationDict()
	{
		Dictionary<string, string> myDict = new Dictionary<string, string>();
		// The marker_* entries hold a {0} placeholder that LocalizedDistanceMarker fills with
		// String.Format.
		myDict.Add("game_press_me", "PRESS ME");
		myDict.Add("game_hold_to_move", "and hold to move");
		myDict.Add("game_stay_on", "stay on");
		myDict.Add("game_line", "the line");
		myDict.Add("game_touch", "don't touch");
		myDict.Add("game_edges", "the edges");
		myDict.Add("marker_sec", "{0} s ago");
		myDict.Add("marker_min", "{0} m ago");
		myDict.Add("marker_hour", "{0} h ago");
		myDict.Add("marker_day", "{0} d ago");
		myDict.Add("marker_highscore", "HIGHSCORE");
		myDict.Add("over_personal", "personal");
		myDict.Add("over_best", "best");
		myDict.Add("over_distance", "distance");
		myDict.Add("over_next", "next");
		myDict.Add("over_level", "level");
		myDict.Add("over_play", "play");
		myDict.Add("rate_rateme", "Rate Me");
		myDict.Add("rate_would_you", "would You like");
		myDict.Add("rate_to_review", "to review");
		myDict.Add("rate_ftl", "FOLLOW THE LINE");
		myDict.Add("rate_game", "game?");
		myDict.Add("about_about", "About");
		myDict.Add("about_contact", "contact:");
		myDict.Add("about_more", "more");
		myDict.Add("about_information", "information");
		myDict.Add("about_version", "version");
		myDict.Add("continue_keep", "Keep");
		myDict.Add("continue_running", "Running!");
		myDict.Add("continue_you_almost", "You almost did it!");
		myDict.Add("continue_do_you_want", "do You want to");
		myDict.Add("continue_keep_running", "KEEP RUNNING?");
		myDict.Add("like_likeme", "Like Me");
		myDict.Add("like_follow", "follow us on");
		myDict.Add("like_facebook", "Facebook");
		myDict.Add("like_for_lastest", "for lastest news");
		myDict.Add("like_trick", "and tricks");
		return myDict;
	}
}
