/*
 * Keeps a single save string in iCloud key-value storage under one fixed key, Base64-encoded from
 * UTF-8. Awake initializes the iCloud manager and subscribes to its events; each init result sets
 * the authentication flag and is forwarded as SaveGameInitized. StartLoadingSavedGames clears the
 * loaded state and requests the key. The reply lands in OnCloudDataReceived, which decodes it into
 * p_loadedGamestate and sends SaveSuccessfullyLoaded or SaveLoadFailed to the same GameObject.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class IOSSaveGame : MonoBehaviour, ISavedGames {
	private const string c_currentSaveName = "SaveGame";

	/// <summary>
	/// Public, so it can be set in the Inspector; each init result overwrites it.
	/// </summary>
	public bool m_authenticated = false;
	

	public bool p_IsAuthenticated {
		get {
			return m_authenticated;
		}
	}

	/// <summary>
	/// Holds the decoded save text. It is null after a load request until a reply decodes, and null
	/// again after a failed decode.
	/// </summary>
	public string p_loadedGamestate { get; set; }

	private ConflictResolver m_conflictResolver;

	void Awake () {        
        ISN_Singleton<iCloudManager>.Instance.init ();
        iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceived;
        iCloudManager.OnCloudInitAction += OnCloudInit;
        iCloudManager.OnStoreDidChangeExternally += OnStoreDidChangeExternally;
	}

    void OnCloudDataReceived(iCloudData data)
    {
		Debug.Log ( "OnCloudDataReceived" );
		// An empty reply counts as a failed load, and p_loadedGamestate stays null from the load
		// request.
		if (!data.IsEmpty) {
			string decodedString = null;
			// Convert.FromBase64String throws FormatException on text that is not valid Base64;
			// the catch turns this into SaveLoadFailed.
			try {
				decodedString = Base64Decode (data.stringValue);
				p_loadedGamestate = decodedString;
				Debug.Log ( "Cloud: Loaded data " + decodedString );
				SendMessage ("SaveSuccessfullyLoaded");
			} catch (Exception e) {
				Debug.Log ( "Cloud decode Exception" + e.Message );
				SendMessage ("SaveLoadFailed");
				p_loadedGamestate = null;
			}
		} else {
			Debug.LogWarning ( "Cloud: data is corrupted " + data.IsEmpty );
			if (!data.IsEmpty) {
				Debug.LogWarning ( "Bad key : " + data.key );
			}
			SendMessage ("SaveLoadFailed");
		}
    }

    void OnCloudInit(ISN_Result result)
    {
        Debug.Log("OnCloudInit " + result.IsSucceeded);

		m_authenticated = result.IsSucceeded;

		Debug.Log ( "Cloud: init " + result.IsSucceeded );
		if (result.IsFailed) {
			Debug.Log(result.Error);
		}
		SendMessage ("SaveGameInitized", m_authenticated);
	}

	// This callback tasks list of cloud keys, that was changed, while app was working. This could happen only if multiple devices used.
    void OnStoreDidChangeExternally(List<iCloudData> changedData)
    {
		Debug.Log ( "OnStoreDidChange" );
		foreach (var cloudData in changedData) {
			Debug.Log ( "Cloud data with key:  " + cloudData.key + " was changed, new val: " + cloudData.stringValue );
		}
	}



	public void StartLoadingSavedGames (ConflictResolver conflictResolveDelegate) {
		m_conflictResolver = conflictResolveDelegate;
		p_loadedGamestate = null;
		ISN_Singleton<iCloudManager>.Instance.requestDataForKey (c_currentSaveName);
	}

	/// <summary>
	/// Encodes the data and writes it under the same key. Failures are only logged, so callers get
	/// no message.
	/// </summary>
	public void SaveGame (string data) {
		Debug.Log ("Saved data " + data);
		string bkup = null;
		try {
			bkup = Base64Encode (data);
			ISN_Singleton<iCloudManager>.Instance.setString (c_currentSaveName, bkup);
		} catch (Exception e) {
			Debug.Log ("Cloud encode exception" + e.Message);
		}
	}

    /// <summary>
    /// For example, "ab" becomes bytes 0x61 0x62 and then "YWI="; Base64Decode reverses both steps.
    /// </summary>
    private string Base64Encode(string plainText)
    {
        byte[] encodedMessageBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        var base64String = System.Convert.ToBase64String(encodedMessageBytes);

        return (base64String);
    }

    private string Base64Decode(string base64EncodedData)
    {
        byte[] decodedBytes = Convert.FromBase64String(base64EncodedData);
        var utf8EncodedString = System.Text.Encoding.UTF8.GetString(decodedBytes);

        return (utf8EncodedString);
    }
}
