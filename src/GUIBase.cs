/*
 * Base for clickable GUI scripts; each of the four click callbacks does nothing unless a subclass
 * overrides it.
 */
using UnityEngine;

public class GUIBase : MonoBehaviour, IGUIClickable
{
    public virtual void OnClickBegan()
    {
    }

    public virtual void OnClickEnded()
    {
    }

    public virtual void OnClickCanceled()
    {
    }

    public virtual void OnClickResumed()
    {
    }
}
