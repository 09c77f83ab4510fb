using UnityEngine;

// Buying a drift club: buyInProgress is cleared once the server has verified the purchases.
public class CreateClub : MonoBehaviour
{
	public static bool buyInProgress;
}
