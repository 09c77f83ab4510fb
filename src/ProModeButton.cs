/*
 * Lets the master client toggle the room's "proMode" custom property. A click flips isPro,
 * publishes it to the room and shows icon when on or icon_d when off. Awake registers the static
 * instance and hides every visual. When the master client changes, the visuals reappear only on
 * the new master. Joining a room destroys this object.
 */
using UnityEngine;
using System.Collections;

public class ProModeButton : MonoBehaviour
{
	public static ProModeButton instance = null;
	public UITextureDynamic icon;
	public UITextureDynamic icon_d;
	public UILabel label;

	public bool isPro = false;

	void Awake()
	{
		instance = this;
		icon.gameObject.SetActive(false);
		icon_d.gameObject.SetActive(false);
		if (label)
		{
			label.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
	}

	void OnClick()
	{
		// Clicks from non-master clients change nothing.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		isPro = !isPro;
		ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
		h["proMode"] = isPro;
		PhotonNetwork.room.SetCustomProperties(h, null, NetworkLobby.UseWebRooms);
		icon.gameObject.SetActive(isPro);
		icon_d.gameObject.SetActive(!isPro);
	}


	public void OnJoinedRoom()
	{
		Destroy(gameObject);
	}

	public void OnMasterClientSwitched(PhotonPlayer player)
	{
		if (!PhotonNetwork.isMasterClient)
		{
			icon.gameObject.SetActive(false);
			icon_d.gameObject.SetActive(false);
			label.gameObject.SetActive(false);
		}
		else
		{
			icon.gameObject.SetActive(isPro);
			icon_d.gameObject.SetActive(!isPro);
			label.gameObject.SetActive(true);
		}
	}
}
