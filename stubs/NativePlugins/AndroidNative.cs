// Stand-in for the native Android plugin's types (SA_Singleton, AndroidNotificationManager,
// AndroidNotificationBuilder, GooglePlayConnection, AndroidSocialGate, AndroidNativeUtility,
// AN_PackageCheckResult), for a device that is not here. Notifications are kept and logged; the
// id of the notification that launched the app comes from LAUNCH_NOTIFICATION_ID (-1 when unset).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_instance;
    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                DontDestroyOnLoad(s_instance.gameObject);
            }
            return s_instance;
        }
    }
    public static T instance => Instance;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
}

public class AndroidNotificationBuilder
{
    public int Id { get; }
    public string Title { get; }
    public string Message { get; }
    public int Time { get; }
    public AndroidNotificationBuilder(int id, string title, string message, int time) { Id = id; Title = title; Message = message; Time = time; }
    public void ShowIfAppIsForeground(bool show) { }
    public void SetIconName(string name) { }
    public void SetLargeIcon(string name) { }
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public event Action<int> OnNotificationIdLoaded;
    /// <summary>The notifications scheduled and not cancelled, for the host and tests.</summary>
    public readonly List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

    public void ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        Scheduled.Add(builder);
        Debug.Log("Notification scheduled: " + builder.Id + " in " + builder.Time + " s: " + builder.Title + " / " + builder.Message);
    }

    public void CancelAllLocalNotifications()
    {
        Scheduled.Clear();
        Debug.Log("Notifications cancelled");
    }

    public void LocadAppLaunchNotificationId() =>
        OnNotificationIdLoaded?.Invoke(int.TryParse(Environment.GetEnvironmentVariable("LAUNCH_NOTIFICATION_ID"), out int id) ? id : -1);
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string packageNamePattern = "") =>
        Debug.Log("Share intent (" + packageNamePattern + "): " + caption + ": " + message);
}

public class AN_PackageCheckResult
{
    public bool IsSucceeded;
}

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
    public static event Action<AN_PackageCheckResult> OnPackageCheckResult;

    /// <summary>No device here: no package is installed.</summary>
    public void CheckIsPackageInstalled(string packageName) =>
        OnPackageCheckResult?.Invoke(new AN_PackageCheckResult { IsSucceeded = false });
}
