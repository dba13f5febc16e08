/*
 * On release, sets the rate-prompt show count to 9999 and opens the store listing.
 */
using UnityEngine;

public class RateMeClickedButton : GUIBase
{
    public override void OnClickEnded()
    {
        PlayerPrefs.SetInt("_ratedShowTimes", 9999);
        Application.OpenURL("market://details?id=com.telrenex.followtheline2");
    }
}
