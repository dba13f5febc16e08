/*
 * A base behaviour with empty virtual Awake, OnEnable and OnDisable for subclasses to override.
 */
using UnityEngine;

public class TweenBase : MonoBehaviour
{
    public virtual void Awake()
    {
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }
}
