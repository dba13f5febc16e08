/*
 * Requests the player's country from a geolocation service at Start and reports through
 * OnCountryLoaded whether it is in the allowed list taken from ParameterCustomizer. A coroutine
 * polls the request each frame and reports false on an error or an empty response. Otherwise the
 * JSON's country_code is compared with the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class UrlCountryChecker : MonoBehaviour {

	private WWW www;
	private const string URL = "http://freegeoip.net/json/";
	private string country = string.Empty;
	private bool _p_loading = false;
	public bool p_loading {
		get {
			return _p_loading;
		} private set {
			_p_loading = value;
		}
	}
	
	/// <summary>
	/// Starts as an empty lambda so it can be invoked without a null check, unless a caller assigns
	/// null.
	/// </summary>
	public System.Action<bool> OnCountryLoaded = (bool a) => {};

	public List<string> countries {
		get {
			return GetCountriesFromGTM();
		}
	}

	void Awake () {
		_p_loading = false;
	}

	void Start(){
		DoRequest();
	}

    static Action<bool> ben;
	void OnWWWLoaded(string text){
		JSONNode json = null;
		try { json = JSON.Parse(text); } catch (Exception) { }
		if (json == null) {
			OnCountryLoaded(false);
			return;
		}
		country = json["country_code"].Value;
		OnCountryLoaded(countries.Contains ("ALL")||countries.Find(item => item == country) != null);
	}

	public void DoRequest()
	{
		if (_p_loading)
		{
			Debug.LogWarning("Already loading the result");
		}
		www = new WWW(URL);
		_p_loading = true;
		StartCoroutine (GetWWW());
	}
	IEnumerator GetWWW(){
		while (www != null) {
			if (www != null && !string.IsNullOrEmpty(www.error))
			{
				Debug.Log(www.error);
				_p_loading = false;
				www = null;
				OnCountryLoaded(false);
			}
			else if (www != null && www.isDone && www.bytesDownloaded <= 0)
			{
				_p_loading = false;
				www = null;
				OnCountryLoaded(false);
			}
			else if (www != null && www.isDone)
			{
				OnWWWLoaded(www.text);
				_p_loading = false;
				www = null;
			}
			yield return null;
		}
	}

	List<string> GetCountriesFromGTM() {
		var countries = (new ParameterCustomizer()).p_interactiveAdCountries;
		var toReturn = new List<string>();
		// Splitting "ES,FR" gives two entries, but entries are not trimmed, so "ES, FR" yields "
		// FR", which never matches.
		var spl = countries.Split(',');
		if (spl != null && spl.Length > 0) {
			toReturn.AddRange(spl);
		}
		return toReturn;
	}
}
