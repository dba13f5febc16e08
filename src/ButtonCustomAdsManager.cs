/*
 * Shows a cross-promotion button for the game that CustomAdsManager picked, or hides the button
 * when no ad can be shown. The icon is read from a file under persistentDataPath whose name
 * contains the chosen game name and "Icon". Any failure while finding or decoding that file hides
 * the button instead of throwing. A click opens the store page for that game and logs an analytics
 * event.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class ButtonCustomAdsManager : MonoBehaviour
{

    //Vars
    [SerializeField]
    private CustomAdsManager customAdsManager;
    [SerializeField]
    private SpriteRenderer icon;
    [SerializeField]
    private GameObject content;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {
        // The scene must contain a CustomAdsManager before this Awake runs, or the CanShowAds call
        // fails.
        customAdsManager = FindObjectOfType<CustomAdsManager>();
        if (customAdsManager.CanShowAds())
        {
            LoadButtonAds();
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Public so that CustomAdsManager.LoadButtonAdsAfterDownload can refresh this button once the
    /// content has been downloaded after startup.
    /// </summary>
    public void LoadButtonAds()
    {
        if (customAdsManager.CanShowAds())
        {
            SetIcon();

        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void SetIcon()
    {
        try
        {
            // The path is persistentDataPath plus the content key from its first '/' onward, the
            // same mapping that CustomAdsManager uses to check that the downloads exist.
            string iconPath = Application.persistentDataPath + customAdsManager.contentList.Find(item => item.Key.Contains(customAdsManager.ButtonAdsGameName) && item.Key.Contains("Icon")).
                    Key.Substring(customAdsManager.contentList.Find(item => item.Key.Contains(customAdsManager.ButtonAdsGameName)).Key.IndexOf('/'));
            // The 4x4 size is only a placeholder, because LoadImage resizes the texture to match
            // the decoded image.
            Texture2D iconTex = new Texture2D(4, 4, TextureFormat.RGB24, false);
            iconTex.LoadImage(File.ReadAllBytes(iconPath));
            icon.material.SetTexture("_ImageTex", iconTex);
            content.SetActive(true);
        }
        catch (System.Exception)
        {
            // A missing key (Find returns null), a missing file or an undecodable image all end up
            // here, and the whole button is hidden.
            gameObject.SetActive(false);
        }
        
        
    }

    public void OnButtonAdsClick()
    {
        Application.OpenURL("market://details?id=" + customAdsManager.GetButtonGameId());
        GoogleAnalyticsV4.instance.LogEvent("CrossPlatformAds", "ButtonAdsClicked", customAdsManager.ButtonAdsGameName, 1);
    }
}
