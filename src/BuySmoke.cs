using UnityEngine;

// Shows how much tyre smoke is left (bought less used); a tap buys more.
public class BuySmoke : MonoBehaviour
{
	public UILabel label;

	void Start() { UpdateLabel(); }
	void OnEnable() { ToggleUnlockButton.OnInAppVerificationComplete += UpdateLabel; }
	void OnDisable() { ToggleUnlockButton.OnInAppVerificationComplete -= UpdateLabel; }

	public static int Remaining
	{
		get { return Mathf.Max(0, PlayerPrefsWrapper.GetInt("SMOKE", 0) - PlayerPrefsWrapper.GetInt("ConsumedSmoke", 0)); }
	}

	public void UpdateLabel()
	{
		if (label != null) label.text = Remaining.ToString();
	}

	void OnClick()
	{
		if (ToggleUnlockButton.Instance != null) ToggleUnlockButton.Instance.OnSmokeBuy();
	}
}
