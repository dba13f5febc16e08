/*
 * Creates the analytics prefab only when no GoogleAnalyticsV4 instance exists yet.
 */
using UnityEngine;

public class SingletonInitializer : MonoBehaviour
{
    public GameObject gaPrefab;

    private void Awake()
    {
        if (GoogleAnalyticsV4.instance == null)
        {
            Instantiate(gaPrefab);
        }
    }
}
