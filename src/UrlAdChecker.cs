/*
 * Singleton that survives scene loads and asks a fixed URL whether ads are allowed.
 * DoRequestRespectingTime starts a request at most once per 60 seconds, and only while no request
 * is running and ads are not yet allowed. Update polls the pending response each frame and sets
 * p_AdAllowed when the body equals a fixed string.
 */
using UnityEngine;
using System;

public class UrlAdChecker : MonoBehaviour {

	public static UrlAdChecker Instance = null;
	private WWW www;
	private const string AD_ALLOW_URL = "http://www.adgate.example/followtheline/geometryracenew";
	private bool _p_AdAllowed = false;
	public bool p_AdAllowed {
		get {
			return _p_AdAllowed;
		} private set {
			_p_AdAllowed = value;
		}
	}
	private bool _p_loading = false;
	public bool p_loading {
		get {
			return _p_loading;
		} private set {
			_p_loading = value;
		}
	}
	private long hour = 60;//segundos

	void Awake(){
		if(Instance != null){
			Debug.Log("Remove Duplicated Singleton "+name);
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;
		p_loading = _p_AdAllowed = false;
		// Clearing the stored time makes the next check read 0 ticks, so the elapsed time is huge
		// and the first request after launch goes out at once.
		PlayerPrefs.DeleteKey("_requestAdsTime");
	}

	void Update () {
		if (www != null && !string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			_p_loading = false;
			www = null;
		}
		else if (www != null && www.isDone && www.bytesDownloaded <= 0)
		{
			_p_loading = false;
			www = null;
		}
		else if (www != null && www.isDone)
		{
			_p_AdAllowed = www.text.Equals("1234");
			_p_loading = false;
			www = null;
		}
	}

	private void DoRequest()
	{
		if (_p_loading)
		{
			Debug.LogWarning("Already loading the result");
		}
		www = new WWW(AD_ALLOW_URL);
		_p_loading = true;
		PlayerPrefs.SetString("_requestAdsTime",System.DateTime.UtcNow.Ticks + "");
	}

	public void DoRequestRespectingTime() {
		long thisOne = DateTime.UtcNow.Ticks;
		long other = long.Parse(PlayerPrefs.GetString("_requestAdsTime","0"));
		var elapsed = new System.TimeSpan(thisOne - other);
		if(elapsed.TotalSeconds > hour && !_p_loading && !_p_AdAllowed){
			DoRequest();
		}
	}
}
