using UnityEngine;

/// <summary>
/// The player's settings on this device, kept in PlayerPrefs.
/// </summary>
public static class LocalSettings
{
	public static bool DisplayConsole { get { return GetBool("DisplayConsole", false); } set { SetBool("DisplayConsole", value); } }
	public static bool CanRateUs { get { return GetBool("CanRateUs", true); } set { SetBool("CanRateUs", value); } }
	public static bool CanDisplayAdvisor { get { return GetBool("CanDisplayAdvisor", true); } set { SetBool("CanDisplayAdvisor", value); } }
	/// <summary>
	/// Music on or off: the volume of all the game's sound, applied when set and at start-up (GameManager).
	/// </summary>
	public static bool MusicStatus { get { return GetBool("MusicStatus", true); } set { SetBool("MusicStatus", value); AudioListener.volume = value ? 1 : 0; } }

	public static int Logins { get { return GetInt("Logins", 0); } set { SetInt("Logins", value); } }
	public static int LatestNewsId { get { return GetInt("LatestNewsId", 0); } set { SetInt("LatestNewsId", value); } }

	private static bool GetBool(string key, bool defaultValue)
	{
		return GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	private static void SetBool(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}

	private static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefsEx.GetInt("LocalSettings." + key, defaultValue);
	}

	private static void SetInt(string key, int value)
	{
		PlayerPrefsEx.SetInt("LocalSettings." + key, value);
	}
}

/// <summary>
/// PlayerPrefs, plus [Serializable] data stored as JSON.
/// </summary>
public static class PlayerPrefsEx
{
	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void Serialize<T>(string key, T value)
	{
		PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
	}

	/// <summary>
	/// A key never stored answers a new T.
	/// </summary>
	public static T Deserialize<T>(string key)
	{
		return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key, "{}"));
	}
}
