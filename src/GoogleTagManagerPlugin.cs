using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The game's remote settings. Until the container answers, the defaults shipped in
/// Resources/GoogleTagManagerDefaults hold every value.
/// </summary>
public class GoogleTagManagerPlugin : SingletonPerScene<GoogleTagManagerPlugin>
{
	public string m_defaultsResource = "GoogleTagManagerDefaults";

	private JSONNode m_values;

	private JSONNode Values
	{
		get
		{
			if (m_values == null)
			{
				TextAsset defaults = Resources.Load<TextAsset>(m_defaultsResource);
				m_values = defaults != null ? JSON.Parse(defaults.text) : new JSONClass();
			}
			return m_values;
		}
	}

	/// <summary>
	/// A key that the settings lack throws KeyNotFoundException, unless throwIfMissing is false;
	/// then it reads as an empty string.
	/// </summary>
	public string GetString(string key, bool throwIfMissing = true)
	{
		JSONNode node = Values[key];
		if (node == null)
		{
			if (throwIfMissing)
			{
				throw new KeyNotFoundException("No remote setting " + key);
			}
			return string.Empty;
		}
		return node.Value;
	}

	public float GetFloat(string key)
	{
		return float.Parse(GetString(key), CultureInfo.InvariantCulture);
	}

	public int GetInt(string key)
	{
		return int.Parse(GetString(key), CultureInfo.InvariantCulture);
	}
}
