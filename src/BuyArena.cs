using UnityEngine;

// Buys the soccer arena; once the server has verified the purchase, whoever waits on OnBuyArenaCallback goes on.
public class BuyArena : MonoBehaviour
{
	public delegate void _OnBuyArena();
	public static _OnBuyArena OnBuyArenaCallback;

	void OnClick()
	{
		if (ToggleUnlockButton.Instance == null) return;
		ToggleUnlockButton.OnInAppVerificationComplete -= OnVerified;
		ToggleUnlockButton.OnInAppVerificationComplete += OnVerified;
		ToggleUnlockButton.Instance.OnArenaBuy(InAppProducts.SoccerArenaInApp);
	}

	void OnDestroy() { ToggleUnlockButton.OnInAppVerificationComplete -= OnVerified; }

	void OnVerified()
	{
		if (!ToggleUnlockButton.SoccerArena) return;
		ToggleUnlockButton.OnInAppVerificationComplete -= OnVerified;
		if (OnBuyArenaCallback != null) OnBuyArenaCallback();
	}
}
