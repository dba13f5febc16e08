/*
 * Supplies the game-specific data ExternalDataParser needs: a check of a notification's conditions
 * against the player's score, total distance and tile unlock state; placeholder replacement in
 * message text from the same stats; the country code; the notification JSON held by a
 * PlayFabManager in the scene; and the config string from ParameterCustomizer. The two stat-based
 * methods fall back to allowing the notification or returning the message unchanged when
 * GameManager, its tiles manager, its tile list or StatsManager is missing.
 */
using UnityEngine;
using System.Linq;
using SimpleJSON;

//Implementation of ILocalNotificationPerGame
public class LocalNotificationFTL2 : MonoBehaviour, ILocalNotificationPerGame 
{
	public bool IsNotificationAllowed(JSONNode conditionsNode)
    {
        // A notification with no conditions node is always allowed.
        if (conditionsNode == null)
        {
            return true;
        }

        //Reading conditionsNode
        if (GameManager.Instance == null ||
            GameManager.Instance.m_tilesManager == null ||
            GameManager.Instance.m_tilesManager.m_allTiles == null ||
            StatsManager.Instance == null)
        {
            Debug.Log("LocalNotification implementation error - some Singleton null : " + GameManager.Instance + " : " + StatsManager.Instance);
            // Missing singletons count as allowed rather than blocking.
            return true;
        }
        var tiles = GameManager.Instance.m_tilesManager.m_allTiles.ToList();
        bool allUnlocked = GameManager.Instance.m_tilesManager.TileToUnlock == null;
		int score = StatsManager.Instance.Score;
        int total_distance = StatsManager.Instance.TotalDistance;

        // score_less and score_more bound the score exclusively from below and above: with
        // score_less 100 and score_more 500, a score of 100 or 500 blocks the notification and 101
        // to 499 allow it; either key may be omitted.
        if (conditionsNode["score_less"] != null || conditionsNode["score_more"] != null)
        {
            if (conditionsNode["score_less"] != null && conditionsNode["score_less"].AsInt >= score)
            {
                return false;
            }
            if (conditionsNode["score_more"] != null && conditionsNode["score_more"].AsInt <= score)
            {
                return false;
            }
        }
        // total_distance_less and total_distance_more bound total distance the same exclusive way.
        if (conditionsNode["total_distance_less"] != null || conditionsNode["total_distance_more"] != null)
        {
            if (conditionsNode["total_distance_less"] != null && conditionsNode["total_distance_less"].AsInt >= total_distance)
            {
                return false;
            }
            if (conditionsNode["total_distance_more"] != null && conditionsNode["total_distance_more"].AsInt <= total_distance)
            {
                return false;
            }
        }
        // all_unlocked must equal whether no tile is left to unlock; when the key is absent,
        // unlock state is not checked.
        if (conditionsNode["all_unlocked"] != null && conditionsNode["all_unlocked"].AsBool != allUnlocked)
        {
            return false;
        }

        // Condition keys other than the ones read above have no effect.
        return true;
    }

    public string GetRealMessage(string msg)
    {
        if (GameManager.Instance == null ||
            GameManager.Instance.m_tilesManager == null ||
            GameManager.Instance.m_tilesManager.m_allTiles == null ||
            StatsManager.Instance == null)
        {
            Debug.Log("LocalNotification implementation error - some Singleton null : " + GameManager.Instance + " : " + StatsManager.Instance);
            // Without the singletons the placeholders are left in the message as written.
            return msg;
        }
        var tiles = GameManager.Instance.m_tilesManager.m_allTiles.ToList();
        // unlocked skips tiles whose score to unlock is -1, while to_unlock counts every locked
        // tile regardless of that value.
        int unlocked = tiles.Count(v => v.IsUnlocked && v.m_scoreToUnlock != -1);
        int to_unlock = tiles.Count(v => !v.IsUnlocked);
        int all = tiles.Count(v => v.m_scoreToUnlock != -1);



        // Stays 0 when no tile is left to unlock; otherwise it is the next tile's unlock score
        // minus the progress score, e.g. 500 - 320 = 180.
        int pointsToGo = 0;
        if (GameManager.Instance.m_tilesManager.TileToUnlock != null)
            pointsToGo = GameManager.Instance.m_tilesManager.TileToUnlock.m_scoreToUnlock - GameManager.Instance.m_tilesManager.ProgressScore;

        System.Collections.Generic.Dictionary<string, string> replaceDatabase = new System.Collections.Generic.Dictionary<string, string>()
        {
            {"[score]", StatsManager.Instance.Score.ToString()},
            {"[total_distance]", StatsManager.Instance.TotalDistance.ToString()},
            {"[points_to_unlock]", pointsToGo.ToString()},
            {"[unlocked_levels]", unlocked.ToString()},
            {"[to_unlock]", to_unlock.ToString()}
        };
        // Each placeholder is replaced everywhere it appears; bracketed names not in the table
        // stay as written.
        foreach(var key in replaceDatabase)
        {
            msg = msg.Replace(key.Key, key.Value);
        }
        return msg;
    }

	public string GetCountryCode()
	{
        // A country code saved in PlayerPrefs overrides the system language; otherwise seven
        // languages map to fixed codes and any other falls back to EN.
        if (PlayerPrefs.HasKey("Language_CountryCode"))
            return PlayerPrefs.GetString("Language_CountryCode");
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English: return "EN";
            case SystemLanguage.Chinese: return "CN";
            case SystemLanguage.French: return "FR";
            case SystemLanguage.German: return "DE";
            case SystemLanguage.Korean: return "KR";
            case SystemLanguage.Polish: return "PL";
            case SystemLanguage.Spanish: return "ES";
        }
        return "EN";
	}

	public string GetJsonStringFromPlayfab()
	{
        PlayFabManager playfabManager = FindObjectOfType<PlayFabManager>();
        // Returns null when no PlayFabManager is in the scene, which makes ExternalDataParser log
        // a warning and build no notifications.
        return playfabManager == null ? null : playfabManager.notificationJSONString;
	}

	public string GetDataFromGTM()
	{
		// A new ParameterCustomizer is created on every call just to read the config string.
		return new ParameterCustomizer().p_localNotificationConfig;
	}
}
