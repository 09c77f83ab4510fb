/*
 * Runs the quick-match button for online rooms that have an empty room type. After connectivity
 * and sign-in checks it asks for a session token, and the token callback starts the QuickPlay
 * coroutine. QuickPlay connects to Photon and first joins the first suitable in-progress room from
 * the lobby's cached list; otherwise it falls back to a filtered random join whose filter widens
 * with each attempt. The Photon failure callbacks add the last tried room to the shared ignore
 * list and then either restart QuickPlay by name or stop. Repeated random-join misses end in
 * CreateRoom hosting a new room. connectionTryCount, reset only in TakeTheToken, drives both the
 * retry limits and the filter choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using ExitGames.Client.Photon;
using LitJson;
using P31RestKit;

public class MultiplayerQuickPlay : MonoBehaviour {
	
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

	/// <summary>
	/// Offline players get the unavailable message. Signed-out players get the sign-in prompt
	/// unless ConfigFile.iOSUnderReview waives it. Otherwise the token request names TakeTheToken
	/// on this object as its callback, and guiState is set so that this component's guarded Photon
	/// callbacks act on the results.
	/// </summary>
	public void OnClick()
	{
		if (!NetworkChecker.CheckInternetConnection()) 
		{
			GuiManager.ShowDriftOnlineIsNotAvailableForOffline(string.Empty);
		}
		else if(!Social.localUser.authenticated && !ConfigFile.iOSUnderReview){
			NetworkChecker.Instance.AskSignIn();
		}else{
           
            AdManager.ShowPlayGameAd();

            GuiManager.ClearGui();

			    InAppRecieptManager.GiveMeToken(this.gameObject,"TakeTheToken", string.Empty);

			NetworkLobby.guiState="MultiplayerQuickPlay";
		}
	}

	/// <summary>
	/// Goes ahead when the reply has no error, or always under ConfigFile.underDebugging. The
	/// counter is reset to 0 so the first QuickPlay pass counts as attempt 1. Stopping by name
	/// before starting keeps a single QuickPlay running.
	/// </summary>
	public void TakeTheToken(TokenReply tokenReply){

		this.tokenReply = tokenReply;

		if (string.IsNullOrEmpty (tokenReply.Error) || ConfigFile.underDebugging)
		{
			Debug.Log("TakeTheToken : "+tokenReply.Tokens);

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
	/// One matchmaking attempt: it waits out any region search, connects, and waits for the lobby.
	/// It then either joins a listed room directly or issues a random join, whose result comes back
	/// through OnJoinedRoom or OnPhotonRandomJoinFailed.
	/// </summary>
	public IEnumerator QuickPlay() {
		if (NetworkLobby.version == -1) {
			GuiManager.ShowDriftClubIsNotAvailableInOffline();
			yield break;
		}
		quickRoomJoined=false;
		tryingQuickPlay=true;
		// Attempt 1 on the first pass after a token, raised by each restart; the random-join
		// filter and all retry limits read this value.
		connectionTryCount++;
		if(connectionTryCount>1){
			yield return new UnityEngine.WaitForSeconds(1f);
		}
		ProgressLoadingMultiLevel.loadLevel("EmptyScene", null);

		if(PhotonNetwork.inRoom){
			PhotonNetwork.LeaveRoom();
		}
		while(NetworkLobby.FindingBestRegion){
			yield return null;
		}
		NetworkLobby.Connect();
		while(!PhotonNetwork.connected){			
			yield return new UnityEngine.WaitForSeconds(1f);
		}
		// Polls every 0.2 s; if the connection drops meanwhile, it removes the progress screen and
		// shows the server error.
		while(PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) {
			if(!PhotonNetwork.connected){
				GuiManager.DestroyLastProgress();
				GuiManager.ShowProblemInConnectingServer();
				yield break;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		GuiManager.DestroyLastProgress();
		// Uses the saved name, or "guest" plus a number from 0 to 998 when none is saved.
		string name=PlayerPrefsWrapper.GetString("playerName","guest"+UnityEngine.Random.Range(0, 999));
		PhotonNetwork.playerName=name;   
		PhotonNetwork.player.customProperties["version"]=NetworkLobby.version;
		PlayerPrefsWrapper.SetInt("gameTime", 420);
		
		var join=false;
		// The scan works on an array snapshot. A room is kept if it is already playing with a free
		// slot; e.g. 5 of 6 players passes, 6 of 6 does not.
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
			if(room.RoomType == "Free" || room.RoomType == "Soccer")			//This is Free Player, can't play with
				continue;
			if(room.GameIsPlaying && !isFull)									//Game is playing and not full, Yes, I can play with.
				rooms.Add(room);
		}
		
		if(rooms.Count>0) {
			// The name is kept so that a failure callback can put this room on the ignore list.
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
			// Waits in one-second steps for OnJoinedRoom to set quickRoomJoined. After the
			// eleventh step count is 11, so the client disconnects and runs the join-failed
			// handling itself.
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

			// e.g. a ping of 80 ms gives class 0 and 150 ms gives class 1.
			var pingClass = ping<100 ? 0 : 1;       //0: good; 1: bad

			Debug.Log(string.Format("Rundom room search, ping: {0}; pingClass: {1}",ping,pingClass));

			ExitGames.Client.Photon.Hashtable customFilter= new ExitGames.Client.Photon.Hashtable();
			customFilter["sessionIsBlocked"]=false;
			customFilter["gameIsPlaying"]=true;
			customFilter["version"]=NetworkLobby.version;
			customFilter["RoomType"]=string.Empty;
            customFilter["Full"] = false;
			customFilter["pingClass"]=pingClass;
			var power = GameData.Current.rank;

			// Attempt 1 asks for a club room; attempts 2 to 4 add a rank bucket, the rank divided
			// by the matching range (e.g. 1250 over 500 gives 2); attempt 5 onwards adds nothing.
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
			
			// Matches only rooms whose properties equal every filter entry, expecting at most 6
			// players, in FillRoom mode.
			PhotonNetwork.JoinRandomRoom(customFilter,(byte)6,MatchmakingMode.FillRoom,PhotonNetwork.lobby,null,null);
		}
	}
	
	/// <summary>
	/// Hosts a room after random joins run out. It repeats the connect-and-lobby wait and picks a
	/// random track. It waits for NetworkLobby's Create_Room, polls until the client is in the
	/// room, then loads the track with the current Photon server time.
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
		
		var gameTrack=TrackListData.GetRandom();
		
		PlayerPrefsWrapper.SetString("RoomType", string.Empty);
		
		yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(gameTrack));

		while(PhotonNetwork.connectionStateDetailed != ClientState.Joined) {
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(gameTrack, 1,(float)PhotonNetwork.time));

	}
	
	/// <summary>
	/// Only a joining guest acts here; the master client created the room, and CreateRoom loads its
	/// level. Setting quickRoomJoined ends QuickPlay's wait loop. A missing gameStarted flag on the
	/// master is set to false first, so the cast below has a value.
	/// </summary>
	public void OnJoinedRoom(){
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
			return;
		if(PhotonNetwork.isMasterClient)
			return;
		quickRoomJoined=true;
		PhotonNetwork.SetLevelPrefix(0);

		if(!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
			PhotonNetwork.masterClient.customProperties["gameStarted"]=false;
		
		if ((bool)(PhotonNetwork.masterClient.customProperties["gameStarted"])) {
			PhotonNetwork.player.customProperties["gameStarted"]=true;

			var level = (string)(PhotonNetwork.room.customProperties["gameTrack"]);
			// The game is already running, so the room's gameTrack loads at once; otherwise any
			// Manager drops the commands queued after the current scene.
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(level, 1,(float)PhotonNetwork.time));				

		} else {
			m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m) {
				m.RemoveAllCommandsAfterScene(Application.loadedLevelName);
			}

		}
	}
	
	private void OnPhotonCreateRoomFailed(){
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
			return;

		GuiManager.ClearGui();
		
		// Only a failure on attempt 1 gets a retry.
		if(connectionTryCount<2){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	/// <summary>
	/// Adds each name once, so the list holds no duplicates.
	/// </summary>
	private void addToIgnoreList(string roomName){
		if(!NetworkLobby.Instance.IgnoreRooms.Contains(roomName))
			NetworkLobby.Instance.IgnoreRooms.Add(roomName);	                 		
	}
	
	private void OnPhotonJoinRoomFailed(){
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
			return;
		GuiManager.ClearGui();
		addToIgnoreList(quickRoomName);
		// Failures on attempts 1 to 3 retry, so a direct join is tried at most four times.
		if(connectionTryCount<4){
			StopCoroutine("QuickPlay");
			StartCoroutine("QuickPlay");
		}else{
			stopQuickPlay();
		}
	}
	
	private void OnConnectionFail(){
		// Does nothing until QuickPlay has run at least once.
		if (!tryingQuickPlay)
			return;

		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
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
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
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
	
	private void OnCustomAuthenticationFailed(){
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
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
		
		if(NetworkLobby.guiState!="MultiplayerQuickPlay")
			return;

		// At FindMatchRangRetryCount attempts the search switches to hosting; before that, the
		// next QuickPlay pass widens the filter.
		if(connectionTryCount >= NetworkLobby.FindMatchRangRetryCount){
			GuiManager.ClearGui();	
			StartCoroutine("CreateRoom");
		} else {
		addToIgnoreList(quickRoomName);
			if (connectionTryCount < NetworkLobby.FindMatchRangRetryCount) {
			StopCoroutine ("QuickPlay");
			StartCoroutine ("QuickPlay");
		} else {
			stopQuickPlay ();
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
}
