using UnityEngine;

// The flag standing in the garage: shows the country of the player's plate.
public class GarageFlag : MonoBehaviour
{
	public string shownFlag;

	void Start()
	{
		if (string.IsNullOrEmpty(shownFlag)) ChangeFlagTo(FlagAnimation.PlayerCountry());
	}

	public void ChangeFlagTo(string countryCode)
	{
		if (string.IsNullOrEmpty(countryCode)) countryCode = ConfigFile.defaultFlag;
		shownFlag = countryCode;
		FlagAnimation.Apply(gameObject, FlagTexture(countryCode));
	}

	static string FlagTexture(string c) { return FlagAnimation.FlagTexture(c); }
}
