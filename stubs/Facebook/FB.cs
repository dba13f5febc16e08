// Stand-in for the Facebook Unity SDK (FB, FBResult, Facebook's delegates): a sign-in and sharing
// service that cannot be had here. Init calls back; Login signs in and calls back with no error;
// Feed logs what is posted and calls back.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
    public string Error { get; internal set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    /// <summary>The posts made, for the host and tests.</summary>
    public static readonly List<string> Posts = new List<string>();

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null)
    {
        IsInitialized = true;
        onInitComplete?.Invoke();
    }

    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        IsLoggedIn = true;
        callback?.Invoke(new FBResult());
    }

    public static void Logout() => IsLoggedIn = false;

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
        Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
    {
        string post = linkName + ": " + linkCaption + " (" + link + ")";
        Posts.Add(post);
        Debug.Log("Facebook feed: " + post);
        callback?.Invoke(new FBResult());
    }
}
