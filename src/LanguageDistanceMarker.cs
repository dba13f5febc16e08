/*
 * Writes a time-ago label into the sibling TextMesh. The unit comes from id ("sec", "min", "hour"
 * or "day"), and the wording comes from the language index saved in PlayerPrefs under "Language".
 * Each unit method compares that index with the LanguageManager.Language values and inserts score
 * unchanged. An unknown id or an unknown index gives an empty string. This uses the language
 * picked through LanguageManager, unlike LocalizedDistanceMarker, which follows LangDetector's
 * system-language table.
 */
using UnityEngine;

public class LanguageDistanceMarker : MonoBehaviour 
{
	
	public void SetTextAndScore(string id, string score)
	{
		// Needs a TextMesh on the same GameObject and looks it up on every call.
		GetComponent<TextMesh>().text = TextForId(id, score);
	}

	private string TextForId(string id, string score)
	{
		// Example: ("min", "5") with the saved index 2 (FR) returns "Il y a 5 min".
		switch (id) {
		case "sec":
			return GetSecText(score);
		case "min":
			return GetMinText(score);
		case "hour":
			return GetHourText(score);
		case "day":
			return GetDayText(score);
		default:
			return string.Empty;
		}
	}

	private string GetSecText(string score)
	{
		// The preference is read on every call, so a language change takes effect the next time
		// the text is set. A missing key gives 0, which is EN.
		int currentLanguage = PlayerPrefs.GetInt("Language", 0);
		switch (currentLanguage) {
		case (int)LanguageManager.Language.EN:
			return score+" s ago";
		case (int)LanguageManager.Language.CN:
			return score+" 秒前";
		case (int)LanguageManager.Language.FR:
			return "Il y a "+score+" s";
		case (int)LanguageManager.Language.DE:
			return "vor "+score+" Sek";
		case (int)LanguageManager.Language.KR:
			return score+" 초 전";
		case (int)LanguageManager.Language.PL:
			return score+" sek temu";
		case (int)LanguageManager.Language.ES:
			return "Hace "+score+" segundos";
		default:
			return string.Empty;
		}
	}

	private string GetMinText(string score)
	{
		int currentLanguage = PlayerPrefs.GetInt("Language", 0);
		switch (currentLanguage) {
		case (int)LanguageManager.Language.EN:
			return score+" m ago";
		case (int)LanguageManager.Language.CN:
			return score+" 分钟前";
		case (int)LanguageManager.Language.FR:
			return "Il y a "+score+" min";
		case (int)LanguageManager.Language.DE:
			return "vor "+score+" Min";
		case (int)LanguageManager.Language.KR:
			return score+" 분 전";
		case (int)LanguageManager.Language.PL:
			return score+" min temu";
		case (int)LanguageManager.Language.ES:
			return "Hace "+score+" minutos";
		default:
			return string.Empty;
		}
	}

	private string GetHourText(string score)
	{
		int currentLanguage = PlayerPrefs.GetInt("Language", 0);
		switch (currentLanguage) {
		case (int)LanguageManager.Language.EN:
			return score+"h ago";
		case (int)LanguageManager.Language.CN:
			return score+" 小时前";
		case (int)LanguageManager.Language.FR:
			return "Il y a "+score+" heures";
		case (int)LanguageManager.Language.DE:
			return "vor "+score+" Stunden";
		case (int)LanguageManager.Language.KR:
			return score+"시간 전";
		case (int)LanguageManager.Language.PL:
			return score+" godzin temu";
		case (int)LanguageManager.Language.ES:
			return score+" hace horas";
		default:
			return string.Empty;
		}
	}

	private string GetDayText(string score)
	{
		int currentLanguage = PlayerPrefs.GetInt("Language", 0);
		switch (currentLanguage) {
		case (int)LanguageManager.Language.EN:
			return score+" d ago";
		case (int)LanguageManager.Language.CN:
			return score+" 天前";
		case (int)LanguageManager.Language.FR:
			return "Il y a "+score+" j";
		case (int)LanguageManager.Language.DE:
			return "vor "+score+" Tagen";
		case (int)LanguageManager.Language.KR:
			return score+" 일 전";
		case (int)LanguageManager.Language.PL:
			return score+" dni temu";
		case (int)LanguageManager.Language.ES:
			return "Hace "+score+" días";
		default:
			return string.Empty;
		}
	}
}
