using UnityEngine;

// The helmet shop: each helmet shows its lock until bought; a tap wears an owned helmet or buys a locked one.
public class AvatarMarket : MonoBehaviour
{
	public static AvatarMarket instance;
	public string[] helmets = new string[0];
	public GameObject[] lockIcons = new GameObject[0];

	void Awake() { instance = this; }
	void OnDestroy() { if (instance == this) instance = null; }
	void OnEnable() { UpdateMarket(); }

	public static bool Owned(string helmet)
	{
		return helmet == "standardhelmet" || PlayerPrefsWrapper.GetString(helmet + "_locked_status", "true") == "false";
	}

	public void UpdateMarket()
	{
		for (int i = 0; i < helmets.Length && i < lockIcons.Length; i++)
			if (lockIcons[i] != null) lockIcons[i].SetActive(!Owned(helmets[i]));
	}

	public void Select(int index)
	{
		if (index < 0 || index >= helmets.Length) return;
		string helmet = helmets[index];
		if (Owned(helmet)) PlayerPrefsWrapper.SetString("driver_helmet_texture", helmet);
		else if (ToggleUnlockButton.Instance != null) ToggleUnlockButton.Instance.OnHelmetBuy(helmet);
	}
}
