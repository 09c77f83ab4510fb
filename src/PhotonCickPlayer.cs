using UnityEngine;

// Kick button on a room's player row: only the master client sees it, never on its own row, and a click removes that player.
public class PhotonCickPlayer : MonoBehaviour
{
	PhotonPlayerInformation info;

	public void Set(PhotonPlayerInformation playerInfo)
	{
		info = playerInfo;
		gameObject.SetActive(PhotonNetwork.isMasterClient && info.player != null && info.player != PhotonNetwork.player);
	}

	void OnClick()
	{
		if (info == null || info.player == null || !PhotonNetwork.isMasterClient || info.player == PhotonNetwork.player) return;
		PhotonNetwork.CloseConnection(info.player);
	}
}
