/*
 * When a click ends, tells the scene's GameManager that the rate prompt was closed.
 */
using UnityEngine;

public class RateCloseButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.RateMeClosed();
    }
}
