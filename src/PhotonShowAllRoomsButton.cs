/*
 * Connects to Photon and opens the hosts list. OnPress and ForcePress reset the retry count and
 * start the connect coroutine. It leaves any current room, waits for the best-region search,
 * connects, and waits first for a connection and then for JoinedLobby. Finally it marks the game
 * type as multiplayer and pushes the photon_multiplayer_hosts screen.
 */
using UnityEngine;
using System.Collections;

public class PhotonShowAllRoomsButton : MonoBehaviour {
	#region PUBLIC_FIELDS

	public UILabel regionPingLabel;
	
	/// <summary>
	/// Set in Awake, so it points at the most recently awakened button.
	/// </summary>
	public static PhotonShowAllRoomsButton Instance;

	#endregion

	#region PRIVATE_FIELDS

	private Manager m;
	private GuiManager gui;
	private bool pressed;
	private PhotonPingManager pingManager;
	private int retriesCount;

	#endregion

	#region UNITY_CALLBACKS

	private void Awake()
	{
		Instance = this;
	}

	private void Start () 
	{
	
	}

	private void OnDestroy()
	{
	}

	#endregion

	#region PRIVATE_METHODS

	public void OnPress(bool isPressed) 
	{
		if(isPressed)
		{
			retriesCount = 0;

			this.StartCoroutine("connect");
		}
	}

	public void ForcePress()
	{
		retriesCount = 0;

		this.StartCoroutine("connect");
	}

	private IEnumerator connect()
	{
		this.retriesCount++;

		// Each start adds one retry, so the 16th start gives up with "Unable to connect." and
		// resets the count.
		if (this.retriesCount > 15)
		{
			this.retriesCount = 0;

			GuiManager.DestroyLastProgress();

			GuiManager.ShowCustomLabelMesasge("Unable to connect.", Color.red);

			yield break;
		}

		if (PhotonNetwork.inRoom)
		{
			// The players screen is destroyed before the room is left.
			var go = GameObject.Find("photon_multiplayer_players");
			DestroyImmediate(go, true);
			PhotonNetwork.LeaveRoom();
		}

		this.pressed = true;

		while (NetworkLobby.FindingBestRegion) yield return null;

		NetworkLobby.Connect();

		while (!PhotonNetwork.connected)
		{
			yield return new WaitForSeconds(1);

			Debug.Log("wait connection PhotonNetwork.connectionStateDetailed  is " + PhotonNetwork.connectionStateDetailed);

			// When NetworkLobby.RequireConnection returns true, this run ends and a fresh one
			// starts, counting as another retry.
			if (NetworkLobby.RequireConnection())
			{
				GuiManager.DestroyLastProgress();

				this.StartCoroutine("connect");

				yield break;
			}
		}

		while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
		{
			yield return new WaitForSeconds(1);

			Debug.Log("wait JoinedLobby PhotonNetwork.connectionStateDetailed  is " + PhotonNetwork.connectionStateDetailed);

			if (NetworkLobby.RequireConnection())
			{
				GuiManager.DestroyLastProgress();

				this.StartCoroutine("connect");

				yield break;
			}
		}

		GuiManager.DestroyLastProgress();

		PlayerPrefsWrapper.SetString("gameType", "multiplayer"); 

		GuiManager.PushGui("photon_multiplayer_hosts","photon_multiplayer_menu");

	}

	private void OnJoinedRoom()
	{
		UIClickParentLocker.clearClick(this);
	}

	#endregion
}
