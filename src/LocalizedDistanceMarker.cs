using UnityEngine;
using System;


/// <summary>
/// Fills a localized time-ago template from the shared table with score and writes it to the
/// TextMesh.
/// </summary>
public class LocalizedDistanceMarker : LangDetector
{


	public void SetTextAndScore(string id, string score)
	{
		GetComponent<TextMesh>().text= String.Format(TextForId(id), score);
	}

}
