/*
 * Waits for two asynchronous checks, whether an Android package is installed and whether the
 * country checker allows the ad, and then picks the next scene in Update. The interactive-ad scene
 * is chosen only when the ad has not been watched in this session, the package was never found,
 * and the country is allowed. Otherwise the FTL scene loads.
 */
using System.Collections;
using UnityEngine;

public class LoadingSceneManager : MonoBehaviour
{
	public string interactiveAdSceneName;
	public string FTLSceneName;
	public UrlCountryChecker countryChecker;
	bool racerInstalled;

	private bool isChecked;

	private bool isCountryChecked;

	private bool isCountryAllowed;

	public string appPackage = "com.company.example";
	
	private static bool analyticsInited = false;

	void Awake()
	{
		if (!analyticsInited)
		{
			analyticsInited = true;
		}
	}

	void Start()
	{
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult;			
		SA_Singleton<AndroidNativeUtility>.instance.CheckIsPackageInstalled(appPackage);	
		
		countryChecker.OnCountryLoaded += OnCountryCheckerResult;
		countryChecker.DoRequest ();
	}

	void Update()
	{
		if (isChecked && isCountryChecked)
		{
			string nextScene;
			// Once the package is found, the flag stays saved, so later launches skip the ad even
			// after the package is removed.
			bool wasInstalled = PlayerPrefs.GetInt ("WasInstalled-"+appPackage, 0)==1;
			if (!LoadingStaticVariable.wasInteractiveAdWatched && !wasInstalled && isCountryAllowed) 
			{
				nextScene = interactiveAdSceneName;
			} 
			else 
			{
				nextScene = FTLSceneName;
			}
			Application.LoadLevel(nextScene);
		}
	}

	private IEnumerator CheckFileAllowAd(float maxTime)
	{
		UrlAdChecker.Instance.DoRequestRespectingTime();
		// ugly way to wait until the WWW is prerendered
		yield return 0;

		var t = 0f;
		while (t <= 1f)
		{
			// t rises by elapsed unscaled time divided by maxTime. The loop ends after about
			// maxTime seconds, or at once when loading stops and t is set to 2.
			t += Time.unscaledDeltaTime / maxTime;
			if (!UrlAdChecker.Instance.p_loading)
			{
				t = 2f;
			}
			yield return 0;
		}
		// timer on time
		if (UrlAdChecker.Instance.p_AdAllowed)
		{
			isChecked = true;
		}
		else
		{
			Application.LoadLevel("GameScene");
		}
	}

	private void OnPackageCheckResult(AN_PackageCheckResult res) 	
	{
		if(res.IsSucceeded) 	
		{
			PlayerPrefs.SetInt ("WasInstalled-"+appPackage,1);
		}
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult;	
		// Set whether or not the check succeeded, so a failed check counts as not installed.
		isChecked = true;
	}

	private void OnCountryCheckerResult(bool result)
	{
		isCountryAllowed = result;
		countryChecker.OnCountryLoaded -= OnCountryCheckerResult;
		isCountryChecked = true;
	}
}


public static class LoadingStaticVariable
{
	public static bool wasInteractiveAdWatched = false;
}
