/*
 * Picks which promoted games to show in full-screen and button ads, using two JSON strings cached
 * in PlayerPrefs: a PlayFab content list and a games list with weights. The object persists across
 * scenes. Ads are allowed only when both lists are loaded, a game was selected and every content
 * file exists under persistentDataPath. A missing file wipes both caches. The button and
 * full-screen managers read the chosen names and store ids from this object.
 */
using System.Collections.Generic;
using PlayFab.AdminModels;
using System.IO;
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class CustomAdsManager : MonoBehaviour {

    [SerializeField]
    private ButtonCustomAdsManager buttonCustomAdsManager;
    [SerializeField]
    private FullScreenCustomAdsManager fullScreenCustomAdsManager;
    public List<ContentInfo> contentList;
    public List<GamesInfo> gamesInfo;
    [HideInInspector]
    public string FullScreenAdsGameName, ButtonAdsGameName;
    bool gameIsSelected;


   

    /// <summary>
    /// Loading only happens when a full-screen manager is assigned, and that manager is hidden
    /// until LoadFullScreenAds decides what to show.
    /// </summary>
    private void Awake()
    {

        gamesInfo = new List<GamesInfo>();
        DontDestroyOnLoad(gameObject);
        
        if (fullScreenCustomAdsManager != null)
        {
            fullScreenCustomAdsManager.gameObject.SetActive(false);
            this.LoadAds();
        }
    }

    // Use this for initialization
    void Start () {
        
    }
	void LoadAds()
    {
        this.LoadContentJSON();
        this.LoadGamesInfo();
        // Called here for its side effect: a missing file clears both caches and lists.
        this.IsDownloadAllContent();
        if (contentList != null && gamesInfo != null)
        {
            SelectGamesToAds();
            if (gameIsSelected)
                fullScreenCustomAdsManager.LoadFullScreenAds();
        } else
        {
            // When no ads are possible, AdAdapter takes over the escape handling.
            FindObjectOfType<AdAdapter>().SubscribeEscape();
            gameIsSelected = false;
        }
    }
    /// <summary>
    /// Repeats loading and selection once content is available, then refreshes the first
    /// ButtonCustomAdsManager found under PauseScreen, including inactive children.
    /// </summary>
    public void LoadButtonAdsAfterDownload()
    {
        this.LoadContentJSON();
        this.LoadGamesInfo();
        SelectGamesToAds();
        foreach (Transform t in FindObjectOfType<PauseScreen>().GetComponentsInChildren(typeof(Transform), true))
        {
            if (t.gameObject.GetComponent<ButtonCustomAdsManager>() != null)
            {
                t.gameObject.GetComponent<ButtonCustomAdsManager>().LoadButtonAds();
                break;
            }
        }
    }
    void LoadContentJSON()
    {
        string playFabContentInfoString = PlayerPrefs.GetString("PLAYFAB_JSON_STRING", string.Empty);

        if (playFabContentInfoString != string.Empty)
        {
            contentList = new List<ContentInfo>();
            contentList = PlayFab.SimpleJson.DeserializeObject<GetContentListResult>(PlayerPrefs.GetString("PLAYFAB_JSON_STRING", string.Empty)).Contents;


        }
    }

    void LoadGamesInfo()
    {
        string gameInfoString = PlayerPrefs.GetString("GAMES_INFO_JSON_STRING", string.Empty);

        if (gameInfoString != string.Empty)
        {
            gamesInfo.Clear();
            JSONArray j = (JSONArray)JSONNode.Parse(PlayerPrefs.GetString("GAMES_INFO_JSON_STRING", string.Empty));
            for (int i = 0; i < j.Count; i++)
            {
                // Entries without a name or id are skipped, and the weight comes from
                // "Probability".
                if (j.AsArray[i]["GameName"].Value != null && j.AsArray[i]["GameID"].Value != null)
                    gamesInfo.Add(new GamesInfo(j.AsArray[i]["GameName"].Value, j.AsArray[i]["GameID"].Value, j.AsArray[i]["Probability"].AsFloat));
            }
        }
    }

    /// <summary>
    /// Re-checks the files on every call, so a file deleted since loading turns ads off and clears
    /// the caches.
    /// </summary>
    public bool CanShowAds()
    {
        return contentList != null && gamesInfo != null && gameIsSelected && this.IsDownloadAllContent();
    }

    private bool IsDownloadAllContent()
    {
        if(contentList != null)
        {
            foreach (ContentInfo c in contentList)
            {
                // A content key maps to a local file by keeping the text from its first '/'
                // onward. Example: key "a/b/Icon.png" becomes persistentDataPath + "/b/Icon.png".
                string filePath = Application.persistentDataPath + c.Key.Substring(c.Key.IndexOf('/'));
                bool s = File.Exists(filePath);
                if (!s)
                {
                    this.ClearAll();
                    return s;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
        
    }
    void ClearAll()
    {
        PlayerPrefs.SetString("PLAYFAB_JSON_STRING", string.Empty);
        PlayerPrefs.SetString("GAMES_INFO_JSON_STRING", string.Empty);

        contentList.Clear();
        gamesInfo.Clear();
    }

    /// <summary>
    /// With probability p_crossPlatformAdsProbability both ads promote the same game; otherwise two
    /// independent draws are made, and they may still match. gameIsSelected requires every draw to
    /// return a name.
    /// </summary>
    void SelectGamesToAds()
    {
        float random = UnityEngine.Random.Range(0f, 1f);
        if (random <= new ParameterCustomizer().p_crossPlatformAdsProbability)
        {
            var gameName = RandomGame();
            ButtonAdsGameName = gameName;
            FullScreenAdsGameName = gameName;
            gameIsSelected = gameName != null ? true : false;
        }
        else
        {

            ButtonAdsGameName = RandomGame();
            FullScreenAdsGameName = RandomGame();
            gameIsSelected = ButtonAdsGameName != null && FullScreenAdsGameName != null ? true : false;
        }
    }

    /// <summary>
    /// Weighted pick: games are sorted by ascending Probability and the weights are summed until
    /// the sum reaches a random value in [0, 1]. Example: weights 0.2, 0.3 and 0.5 with a draw of
    /// 0.4 give sums of 0.2 and then 0.5, so the 0.3 game is chosen. If the weights never reach the
    /// draw, the first game in list order is returned.
    /// </summary>
    string RandomGame()
    {
        if (gamesInfo.Count == 0)
            return null;

        float totalProb = UnityEngine.Random.value;

        float sumProb = 0.0f;

        foreach (GamesInfo g in gamesInfo.OrderBy(x => x.Probability))
        {
            sumProb += g.Probability;
            if (sumProb >= totalProb)
                return g.GameName;
        }
        return gamesInfo.ElementAt(0).GameName;
    }

    /// <summary>
    /// Looks up the id by display name, so the first game with that name wins.
    /// </summary>
    public string GetButtonGameId()
    {
        return gamesInfo.Find(x => x.GameName == ButtonAdsGameName).GameID;
    }

    public string GetFullScreenGameId()
    {
        return gamesInfo.Find(x => x.GameName == FullScreenAdsGameName).GameID;
    }
}
