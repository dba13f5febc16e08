/*
 * Demo component that starts an analytics session with the inspector's API key and shows three
 * buttons: log a plain event, log an event with two key/value parameters, or set gender. Each
 * press appends a note to the text mesh, and the session ends when the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Flurry = FlurryUnityWP8.Manager;
using FlurryParameters = FlurryUnityWP8.EventParameters;

public class FlurryExample : MonoBehaviour {

	public TextMesh outputTextMesh;
	public string apiKey;

	/// <summary>
	/// Built once in Start and reused on every press of the second button.
	/// </summary>
	List<FlurryParameters> eventsParameters;

	void Start() {

		eventsParameters = new List<FlurryParameters>();
		eventsParameters.Add(new FlurryParameters("test event 1", "test event 1 value"));
		eventsParameters.Add(new FlurryParameters("test event 2", "test event 2 value"));

		Flurry.StartSession (apiKey);
	}

	void OnGUI() {
        // Do GUI code here
        if ( GUI.Button( new Rect( Screen.width / 2 - 100, 10, 200, 100 ), "Log Event" ) )
        {
			Flurry.LogEvent("Test Unity WP8 Event");
			outputTextMesh.text += "\nTest Event";
		}
		if ( GUI.Button( new Rect( Screen.width / 2 - 100, 120, 200, 100 ), "Log Events" ) )
		{
			Flurry.LogEvent("Log event whit parameters", eventsParameters);
			outputTextMesh.text += "\nEvent whit parameters";
		}
		if ( GUI.Button( new Rect( Screen.width / 2 - 100, 240, 200, 100 ), "Set Grender" ) )
		{
			Flurry.SetGrender("male");
			outputTextMesh.text += "\nSetGrender - male";
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	void OnDestroy()
	{
		Flurry.EndSession ();
	}
}
