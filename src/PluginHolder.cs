/*
 * Keeps one persistent holder alive across scene loads and makes sure the game scene is loaded. A
 * static flag makes later copies destroy themselves in Awake before they spawn anything.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PluginHolder : MonoBehaviour
{
    private static bool onScene = false;
    public Transform[] prefabsToInit;
    private CustomAdsManager customAdsManager;
    private AsyncOperation async;

    private float time;

    void Awake()
    {
        time = 0f;
        if (onScene)
        {
            Destroy(gameObject);
            return;
        }
        onScene = true;

        // Only the first holder reaches this loop, so each prefab exists once, parented here and
        // kept along with the holder.
        foreach (Transform prefab in prefabsToInit)
        {
            Transform go = Instantiate(prefab);
            go.SetParent(transform);

        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Loads "GameScene" when starting from any other scene.
        if (!SceneManager.GetActiveScene().name.Equals("GameScene"))
        {
            SceneManager.LoadScene("GameScene");
        }
    }
}
