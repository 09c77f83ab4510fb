/*
 * Start/Ready button of the Photon room screen. It starts hidden and unclickable. When the room is
 * joined and the master reports the game as started, the client jumps straight into the level.
 * Otherwise the button appears with its Start child for the master and its Ready child for
 * everyone else. A press loads the saved track, or the first listed one, and hides the button and
 * the garage button. On a master switch the children are refreshed, and a new local master that is
 * already ready moves NetworkLobby to DoStartGame.
 */
using UnityEngine;

public class PhotonStart : MonoBehaviour {
	Manager m;
	// Use this for initialization
	void Start () {
		Debug.Log("<color=green>--Start PhotonStart----</color> ");
		collider.enabled=false;
		GetComponentInChildren<UITextureDynamic>().enabled = false;
		GetComponentInChildren<UILabel>().enabled = false;

		// Level prefix 0 is set on both PhotonNetwork and NetworkLobby's view.
		PhotonNetwork.SetLevelPrefix(0);
		NetworkLobby.Instance.photonView.prefix = 0;
	}

	// Update is called once per frame
	void Update () {
	}

	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			if(ProModeButton.instance != null)
			{
				ProModeButton.instance.gameObject.SetActive(false);
			}

			string selTrack = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);

			if(string.IsNullOrEmpty(selTrack))
			{
				var tracks = TrackListData.Instance;

				if(tracks)
				{
					// With no saved track the first listed track is used; without TrackListData,
					// selTrack stays empty.
					selTrack = tracks.tracks[0].name;
				}
			}

			LoadPhotonLevelCommand.Load(selTrack);

			GameObject garage = GameObject.Find("garageButton");
			if(garage)
				garage.SetActiveRecursively(false);
			collider.enabled=false;
			GetComponentInChildren<UITextureDynamic>().enabled = false;
			GetComponentInChildren<UILabel>().enabled = false;
		}
	}

	public void OnJoinedRoom(){
		Debug.Log("<color=green>--PhotonStart : OnJoinedRoom----</color> ");



		// Defaults the master's "gameStarted" to false so the cast below is always on a bool.
		if(!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted" ))
		{
			PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
		}
		if((bool)PhotonNetwork.masterClient.customProperties["gameStarted" ])
		{
			PhotonNetwork.SetLevelPrefix(0);
			PhotonNetwork.player.customProperties["gameStarted"] = true;
			string track = (string)PhotonNetwork.room.customProperties["gameTrack"];
			// Joining a game that has already started starts the level load at once, passing the
			// current PhotonNetwork.time.
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(track,1,(float)PhotonNetwork.time));
		}
		else
		{
			collider.enabled=true;
			GetComponentInChildren<UITextureDynamic>().enabled = true;
			GetComponentInChildren<UILabel>().enabled = true;
			if(PhotonNetwork.isMasterClient){
				utiles.enableChildrenByName(transform ,false, "Ready");
				utiles.enableChildrenByName(transform ,true, "Start");
			}else{
				utiles.enableChildrenByName(transform ,false, "Start");
				utiles.enableChildrenByName(transform ,true, "Ready");
			}
		}

	}

	public void OnMasterClientSwitched(PhotonPlayer player) {
		Debug.Log("<color=green>--PhotonStart : OnMasterClientSwitched----</color> ");

		// Any running start countdown is hidden when the master changes.
		ServerCountStart startCount = GameObject.FindObjectOfType(typeof(ServerCountStart)) as ServerCountStart;
		if(startCount != null){
			startCount.Hide();
		}
		GuiManager guiManager = GameObject.FindObjectOfType(typeof(GuiManager)) as GuiManager;
		if(player == PhotonNetwork.player){
			if(!player.customProperties.ContainsKey("readyToStart"))
			{
				player.customProperties["readyToStart"] = false;
			
			}

			bool readyToStart = (bool)player.customProperties[ "readyToStart" ];
			// if player that left was master and we are ready to start game -> start
			if(readyToStart )
			{
				NetworkLobby.Instance.NextState("DoStartGame");
			}
		}else{
		}
		// After a switch, the Start or Ready child is recomputed for the new roles.
		if(PhotonNetwork.isMasterClient){
			utiles.enableChildrenByName(transform ,false, "Ready");
			utiles.enableChildrenByName(transform ,true, "Start");
		}else{
			utiles.enableChildrenByName(transform ,false, "Start");
			utiles.enableChildrenByName(transform ,true, "Ready");
		}
	}
}
