using UnityEngine;

// The driver's suit: the body texture chosen in the garage, kept in prefs for the racer model.
public class DriverCustomizer : MonoBehaviour
{
	public const string DefaultBody = "standardsuit";

	public static string DriverBodyTexture
	{
		get { return PlayerPrefsWrapper.GetString("driver_body_texture", DefaultBody); }
		set { PlayerPrefsWrapper.SetString("driver_body_texture", string.IsNullOrEmpty(value) ? DefaultBody : value); }
	}

	void OnSelectItem(GameObject suit)
	{
		if (suit != null) DriverBodyTexture = suit.name;
	}
}
