/*
 * Keeps a cloud save in step with progress stored in PlayerPrefs. Start hooks authentication and
 * restart events to LoadAndSaveGameTime. That method either starts a cloud load with
 * ConflictResolver, applies a loaded state via LoadGame, or packs PlayerPrefs into JSON via
 * PrepareDataAndSave. All three JSON paths use the marker value 123 to reject foreign data, and
 * they build per-tile keys from every E_TileId value.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class SaveLoadManager : MonoBehaviour 
{
	bool saveOnRestart = false;

	/// <summary>
	/// Cleared once a cloud load starts, so later sign-in events stop triggering loads.
	/// </summary>
	bool m_needLoadAferLogin = true;

	void Start()
	{
		// Backdating the last-load time by 1200 seconds puts it past the 600-second threshold, so
		// the first authenticated call loads from the cloud.
		PlayerPrefs.SetString("_loadGameTime1", DateTime.UtcNow.AddSeconds(-1200).ToString());
		RankingCloudAdapter.OnAuthenticationChanged += (isAuthenticated) => 
		{  
			// Reads the adapter's current authentication state rather than the event argument.
			if(SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance.p_IsAuthenticated && m_needLoadAferLogin)
			{
				LoadAndSaveGameTime(false);
			}
		};

		RankingCloudAdapter.OnSaveInitialized += (isAuthenticated) => 
		{    
			if(isAuthenticated && m_needLoadAferLogin)
			{
				LoadAndSaveGameTime(false);
			}
		};

		GameManager.OnGameShowAdBeforeRestart += () =>
		{
			if(saveOnRestart == true)
			{
				// The flag is true here, so the delayed call may save. Resetting it means a later
				// restart saves only after another SaveOnRestart call.
				StartCoroutine(SaveLoadWithDelay(saveOnRestart));
				saveOnRestart = false;
			}
		};
	}

	public void SaveOnRestart()
	{
		saveOnRestart = true;
	}

	IEnumerator SaveLoadWithDelay(bool allowSave)
	{
		yield return new WaitForSeconds(2);
		LoadAndSaveGameTime(allowSave);
	}

	public void LoadAndSaveGameTime(bool allowSaveing)
	{
		var saveGame = SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance;

		string lastLoadGameTimeString = PlayerPrefs.GetString("_loadGameTime1", null);
		DateTime dtLastLoadGameTime;
		if(lastLoadGameTimeString != null && lastLoadGameTimeString.Length>0)
		{
			dtLastLoadGameTime = DateTime.Parse(lastLoadGameTimeString);			
		}
		else
		{
			dtLastLoadGameTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		}

		// Both values are whole seconds since year 1 of the calendar, so their difference is the
		// seconds since the last recorded load.
		long lastLoadGameTime = Convert.ToInt64(new TimeSpan(dtLastLoadGameTime.Ticks).TotalSeconds);
		long currentTime = Convert.ToInt64( new TimeSpan(DateTime.UtcNow.Ticks).TotalSeconds);
		long timeElapsedSinceLastLoad = currentTime - lastLoadGameTime;

		Debug.Log("qqqq "+timeElapsedSinceLastLoad);
		// Branch order matters: a due cloud load wins, then a pending loaded state, and a save
		// happens only when neither applies and allowSaveing is true.
		if(timeElapsedSinceLastLoad > 600 && saveGame.p_IsAuthenticated)
		{
			m_needLoadAferLogin = false;
			DateTime dt = DateTime.UtcNow;
			PlayerPrefs.SetString("_loadGameTime1", dt.ToString());
			saveGame.StartLoadingSavedGames(ConflictResolver);
		}
		else if(saveGame.p_IsAuthenticated && saveGame.p_loadedGamestate != null)
		{
			LoadGame(saveGame.p_loadedGamestate);
			// Clearing the state keeps it from being applied again on the next call.
			saveGame.p_loadedGamestate = null;
		}
		else
		{      
            if (saveGame.p_IsAuthenticated && allowSaveing )
			{
				PrepareDataAndSave();
			}
		}
	}

	void PrepareDataAndSave()
	{
		var dataToSave = new JSONClass();
		dataToSave.Add("__CORRECTNESS",new JSONData(123));

		dataToSave.Add("__DailyReport",new JSONData(PlayerPrefs.GetString("__DailyReport")));
		dataToSave.Add("_historyScores",new JSONData(PlayerPrefs.GetString("_historyScores")));
		dataToSave.Add("_historyTimes",new JSONData(PlayerPrefs.GetString("_historyTimes")));



		// Tile keys are written only when present in PlayerPrefs, so absent ones stay absent in
		// the cloud copy.
		foreach (E_TileId i in Enum.GetValues(typeof(E_TileId)))
		{  
			if(PlayerPrefs.HasKey("__is_unlocked" + i)) 
				dataToSave.Add("__is_unlocked"+i,new JSONData(PlayerPrefs.GetInt("__is_unlocked"+i)));				
		}

		foreach (E_TileId i in Enum.GetValues(typeof(E_TileId)))
		{  
			if(PlayerPrefs.HasKey("Hit" + i)) 
				dataToSave.Add("Hit"+i,new JSONData(PlayerPrefs.GetInt("Hit"+i)));
		}

		foreach (E_TileId i in Enum.GetValues(typeof(E_TileId)))
		{  
			if(PlayerPrefs.HasKey("Spawned" + i)) 
				dataToSave.Add("Spawned"+i,new JSONData(PlayerPrefs.GetInt("Spawned"+i)));
		}

		SingletonPerScene<RankingCloudAdapter>.Instance.p_saveGameInstance.SaveGame(dataToSave.ToString());
	}

	void LoadGame(string data)
	{
		try
		{	
			var parsedData = JSON.Parse(data);

			if(parsedData["__CORRECTNESS"].AsInt != 123)
			{
				Debug.LogError("Cannot load data : "+data);
				return;
			}

			PlayerPrefs.SetString("__DailyReport",parsedData["__DailyReport"]);
			PlayerPrefs.SetString("_historyScores",parsedData["_historyScores"]);
			PlayerPrefs.SetString("_historyTimes",parsedData["_historyTimes"]);



			foreach (E_TileId i in Enum.GetValues(typeof(E_TileId)))
			{  
				var keys = new string[] {
					"__is_unlocked"+i,
					"Hit"+i,
					"Spawned"+i
				};
				// Missing keys are skipped, leaving local values untouched. An exception partway
				// through is only logged, so earlier writes stay applied.
				foreach(var key in keys)
				{
					if(parsedData[key] != null)
					{
						PlayerPrefs.SetInt(key, parsedData[key].AsInt);
					}
				}
			}
			Debug.Log("GAMESTATE LOADED AND PARSED "+data);
		}
		catch(Exception e)
		{
			Debug.Log("GAMESTATE LOAD ERROR "+e.Message);
		}

	}

	/// <summary>
	/// If one snapshot lacks the marker, the other wins whole. Otherwise the base snapshot is kept
	/// and each tile counter becomes the larger of the two values, so Hit values 5 and 8 merge to
	/// 8. Non-tile fields such as the score history come from the base only.
	/// </summary>
	public string ConflictResolver(string snapBaseData, string snapSecondData) 
	{
		var snapBase = JSON.Parse(snapBaseData);
		var snapSecond = JSON.Parse(snapSecondData);
		//if the data is incorrect, chose second data
		if(snapBase["__CORRECTNESS"].AsInt != 123)
		{
			Debug.LogError("Problem with resolving conflicts with FIRST data,,,, :::FIRST:::::"+snapBaseData + "  ::::SECOND::::  "+snapSecondData);
			return snapSecondData;
		}

		if(snapSecond["__CORRECTNESS"].AsInt != 123)
		{
			Debug.LogError("Problem with resolving conflicts with SECOND data,,,,, ::FIRST:::"+snapBaseData + "  ::::SECOND::::  "+snapSecondData);
			return snapBaseData;
		}

		foreach (E_TileId i in Enum.GetValues(typeof(E_TileId)))
		{  
			var keys = new string[] {
				"__is_unlocked"+i,
				"Hit"+i,
				"Spawned"+i
			};
			foreach(var key in keys)
			{
				if(snapBase[key] != null || snapSecond[key] != null)
				{
					snapBase[key] = Mathf.Max(snapBase[key].AsInt,snapSecond[key].AsInt).ToString();
				}
			}
		}

		Debug.Log("resolved Array "+snapBase.ToString());

		return snapBase.ToString();
	}
}
