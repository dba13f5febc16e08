/*
 * A Unity demo screen that drives an Android ad object through immediate-mode GUI buttons and
 * shows its state and callbacks as text boxes. OnGUI creates the object on its first call, then
 * each frame draws buttons whose clicks call into it and boxes showing cached strings. The
 * listener callbacks overwrite those strings, so new text appears on the next GUI pass. Update
 * passes the Escape key to the ad object before quitting.
 */
using UnityEngine;
using UnityAndroid;

public class MobilecoreExample : MonoBehaviour, MobilecoreCallbackListener, MobilecoreOnAdUnitEventListener
{
	public const string DEV_HASH = "INSERT_YOU_DEV_HASH_HERE";

	private MobilecoreAndroid mMobilecoreAndroid;

	private string offerwallCallbackString = "-";
	private string isDirectToMarketReadyString = "-";
	private string isStickeeShowingString = "-";
	private string isStickeeShowingOffersString = "-";

	private string eventStringInterstitial = "-";
	private string eventStringStickeez = "-";
	private string eventStringDTM = "-";

	void OnGUI()
	{
		// Created on the first OnGUI pass so the buttons below never use a null reference; the age
		// range 20 to 40, gender and the three unit names are fixed at construction.
		if (mMobilecoreAndroid == null) 
		{
			MobilecoreUserProperties mle = new MobilecoreUserProperties();
			mle.setAgeRange(20, 40);
			mle.setGender(MobilecoreGender.MALE);
			mMobilecoreAndroid = new MobilecoreAndroid (DEV_HASH, 0, this.gameObject, mle, new string[] {
				"INTERSTITIAL",
				"DIRECT_TO_MARKET",
				"STICKEEZ"
			});

			mMobilecoreAndroid.SetAdUnitEventListener();
		}

		if(GUI.Button(new Rect(50, 50, 370, 100), "Show Interstitial"))
		{
			mMobilecoreAndroid.ShowInterstitial();
		}

		if(GUI.Button(new Rect(50, 200, 370, 100), "Direct To Market"))
		{
			mMobilecoreAndroid.DirectToMarket();
		}

		if(GUI.Button(new Rect(50, 360, 370, 100), "Is Direct To Market ready?"))
		{
			// Read only on click and cached as text, so the box shows "True" or "False" until the
			// next click.
			isDirectToMarketReadyString = mMobilecoreAndroid.IsDirectToMarketReady ().ToString();
		}
		GUI.Box(new Rect(450, 350, 150, 100), isDirectToMarketReadyString);

		GUI.Box(new Rect(450, 50, 150, 100), offerwallCallbackString);

		if(GUI.Button(new Rect(50, 800, 270, 100), "show Stickee"))
		{
			mMobilecoreAndroid.ShowStickee();
		}

		if(GUI.Button(new Rect(450, 800, 270, 100), "hide Stickee"))
		{
			mMobilecoreAndroid.HideStickee();
		}

		if(GUI.Button(new Rect(50, 500, 370, 100), "Is Stickee showing?"))
		{
			isStickeeShowingString = mMobilecoreAndroid.IsStickeeShowing().ToString();
		}
		GUI.Box(new Rect(450, 500, 150, 100), isStickeeShowingString);

		if(GUI.Button(new Rect(50, 650, 370, 100), "Is Stickee showing offers?"))
		{
			isStickeeShowingOffersString = mMobilecoreAndroid.IsStickeeShowingOffers().ToString();
		}
		GUI.Box(new Rect(450, 650, 150, 100), isStickeeShowingOffersString);

		GUI.Box(new Rect (450, 200, 250, 30), eventStringInterstitial);
		GUI.Box(new Rect (450, 240, 250, 30), eventStringStickeez);
		GUI.Box(new Rect (450, 280, 250, 30), eventStringDTM);
	}

	public void Update()
	{
		if (Input.GetKeyUp (KeyCode.Escape)) 
		{
			// A true result means the press was consumed and the app stays open; otherwise Escape
			// quits.
			if( mMobilecoreAndroid.OnBackPressed())
			{
				return;
			}
			Application.Quit();
		}
	}

	public void OnConfirmation(string responseString)
	{
		// Every response is shown in the box at (450, 50); only the three cases below are also
		// logged.
		offerwallCallbackString = responseString;
		switch (responseString) 
		{
		case "INTERSTITIAL_BACK":
			print ("OnConfirmation, CallbackEvent.INTERSTITIAL_BACK");
			break;

		case "INTERSTITIAL_NO_CONNECTION":
			print ("OnConfirmation, CallbackEvent.INTERSTITIAL_NO_CONNECTION");
			break;

		case "INTERSTITIAL_QUIT":
			print ("OnConfirmation, CallbackEvent.INTERSTITIAL_INTERSTITIAL_QUIT");
			break;
		}
	}

	public void OnInterstitialEvent( string eventName ) 
	{
		eventStringInterstitial = "OnInterstitialEvent_" + eventName;
	}

	public void OnStickeezEvent( string eventName ) 
	{
		eventStringStickeez = "OnStickeezEvent_" + eventName;

		// A ready stickee is shown at once, without waiting for the button.
		if(eventName.Equals("AD_UNIT_READY"))
		{
			mMobilecoreAndroid.ShowStickee ();
		}
	}

	public void OnDirectToMarketEvent( string eventName ) 
	{
		// The prefix tags the third event box, so "X" is shown as "OnDirectToMarketEvent_X".
		eventStringDTM = "OnDirectToMarketEvent_" + eventName;
	}
}
