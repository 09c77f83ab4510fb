using UnityEngine;

// Buying a drift club: buyInProgress stays set from the tap until the server has verified the purchases.
public class CreateClub : MonoBehaviour
{
	public static bool buyInProgress;

	void OnBuy()
	{
		if (buyInProgress || ToggleUnlockButton.Instance == null) return;
		buyInProgress = true;
		ToggleUnlockButton.Instance.OnClubBuy();
	}
}
