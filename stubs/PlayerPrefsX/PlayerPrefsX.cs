// Stand-in for the PlayerPrefsX helper: int and string arrays kept as one PlayerPrefs string
// under the same key.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>
    /// Arrays are stored as separator-joined text, not in PlayerPrefsX's own encoding, so values it
    /// saved don't read back here.
    /// </summary>
    const char Separator = '\u001f';

    public static bool SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(Separator.ToString(), intArray));
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key, "");
        return s.Length == 0 ? new int[0] : s.Split(Separator).Select(int.Parse).ToArray();
    }

    public static bool SetStringArray(string key, string[] stringArray)
    {
        if (stringArray.Any(v => v.IndexOf(Separator) >= 0))
            throw new ArgumentException("a string holds the separator", nameof(stringArray));
        PlayerPrefs.SetString(key, stringArray.Length + ":" + string.Join(Separator.ToString(), stringArray));
        return true;
    }

    public static string[] GetStringArray(string key)
    {
        string s = PlayerPrefs.GetString(key, "");
        int colon = s.IndexOf(':');
        if (colon < 0 || s.Substring(0, colon) == "0") return new string[0];
        return s.Substring(colon + 1).Split(Separator);
    }
}
