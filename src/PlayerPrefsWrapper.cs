// The game's single door to the saved preferences; DataType names the kind of value a key holds.
public static class PlayerPrefsWrapper
{
	/// <summary>
	/// NaT comes first, so it is the default value of a DataType.
	/// </summary>
	public enum DataType
	{
		NaT,
		IntType,
		FloatType,
		StringType,
	}

	/// <summary>
	/// Each getter passes straight through to Unity's PlayerPrefs and returns defaultValue when the
	/// key is absent.
	/// </summary>
	public static int GetInt(string key, int defaultValue = 0)
	{
		return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		return UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return UnityEngine.PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		UnityEngine.PlayerPrefs.SetInt(key, value);
	}

	public static void SetFloat(string key, float value)
	{
		UnityEngine.PlayerPrefs.SetFloat(key, value);
	}

	/// <summary>
	/// A null value is stored as an empty string, so a later GetString returns "" rather than its
	/// default.
	/// </summary>
	public static void SetString(string key, string value)
	{
		UnityEngine.PlayerPrefs.SetString(key, value ?? string.Empty);
	}

	public static bool HasKey(string key)
	{
		return UnityEngine.PlayerPrefs.HasKey(key);
	}

	/// <summary>
	/// Writes pending changes to disk now instead of waiting for Unity's save on quit.
	/// </summary>
	public static void Save()
	{
		UnityEngine.PlayerPrefs.Save();
	}
}
