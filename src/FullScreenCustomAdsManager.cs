/*
 * Displays a downloaded full-screen promotion image for another game and handles its close and
 * click. LoadFullScreenAds either shows the image or, when CustomAdsManager says no ad can be
 * shown, hands the Escape key back to AdAdapter and destroys this object. While the ad is up,
 * Escape and the GameManager close event both lead to OnCloseAdsClick, and the score camera and
 * the character's colliders are disabled. Closing restores them and the AdAdapter Escape handler.
 * Clicking tries to launch the promoted app and falls back to its store page.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class FullScreenCustomAdsManager : MonoBehaviour
{
    #region PrivateVariables
    private CustomAdsManager customAdsManager;
    #endregion

    #region PublicVariables
    [SerializeField]
    private SpriteRenderer adsImage;
    [SerializeField]
    private PluginHolder pluginHolder;
    #endregion

    private void Awake()
    {
        // These handlers sit on static GameManager events, so OnDestroy has to remove them or the
        // events would keep calling a destroyed object.
        GameManager.OnCloseFullScreen += OnCloseAdsClick;
        GameManager.OnOpenCustomAds += StartGameOrStore;
    }

    private void OnDestroy()
    {
        GameManager.OnCloseFullScreen -= OnCloseAdsClick;
        GameManager.OnOpenCustomAds -= StartGameOrStore;
    }

    public void LoadFullScreenAds()
    {
        customAdsManager = FindObjectOfType<CustomAdsManager>();

        if (customAdsManager.CanShowAds())
        {
            SetImage();
        }
        else
        {
            FindObjectOfType<AdAdapter>().SubscribeEscape();
            DestroyImmediate(gameObject);
        }
    }

    void SetImage()
    {
        try
        {
            InputManager.OnEscapePressed += OnCloseAdsClick;

            // Finds the first content key naming this ad's game and FullScreen and keeps it from
            // its first slash onward, matching where PlayFabManager writes files: a key Ads/x.png
            // maps to persistentDataPath + /x.png. With no match, or no slash, this line throws
            // and the catch below hides the ad.
            var path = Application.persistentDataPath + customAdsManager.contentList.Find(item => item.Key.Contains(customAdsManager.FullScreenAdsGameName) && item.Key.Contains("FullScreen")).Key.Substring(customAdsManager.contentList.Find(item => item.Key.Contains(customAdsManager.FullScreenAdsGameName) && item.Key.Contains("FullScreen")).Key.IndexOf('/'));

            // The 4x4 size is only initial; LoadImage replaces the size and contents with those of
            // the file.
            Texture2D tex = new Texture2D(4, 4, TextureFormat.RGB24, false);
            tex.LoadImage(File.ReadAllBytes(path));

            // Crops the width by screen shape: a RatioFactor of 0 (9:16) keeps 74.6% of it and 1
            // (3:4) keeps all of it, and Mathf.Lerp clamps, so other shapes stay within those
            // bounds. A 1000-pixel-wide image on a 9:16 screen becomes 746 pixels wide.
            float spriteW = tex.width * Mathf.Lerp(0.746f, 1f, RatioFactor());
            float spriteH = tex.height;

            // centerX takes the crop from the middle: 1000 pixels cropped to 746 start at 127. The
            // full height is kept.
            float centerX = (tex.width - spriteW) / 2;
            float centerY = (tex.height - spriteH) / 2;
            Rect rect = new Rect(centerX, 0, spriteW, spriteH);

            Sprite mySprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));

            adsImage.sprite = mySprite;
            adsImage.GetComponent<GUIAdjuster>().enabled = true;
            adsImage.gameObject.AddComponent<BoxCollider2D>();

            Camera camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
            // The camera's own position in its local space has z 0, so this is the world point at
            // the top-right viewport corner at depth 0.
            Vector3 worldPoint = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.transform.InverseTransformPoint(camera.transform.position).z));

            // Scales so the sprite's half-width is 90% of worldPoint.x, the x of the right edge;
            // with the edge at 3 and a half-width of 2.5 the scale is 1.08.
            adsImage.transform.localScale = Vector3.one * (worldPoint.x * 0.9f / adsImage.sprite.bounds.extents.x);

            // The score camera and the character's colliders are turned back on in
            // OnCloseAdsClick.
            GameObject.FindWithTag("ScoreCamera").GetComponent<Camera>().enabled = false;
            foreach (Collider2D collider in SingletonPerScene<CharacterDot>.Instance.GetComponentsInChildren<Collider2D>(false))
            {
                collider.enabled = false;
            }

            gameObject.SetActive(true);
        }
        catch (Exception)
        {
            // Any failure above removes the Escape subscription and returns Escape to AdAdapter,
            // and the ad object is hidden.
            InputManager.OnEscapePressed -= OnCloseAdsClick;
            FindObjectOfType<AdAdapter>().SubscribeEscape();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the screen's short-to-long side ratio onto 0..1 between 9:16 and 3:4: 1080x1920 gives
    /// 0, 1260x1920 gives 0.5, 1536x2048 gives 1. Ratios outside that range give values below 0 or
    /// above 1.
    /// </summary>
    public static float RatioFactor()
    {
        float retVal = 0;
        float ratio = 0;
        float minRatio = 9f / 16f;
        float maxRatio = 3f / 4f;

        if (IsPortrait())
        {
            ratio = (float)Screen.width / (float)Screen.height;
        }
        else
        {
            ratio = (float)Screen.height / (float)Screen.width;
        }
        float ratioRange = maxRatio - minRatio;
        float refinedRatio = ratio - minRatio;
        retVal = refinedRatio / ratioRange;
        return retVal;
    }

    public static bool IsPortrait()
    {
        // A square screen counts as landscape; the ratio is 1 either way.
        return Screen.height > Screen.width;
    }

    public void StartGameOrStore()
    {
        GoogleAnalyticsV4.instance.LogEvent("CrossPlatformAds", "FullScreenAdsClicked", this.customAdsManager.FullScreenAdsGameName + "-OpenGame", 1L);

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager", new object[0]);
        AndroidJavaObject launchIntent = null;
        try
        {
            // Any exception from these Android calls, such as when the app is not installed, moves
            // on to opening its store page instead.
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", new object[]
            {
                this.customAdsManager.GetFullScreenGameId()
            });
            currentActivity.Call("startActivity", new object[]
            {
                launchIntent
            });
            GoogleAnalyticsV4.instance.LogEvent("CrossPlatformAds", "FullScreenAdsClicked", this.customAdsManager.FullScreenAdsGameName + "-OpenGame", 1L);
        }
        catch (Exception)
        {
            Application.OpenURL("market://details?id=" + this.customAdsManager.GetFullScreenGameId());
            GoogleAnalyticsV4.instance.LogEvent("CrossPlatformAds", "FullScreenAdsClicked", this.customAdsManager.FullScreenAdsGameName + "-OpenStore", 1L);
        }
        // Both paths close the ad afterwards.
        this.OnCloseAdsClick();
    }

    public void OnCloseAdsClick()
    {
        GoogleAnalyticsV4.instance.LogEvent("CrossPlatformAds", "FullScreenAdsClosed", this.customAdsManager.FullScreenAdsGameName + "-Closed", 1L);
        gameObject.SetActive(false);
        // Removing a handler that is not subscribed does nothing, so this also holds after the
        // catch path or a second close.
        InputManager.OnEscapePressed -= OnCloseAdsClick;
        FindObjectOfType<AdAdapter>().SubscribeEscape();
        GameObject.FindWithTag("ScoreCamera").GetComponent<Camera>().enabled = true;
        foreach (Collider2D collider in SingletonPerScene<CharacterDot>.Instance.GetComponentsInChildren<Collider2D>(false))
        {
            collider.enabled = true;
        }
    }
}
