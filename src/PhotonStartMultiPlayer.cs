/*
 * Runs the Multiplayer menu button. Start disconnects from Photon. OnClick checks the internet,
 * the stored AllowMultiplayer flag and the social sign-in. It then names the Photon player, stores
 * NetworkLobby.version on it, switches to photon_multiplayer_menu and presses
 * PhotonShowAllRoomsButton to connect. When multiplayer is flagged unsupported, the warning's OK
 * calls OnlineWarningOKPressed, which repeats the steps from the sign-in check on.
 */
using UnityEngine;

public class PhotonStartMultiPlayer : MonoBehaviour {
	string game_menu = "multiplayer_physicalServers";

	// Use this for initialization
	void Start () {
		PhotonNetwork.Disconnect();
	}
	
	// Called when player clicks "Multiplayer" button. on player
	public void OnClick()
	{
		if (!NetworkChecker.CheckInternetConnection())
		{
			GuiManager.ShowFriendsAreNotAvailableInOffline();
			return;
		}

		// A missing key counts as allowed (1); only 0 shows the warning, naming
		// OnlineWarningOKPressed as its callback.
		int allowMultiplayer = EncryptedPlayerPrefs.GetInt("AllowMultiplayer", 1);
		
		if (allowMultiplayer == 0)
		{
			GuiManager.ShowMultiplayerNotSupported(gameObject, "OnlineWarningOKPressed");
			return;
		}

		// The sign-in check is skipped while ConfigFile.iOSUnderReview is set.
		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview)
		{
			NetworkChecker.Instance.AskSignIn();

			return;
		}


		CameraRotate cam = CameraRotate.instance;
		if(cam!= null)
			cam.DisableGUI();
		// With no saved name, the player becomes "guest" plus a number from 0 to 998.
		var playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + Random.Range(0, 999));
		PhotonNetwork.playerName = playerName;
		PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;

		GuiManager.ClearGui();

		AdManager.ShowPlayGameAd();

		PlayerPrefsWrapper.SetString("gameType","multiplayer");
		
		GuiManager.SetGui("photon_multiplayer_menu",string.Empty);
		if(CameraRotate.instance != null)
			CameraRotate.instance.DisableRotating = 1000;
		var showRooms = FindObjectOfType(typeof(PhotonShowAllRoomsButton)) as PhotonShowAllRoomsButton;
		// A PhotonShowAllRoomsButton must exist in the scene; OnPress(true) starts its connect
		// coroutine.
		showRooms.OnPress(true);
		showRooms.SendMessage("Activate");
		NetworkLobby.guiState = "PhotonStartMultiPlayer";
	}

	
	void OnlineWarningOKPressed()
	{
		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview)
		{
			NetworkChecker.Instance.AskSignIn();

			return;
		}

		CameraRotate cam = CameraRotate.instance;
		if(cam != null)
			cam.DisableGUI();
		var playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + Random.Range(0, 999));
		PhotonNetwork.playerName = playerName;
		PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
		
		GuiManager.ClearGui();
			
		AdManager.ShowPlayGameAd();
			
		PlayerPrefsWrapper.SetString("gameType","multiplayer");
			
		GuiManager.SetGui("photon_multiplayer_menu",string.Empty);
		if(CameraRotate.instance != null)
			CameraRotate.instance.DisableRotating = 1000;
		var showRooms = FindObjectOfType(typeof(PhotonShowAllRoomsButton)) as PhotonShowAllRoomsButton;
		showRooms.OnPress(true);
		showRooms.SendMessage("Activate");
		NetworkLobby.guiState = "PhotonStartMultiPlayer";
	}

	void OnLogInSucceed(string name)
	{	
	}
}
