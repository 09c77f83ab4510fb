/*
 * Runs the soccer online button. Offline players go straight to a single-player soccer track. A
 * stored AllowMultiplayer value of 0 shows a warning whose OK leads to the same sign-in check.
 * After that, Load asks for a session token, and the token callback starts QuickPlay. QuickPlay
 * follows the join, retry and host sequence of the quick-play component, but only for Soccer
 * rooms, and hosts on the SoccerDrift track. QuickPlay and CreateRoom both restart themselves when
 * NetworkLobby.RequireConnection reports true during the connect wait. connectionTryCount, reset
 * in TakeTheToken, sets the filter and the retry limits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using ExitGames.Client.Photon;
using LitJson;
using P31RestKit;

public class MultiplayerSoccerPlay : MonoBehaviour {
	
	private Manager m;
	private GuiManager gui;
	private bool pressed=false;
	private string quickRoomName;
	private bool quickRoomJoined=false;
	private int connectionTryCount=0;
	private TokenReply tokenReply;
	private bool tryingQuickPlay=false;

	// Use this for initialization
	void Start () {
		
	}

	public void OnClick()
	{
        if (!NetworkChecker.CheckInternetConnection())
        {
            GoSoloMode();

        }
        else
        {
            // The default of 1 means a missing value allows online play. Only 0 shows the warning,
            // whose OK button calls OnlineWarningOKPressed on this object by name.
            int allowBuy = EncryptedPlayerPrefs.GetInt("AllowMultiplayer", 1);
            if (allowBuy == 0)
            {
                GuiManager.ShowMultiplayerNotSupported(this.gameObject, "OnlineWarningOKPressed");
            }
            else
            {
                if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview)
                {
                    NetworkChecker.Instance.AskSignIn();
                }
                else
                {
                    AdManager.ShowPlayGameAd();

                    Load();
                }
            
            }
        }
	}

    /// <summary>
    /// Repeats OnClick's sign-in check once the warning is dismissed, so an accepted warning leads
    /// down the same path as an allowed player.
    /// </summary>
    private void OnlineWarningOKPressed()
    {
        if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview)
        {
            NetworkChecker.Instance.AskSignIn();
        }
        else
        {
            AdManager.ShowPlayGameAd();

            Load();
        }
    }

    /// <summary>
    /// Clears the menus and asks for a token, with TakeTheToken as the callback and the SoccerDrift
    /// string as the extra argument. It sets guiState so this component's guarded Photon callbacks
    /// act.
    /// </summary>
    void Load()
    {
        GuiManager.ClearGui();

        InAppRecieptManager.GiveMeToken(this.gameObject, "TakeTheToken", "SoccerDrift");

        NetworkLobby.guiState = "MultiplayerSoccerPlay";
    }

    /// <summary>
    /// Runs after an arena purchase. Without the SoccerArena unlock it logs and returns while still
    /// subscribed. On success it unsubscribes first, so a later purchase does not run Load again.
    /// </summary>
    void OnBuyArena()
    {
        if (!ToggleUnlockButton.SoccerArena)
        {
            Debug.LogError("OnBuy Arena Callback but soccer is not bought, purchase failed");
            return;
        }

        BuyArena.OnBuyArenaCallback -= OnBuyArena;

        Debug.Log("OnBuyArena Soccer Callback");

        Load();
    }

    public void TakeTheToken(TokenReply tokenReply)
    {

        this.tokenReply = tokenReply;

        // No error, or debugging mode, resets the attempt counter to 0 and restarts QuickPlay by
        // name, so only one instance runs.
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            Debug.Log("TakeTheToken : " + tokenReply.Tokens);

            connectionTryCount = 0;
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");

        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }

	/// <summary>
	/// One soccer matchmaking attempt: it counts the attempt, waits a second on retries, shows the
	/// loading scene, leaves any room, waits for the region search, connects and waits for the
	/// lobby.
	/// </summary>
	public IEnumerator QuickPlay() {
		if (NetworkLobby.version == -1) {
			GuiManager.ShowDriftClubIsNotAvailableInOffline();
			yield break;
		}
		quickRoomJoined=false;
		tryingQuickPlay=true;
		connectionTryCount++;
		if(connectionTryCount>1){
			yield return new UnityEngine.WaitForSeconds(1f);
		}
		ProgressLoadingMultiLevel.loadLevel("EmptyScene", null);

		if(PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom();
		
		while(NetworkLobby.FindingBestRegion){
			yield return null;
		}
		NetworkLobby.Connect();
		while(!PhotonNetwork.connected){			
		    Debug.Log("============== MultiplayerSoccerPlay not connected state == "+PhotonNetwork.connectionStateDetailed);
			yield return new UnityEngine.WaitForSeconds(1f);
		    // A fresh QuickPlay replaces this one when RequireConnection reports true. The new
		    // pass raises connectionTryCount again, so these restarts use up attempts and move the
		    // filter on.
		    if (NetworkLobby.RequireConnection())
		    {
		        Debug.Log("============== MultiplayerSoccerPlay require reconnect state == " + PhotonNetwork.connectionStateDetailed);
		        StartCoroutine("QuickPlay");
		        yield break;
		    }
		}
		// Polls every 0.2 s; a dropped connection removes the progress screen and shows the server
		// error.
		while(PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) {
			if(!PhotonNetwork.connected){
				GuiManager.DestroyLastProgress();
				GuiManager.ShowProblemInConnectingServer();
				yield break;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}

		GuiManager.DestroyLastProgress();
		// Uses the saved name, or "guest" plus a number from 0 to 998.
		string name=PlayerPrefsWrapper.GetString("playerName","guest"+UnityEngine.Random.Range(0, 999));
		PhotonNetwork.playerName=name;   
		PhotonNetwork.player.customProperties["version"]=NetworkLobby.version;
		PlayerPrefsWrapper.SetInt("gameTime", 420);
		
		var join=false;
		// Same scan as the quick-play flow, but only Soccer rooms survive. e.g. a playing Soccer
		// room with 3 of 6 players is kept, and one with 6 of 6 is not.
		var _rooms = NetworkLobby.Instance.LanRooms.ToArray();
		var rooms = new List<NetworkLobby.Room>();

		foreach (var room in _rooms) {
			var isFull = room.PlayersCount >= room.MaxPlayers;

			if(NetworkLobby.Instance.IgnoreRooms.Contains(room.Name))			// ignore this room becase someone else try for joining before, and maybe left, but I know room is alive
				continue;
			if(room.SessionIsBlocked)											//Session is blocked for join
				continue;
			if(room.Version != NetworkLobby.version)							//Difference version, can't play with
				continue;														
			// Only soccer rooms, as the random join below asks for.
			if(room.RoomType != "Soccer")										//This is Free Player, can't play with
				continue;
			if(room.GameIsPlaying && !isFull)									//Game is playing and not full, Yes, I can play with.
				rooms.Add(room);


		}
		
		if(rooms.Count>0) {
			// Kept so that a failure callback can add this room to the ignore list.
			var roomName=quickRoomName=rooms[0].Name;

			ExitGames.Client.Photon.Hashtable sessionTockenTable = new ExitGames.Client.Photon.Hashtable();

			PhotonNetwork.player.customProperties ["SessionToken"] = tokenReply.Tokens;
			PhotonNetwork.player.customProperties ["SessionVip"] = tokenReply.Vip;
			PhotonNetwork.player.customProperties ["SessionSandKing"] = tokenReply.SandKing;
			PhotonNetwork.player.customProperties ["SessionBeast"] = tokenReply.Beast;
			PhotonNetwork.player.customProperties ["SessionClubCar"] = tokenReply.ClubCar;
			PhotonNetwork.player.customProperties ["CarID"] = CarInformations.GetSelectedCarID ();

			NetworkLobby.Instance.state="DoConnect";
			PhotonNetwork.player.customProperties["ID"]=ConfigFile.UserId;
			PhotonNetwork.player.customProperties["rank"]=(float)GameData.Current.rank;
			PhotonNetwork.player.customProperties["bundle"]=GameConfig.bundleIdentifier;

			if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null) {
				PhotonNetwork.player.customProperties ["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
			}

			PhotonNetwork.JoinRoom(roomName);

			// After about eleven one-second waits without OnJoinedRoom, the client disconnects and
			// handles the failure itself.
			var count=0;
			while(!quickRoomJoined){
				count++;

				yield return new UnityEngine.WaitForSeconds(1f);
				if(count>10){
					PhotonNetwork.Disconnect();
					OnPhotonJoinRoomFailed();
					yield break;
				}
				
			}
			join=true;
		}
		
		if(!join){

			var ping = PhotonNetwork.GetPing ();

			// e.g. 80 ms gives class 0, and 150 ms gives class 1.
			var pingClass = ping<100 ? 0 : 1;       //0: good; 1: bad

			Debug.Log(string.Format("Rundom room search, ping: {0}; pingClass: {1}",ping,pingClass));

			ExitGames.Client.Photon.Hashtable customFilter= new ExitGames.Client.Photon.Hashtable();
			customFilter["sessionIsBlocked"]=false;
			customFilter["gameIsPlaying"]=true;
			customFilter["version"]=NetworkLobby.version;
			// A random match must be a Soccer room that is unblocked, playing, not full, of this
			// version and in the same ping class.
			customFilter["RoomType"]="Soccer";
            customFilter["Full"] = false;
			customFilter["pingClass"]=pingClass;
			var power = GameData.Current.rank;

			// Attempt 1 asks for a club room; attempts 2 to 4 add a rank bucket (e.g. rank 900
			// over a range of 300 gives 3); attempt 5 onwards adds nothing.
			if (NetworkLobby.UseRankToJoin) {
                if (connectionTryCount == 1) {
                    customFilter["hasClub"] = true;
                    Debug.Log("try join hasClub");
                } else if (connectionTryCount == 2) {
                    customFilter["rank1"] = (int)(power / NetworkLobby.Range1);
                    Debug.Log("try join rank1");
                } else if (connectionTryCount == 3) {
                    customFilter["rank2"] = (int)(power / NetworkLobby.Range2);
                    Debug.Log("try join rank2");
                } else if (connectionTryCount == 4) {
                    customFilter["rank3"] = (int)(power / NetworkLobby.Range3);
                    Debug.Log("try join rank3");
                } else {
                    Debug.Log("try join any");
                }
			}
			
			// Token fields and player details go into the local player's property table before the
			// join call.
			PhotonNetwork.player.customProperties ["SessionToken"] = tokenReply.Tokens;
			PhotonNetwork.player.customProperties ["SessionVip"] = tokenReply.Vip;
			PhotonNetwork.player.customProperties ["SessionSandKing"] = tokenReply.SandKing;
			PhotonNetwork.player.customProperties ["SessionBeast"] = tokenReply.Beast;
			PhotonNetwork.player.customProperties ["SessionClubCar"] = tokenReply.ClubCar;
			PhotonNetwork.player.customProperties ["CarID"] = CarInformations.GetSelectedCarID ();
			
			PhotonNetwork.player.customProperties["ID"]=ConfigFile.UserId;

			PhotonNetwork.player.customProperties["rank"]=(float)GameData.Current.rank;
			PhotonNetwork.player.customProperties["bundle"]=GameConfig.bundleIdentifier;

			if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null) {
				PhotonNetwork.player.customProperties ["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
			}
			
			// Wants a room that equals every filter entry, expects at most 6 players, and uses
			// FillRoom mode; a miss arrives in OnPhotonRandomJoinFailed.
			PhotonNetwork.JoinRandomRoom(customFilter,(byte)6,MatchmakingMode.FillRoom,PhotonNetwork.lobby,null,null);
		}
	}
	
	/// <summary>
	/// Hosts a soccer room once random joins are used up. The steps match the quick-play
	/// CreateRoom, but the track is always SoccerDrift, and a RequireConnection signal restarts
	/// this coroutine.
	/// </summary>
	private IEnumerator CreateRoom() {
		ProgressLoadingMultiLevel.loadLevel("EmptyScene", null);

		if(PhotonNetwork.inRoom)
			PhotonNetwork.LeaveRoom();

		while(NetworkLobby.FindingBestRegion){
			yield return null;
		}

		NetworkLobby.Connect();
		while(!PhotonNetwork.connected){			
			yield return new UnityEngine.WaitForSeconds(1f);
			if (NetworkLobby.RequireConnection())
			{
			    StartCoroutine("CreateRoom");
			    yield break;
			}
		}
		while(PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) {
			if(!PhotonNetwork.connected){
				GuiManager.DestroyLastProgress();
				GuiManager.ShowProblemInConnectingServer();
				yield break;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		GuiManager.DestroyLastProgress();
		
        var gameTrack = "SoccerDrift";
		
		PlayerPrefsWrapper.SetString("RoomType", string.Empty);
		
		yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(gameTrack));

		while(PhotonNetwork.connectionStateDetailed != ClientState.Joined) {
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(gameTrack, 1,(float)PhotonNetwork.time));

	}
	
	/// <summary>
	/// Acts only for a joining guest in the soccer flow. Setting quickRoomJoined releases
	/// QuickPlay's wait loop, and a missing gameStarted flag defaults to false before the cast.
	/// </summary>
	public void OnJoinedRoom(){
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		if(PhotonNetwork.isMasterClient)
			return;
		quickRoomJoined=true;
		PhotonNetwork.SetLevelPrefix(0);

		if(!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
			PhotonNetwork.masterClient.customProperties["gameStarted"]=false;
		
		// The game is already running, so the room's gameTrack loads now; otherwise any Manager
		// drops the commands queued after this scene.
		if ((bool)(PhotonNetwork.masterClient.customProperties["gameStarted"])) {
			PhotonNetwork.player.customProperties["gameStarted"]=true;

			var level = (string)(PhotonNetwork.room.customProperties["gameTrack"]);
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(level, 1,(float)PhotonNetwork.time));				

		} else {
			m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m) {
				m.RemoveAllCommandsAfterScene(Application.loadedLevelName);
			}

		}
	}
	
	private void OnPhotonCreateRoomFailed(){
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		GuiManager.ClearGui();
		
		// Only attempt 1 is retried after a failed create.
		if(connectionTryCount<2){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	/// <summary>
	/// Adds a room name only once.
	/// </summary>
	private void addToIgnoreList(string roomName){
		if(!NetworkLobby.Instance.IgnoreRooms.Contains(roomName))
			NetworkLobby.Instance.IgnoreRooms.Add(roomName);	                 		
	}
	
	private void OnPhotonJoinRoomFailed(){
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;
		GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		// Attempts 1 to 3 retry, so a direct join is tried at most four times.
		if(connectionTryCount<4){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	private void OnConnectionFail(){
		// Does nothing before the first QuickPlay pass.
		if (!tryingQuickPlay)
			return;

		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		GuiManager.ClearGui();		
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	private void OnFailedToConnectToPhoton(){
		if (!tryingQuickPlay)
			return;
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		GuiManager.ClearGui();		
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	/// <summary>
	/// Gives one retry, as with connection failures.
	/// </summary>
	private void OnCustomAuthenticationFailed(){
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		GuiManager.ClearGui();		
		addToIgnoreList(quickRoomName);
		if(connectionTryCount<2){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	private void OnPhotonRandomJoinFailed(){
		
		if(NetworkLobby.guiState!="MultiplayerSoccerPlay")
			return;

		// Reaching FindMatchRangRetryCount switches to hosting; until then each pass widens the
		// filter.
		if(connectionTryCount >= NetworkLobby.FindMatchRangRetryCount){
			GuiManager.ClearGui();			
			StartCoroutine("CreateRoom");
		}else{
			addToIgnoreList(quickRoomName);
			if(connectionTryCount<NetworkLobby.FindMatchRangRetryCount){
				StopCoroutine("QuickPlay");
				StartCoroutine("QuickPlay");
			}else{
				stopQuickPlay();
			}
		}
	}

	/// <summary>
	/// Stops both coroutines by name and removes the loading progress screen.
	/// </summary>
	private void stopQuickPlay(){
		Debug.LogError ("stopQuickPlay");
		StopCoroutine ("QuickPlay");
		StopCoroutine ("CreateRoom");
		ProgressLoadingMultiLevel.DoDestroy ();
	}

    /// <summary>
    /// Offline fallback. It hides the camera GUI if a CameraRotate instance exists, clears the
    /// menus, shows the ad and loads a soccer track. It then clears FindingBestRegion, stops
    /// FindBestRegion by name and disconnects Photon.
    /// </summary>
    private void GoSoloMode()
    {
        CameraRotate cameraRotate = CameraRotate.instance;
        if (cameraRotate != null)
        {
            cameraRotate.DisableGUI();
        }
        GuiManager.ClearGui();
        AdManager.ShowPlayGameAd();
        goSinglePlayer();
        NetworkLobby.FindingBestRegion = false;
        NetworkLobby.Instance.StopCoroutine("FindBestRegion");
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Sets free logic, shows the single-player GUI, then pushes the track-selection GUI with
    /// single_player_gui as its second argument.
    /// </summary>
    private void goTracksSelection()
    {
        PlayerPrefsWrapper.SetString("gameLogicType", "free");
        GuiManager.SetGui("single_player_gui", string.Empty);
        GuiManager.PushGui("select_track_gui", "single_player_gui");
    }

    private void goSinglePlayer()
    {
        PlayerPrefsWrapper.SetString("gameLogicType", "time");
        // Random.Range(0, 100) gives 0 to 99. The values 51 to 99 (49 of them) pick the night
        // variant, and 0 to 50 the day track; e.g. 73 loads SoccerDrift_Night.
        int chance = UnityEngine.Random.Range(0, 100);
        string track = "SoccerDrift";
        if (chance > 50)
        {
            track = "SoccerDrift_Night";
        }
        // The chosen track is saved before the level load starts.
        PlayerPrefsWrapper.SetString("gameTrack", track);
        PlayerPrefsWrapper.Save();
        string level = track;
        ProgressLoadingLevel.loadLevel(level, false);
        Debug.Log("Go is called ");
    }

}
