using UnityEngine;

// A waving flag on a car or driver: FixFlag shows the player's country on it (the set country, else the car's plate
// country, else the profile country, else the default flag).
public class FlagAnimation : MonoBehaviour
{
	public string country;

	public static string PlayerCountry()
	{
		string c = PlayerPrefsWrapper.GetString("car_CountryCode");
		if (string.IsNullOrEmpty(c)) c = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
		return c;
	}

	public static string FlagTexture(string countryCode)
	{
		return TexturesReplacerListData.GetAlternativeTextureName("theme1/HD/flags/flag_" + countryCode.ToLowerInvariant());
	}

	public void FixFlag()
	{
		string c = string.IsNullOrEmpty(country) ? PlayerCountry() : country;
		Apply(gameObject, FlagTexture(c));
		if (animation != null) animation.Play();
	}

	public static void Apply(GameObject go, string texture)
	{
		Texture2D tex = Resources.Load(texture, typeof(Texture2D)) as Texture2D;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
		{
			if (r.material == null) r.material = new Material(Shader.Find("Mobile/Diffuse"));
			r.material.mainTexture = tex;
		}
	}
}
