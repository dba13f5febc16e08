/*
 * A GUI button whose click release tells the scene's GameManager that the like-me panel closed.
 */
using UnityEngine;

public class LikeMeCloseButton : GUIBase 
{
    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.LikeMeClosed();
    }
}
