// Stand-in for the native iOS plugin's cloud types (ISN_Singleton, iCloudManager, iCloudData,
// ISN_Result): a cloud service that cannot be had here. Init succeeds; setString and
// requestDataForKey work on a key-value store kept in a file under persistentDataPath; a missing
// key arrives empty. Answers come in the next frame, as the platform's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>The iOS plugin's singleton: made on first use and kept across scenes, as the Android plugin's.</summary>
public abstract class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour
{
}

public class ISN_Result
{
    public bool IsSucceeded { get; }
    public bool IsFailed => !IsSucceeded;
    public string Error { get; }
    public ISN_Result(bool success, string error = null) { IsSucceeded = success; Error = error; }
}

public class iCloudData
{
    public string key { get; }
    public string stringValue { get; }
    public bool IsEmpty => string.IsNullOrEmpty(stringValue);
    public iCloudData(string key, string value) { this.key = key; stringValue = value; }
}

public class iCloudManager : ISN_Singleton<iCloudManager>
{
    public static event Action<iCloudData> OnCloudDataReceivedAction;
    public static event Action<ISN_Result> OnCloudInitAction;
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    static string StorePath => Path.Combine(Application.persistentDataPath, "icloud.txt");

    static Dictionary<string, string> Load() =>
        File.Exists(StorePath) ? File.ReadAllLines(StorePath).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();

    public void init() => StartCoroutine(NextFrame(() => OnCloudInitAction?.Invoke(new ISN_Result(true))));

    public void setString(string key, string value)
    {
        var store = Load();
        store[key] = value;
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(StorePath, store.Select(p => p.Key + "=" + p.Value));
    }

    public void requestDataForKey(string key)
    {
        Load().TryGetValue(key, out string value);
        StartCoroutine(NextFrame(() => OnCloudDataReceivedAction?.Invoke(new iCloudData(key, value))));
    }

    IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }
}
