/*
 * A GUI button whose click release tells the scene's GameManager that the language was clicked.
 */
using UnityEngine;

public class LanguageButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.LanguageClicked();
    }
}
