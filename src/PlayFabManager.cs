/*
 * Downloads promotion content from PlayFab into local files and caches title data in PlayerPrefs.
 * LoadContent adds an HttpRequest and logs in with the device's unique ID, and after login title
 * data and the content list are requested together. When the stored content version differs from
 * PLAY_FAB_VERSION, the listed files are fetched one by one: Update asks for the next item's
 * download URL, the URL goes to the HttpRequest, and SaveImageOnDisc writes the file, advances
 * contentIndex and re-arms Update. Once every listed file has been written, the version is
 * recorded and CustomAdsManager is told to load its buttons.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.AdminModels;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class PlayFabManager : MonoBehaviour
{
    #region Private Variables
    private string PlayFabId;
    /// <summary>
    /// Reads the notification config that OnGetTitleDataSuccess stores; it is empty until title
    /// data has arrived once.
    /// </summary>
    public string notificationJSONString
    {
        get { return PlayerPrefs.GetString("LocalNotificationConfigJSON", string.Empty); }
    }
    private string contentVersionKey = "Version";
    private string notificationConfigJSON = "NotificationConfigJSON";
    #endregion

    #region Public Variables
    private bool isImageDownloaded;
    /// <summary>
    /// howManyLoad counts successful writes and imageQuantity the listed items; the version is
    /// saved only when they match.
    /// </summary>
    private int howManyLoad;
    private int imageQuantity;
    private HttpRequest fileRequest;

    List<ContentInfo> contentInfoList;
    /// <summary>
    /// canDownloadContent gates Update so that only one URL request or download is in flight;
    /// contentIndex is the item being fetched.
    /// </summary>
    private bool canDownloadContent;
    private int contentIndex;
    #endregion

    #region Serialize Fields
    [SerializeField]
    private string Key;
    #endregion

    private void Awake()
    {
        canDownloadContent = false;
    }

    private void Start()
    {

    }

    public void LoadContent()
    {
        // Each call adds another HttpRequest component, and its callback is what drives the
        // download queue.
        fileRequest = gameObject.AddComponent<HttpRequest>();
        fileRequest.OnRequestFinished += SaveImageOnDisc;

        contentIndex = 0;
        howManyLoad = 0;

        IsLoadFirstTime();
        LoginToPlayFab();
    }

    private void Update()
    {
        // canDownloadContent is tested first, so contentInfoList is read only after
        // OnGetContentListSuccess has built it; the index test ends the queue after the last item.
        if (canDownloadContent && contentIndex <= contentInfoList.Count - 1)
        {
            // Clearing the flag before the request keeps later frames from asking for the same
            // item again; SaveImageOnDisc sets it back.
            canDownloadContent = false;

            GetContentDownloadURL(contentInfoList.ElementAt(contentIndex).Key);
        }
    }

    private bool IsLoadFirstTime()
    {
        if (PlayerPrefs.GetString("GAMES_INFO_JSON_STRING", string.Empty) == string.Empty && PlayerPrefs.GetString("PLAYFAB_JSON_STRING", string.Empty) == string.Empty)
        {
            return true;
        }
        return false;
    }

    #region LoginToPlayFab
    public void LoginToPlayFab()
    {
        PlayFabSettings.TitleId = "YOUR_TITLE_ID";
        PlayFabSettings.DeveloperSecretKey = "YOUR_DEVELOPER_SECRET_KEY";

        Login(PlayFabSettings.TitleId);
    }
   
    private void Login(string titleId)
    {
        // With CreateAccount, the first login from a device registers it, using the device
        // identifier as the custom ID.
        var request = new LoginWithCustomIDRequest { TitleId = titleId, CreateAccount = true, CustomId = SystemInfo.deviceUniqueIdentifier };
        PlayFabClientAPI.LoginWithCustomID(request, result =>
        {
            // The two requests are sent without waiting on each other, so OnGetContentListSuccess
            // compares against whatever PLAY_FAB_VERSION is stored when the list arrives.
            GetGamesInfo();
            GetContentListJSON();
        }, error =>
        {
            Debug.Log("Error logging in player with custom ID:");
            Debug.Log(error.ErrorMessage);
        });
    }
    #endregion

    private void GetContentDownloadURL(string key)
    {
        PlayFabClientAPI.GetContentDownloadUrl(new GetContentDownloadUrlRequest
        {
            Key = key
        },
        OnGetContentDownloadURLSuccess, OnPlayFabError);
    }

    private void OnGetContentDownloadURLSuccess(GetContentDownloadUrlResult result)
    {
        Debug.Log(string.Format("Endpoint URL Recieved: {0}", result.URL));
        GetContentDownloadUrlRequest request = (GetContentDownloadUrlRequest)result.Request;
        GetFile(result.URL, request.Key);
    }

    public void GetFile(string URL, string fileName)
    {
        // The download gets 60 seconds; its outcome arrives in SaveImageOnDisc through
        // OnRequestFinished.
        fileRequest.SendRequest(URL, 60, null);
    }

    public void LoadButtonAfterDownload()
    {
        // howManyLoad grows only on successful writes, so a failed file keeps the version from
        // being recorded and the list is downloaded again on a later run.
        if (howManyLoad == imageQuantity)
        {
            // Recording the version marks the set as complete; OnGetContentListSuccess skips
            // downloading while the two keys are equal.
            PlayerPrefs.SetString("PLAY_FAB_CONTENT_VERSION", PlayerPrefs.GetString("PLAY_FAB_VERSION", string.Empty));
            FindObjectOfType<CustomAdsManager>().LoadButtonAdsAfterDownload();
        }
    }

    public bool IsAllDownload()
    {
        // Before any list has arrived both counters are 0, so this returns true.
        if (howManyLoad == imageQuantity)
        {
            return true;
        }
        return false;
    }

    private void OnPlayFabError(PlayFabError error)
    {
        Debug.LogWarning(string.Format("ERROR: [{0}] -- {1}", error.Error, error.ErrorMessage));
    }

    #region GetContentListJSON
    private void GetContentListJSON()
    {
        GetContentListRequest request = new GetContentListRequest();
        PlayFabAdminAPI.GetContentList(request, OnGetContentListSuccess, OnPlayFabError);
    }

    private void OnGetContentListSuccess(GetContentListResult result)
    {
        // Downloads only when the version of the last complete download differs from the latest
        // stored title-data version; two empty strings count as equal.
        if (PlayerPrefs.GetString("PLAY_FAB_CONTENT_VERSION", string.Empty) != PlayerPrefs.GetString("PLAY_FAB_VERSION", string.Empty))
        {
            // Stores the whole list result as JSON, which IsLoadFirstTime checks.
            PlayerPrefs.SetString("PLAYFAB_JSON_STRING", SimpleJson.SerializeObject(result));

            imageQuantity = result.Contents.Count;

            contentInfoList = new List<ContentInfo>();

            foreach (ContentInfo info in result.Contents)
            {
                contentInfoList.Add(info);
            }
            canDownloadContent = true;
        }
    }
    #endregion

    private void SaveImageOnDisc()
    {
        var error = fileRequest.p_errorMessage;
        bool success = (fileRequest.p_error == HttpRequest.RequestError.NONE);
        var errorCode = fileRequest.p_error;

        try
        {
            if (success)
            {
                // contentIndex still names the item just downloaded, since only one is in flight;
                // the file goes to persistentDataPath plus the key from its first slash, so
                // Promo/banner.png is written as persistentDataPath + /banner.png.
                File.WriteAllBytes(Application.persistentDataPath + contentInfoList.ElementAt(contentIndex).Key.Substring(contentInfoList.ElementAt(contentIndex).Key.IndexOf('/')), fileRequest.p_fileData);

                Debug.Log(contentInfoList.ElementAt(contentIndex).Key);

                howManyLoad += 1;
            }
        }
        catch (System.Exception e)
        {
            // A failed write is handled like a failed download: it is logged and not counted.
            success = false;
            error = e.Message;
        }
        if (!success)
        {
            errorCode = HttpRequest.RequestError.OTHER;
            Debug.LogWarning(error);
        }

        // The queue advances whether or not this item succeeded, so one bad file does not halt the
        // rest.
        contentIndex += 1;
        canDownloadContent = true;

        LoadButtonAfterDownload();
}

    #region GetTitleData
    void GetGamesInfo()
    {
        PlayFab.ClientModels.GetTitleDataRequest request = new PlayFab.ClientModels.GetTitleDataRequest();
        // Requests three title-data entries in one call: the serialized Key, the content version
        // and the notification config.
        request.Keys = new List<string>() { Key, contentVersionKey, notificationConfigJSON };
        PlayFabClientAPI.GetTitleData(request, OnGetTitleDataSuccess, OnPlayFabError);
    }

    private void OnGetTitleDataSuccess(PlayFab.ClientModels.GetTitleDataResult result)
    {
        // Each PlayerPrefs entry is rewritten only when the server value differs from the stored
        // one.
        if (PlayerPrefs.GetString("GAMES_INFO_JSON_STRING", string.Empty) != result.Data[Key])
        {
            PlayerPrefs.SetString("GAMES_INFO_JSON_STRING", result.Data[Key]);
        }

        if (PlayerPrefs.GetString("PLAY_FAB_VERSION", string.Empty) != result.Data[contentVersionKey])
        {
            PlayerPrefs.SetString("PLAY_FAB_VERSION", result.Data[contentVersionKey]);
        }

        if (PlayerPrefs.GetString("LocalNotificationConfigJSON", string.Empty) != result.Data[notificationConfigJSON])
        {
            PlayerPrefs.SetString("LocalNotificationConfigJSON", result.Data[notificationConfigJSON]);
        }
    }
    #endregion
}
