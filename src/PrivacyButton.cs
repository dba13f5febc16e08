/*
 * Opens the privacy policy page in a browser when a click ends.
 */
using UnityEngine;

public class PrivacyButton : GUIBase
{
    public override void OnClickEnded()
    {
        Application.OpenURL("http://www.telrenex.com/policy/privacy.html");
    }
}
