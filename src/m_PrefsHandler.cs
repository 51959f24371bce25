using UnityEngine;

/// <summary>
/// The game's one way to its saved settings (character choices, waves): plain PlayerPrefs.
/// </summary>
public static class m_PrefsHandler {

	public static bool HasKey(string key){
		return PlayerPrefs.HasKey(key);
	}

	public static void SetInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
	}

	public static int GetInt(string key, int defaultValue){
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetString(string key, string value){
		PlayerPrefs.SetString(key, value);
	}

	public static string GetString(string key, string defaultValue){
		return PlayerPrefs.GetString(key, defaultValue);
	}
}
