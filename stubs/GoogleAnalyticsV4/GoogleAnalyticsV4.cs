// Stand-in for the Google Analytics v4 Unity plugin (GoogleAnalyticsV4, AppViewHitBuilder): an
// analytics service that cannot be had here. Its instance is set when its object wakes; every
// screen hit and event is printed as one log line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Debug.Log("Analytics event: category=" + eventCategory + " action=" + eventAction + " label=" + eventLabel + " value=" + value);

    public void LogScreen(AppViewHitBuilder builder) =>
        Debug.Log("Analytics screen: " + builder.m_screenName + builder.m_dimensions);

    public void DispatchHits() => Debug.Log("Analytics dispatch");
    public void StartSession() => Debug.Log("Analytics session start");
    public void StopSession() => Debug.Log("Analytics session stop");
}

public class AppViewHitBuilder
{
    internal string m_screenName;
    internal string m_dimensions = "";

    public AppViewHitBuilder SetScreenName(string screenName)
    {
        m_screenName = screenName;
        return this;
    }

    public AppViewHitBuilder SetCustomDimension(int index, string value)
    {
        m_dimensions += " dimension" + index + "=" + value;
        return this;
    }
}
