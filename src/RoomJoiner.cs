/*
 * Runs a single room join attempt on its own temporary GameObject. Join creates the object and
 * join records the room's type and player counts. If the room has a password, the flow pauses at a
 * GUI prompt that calls back OnPasswordSubmit or OnPasswordCancel. lobbyJoin or webLobbyJoin
 * checks version, capacity and block state and then starts a connection coroutine. That coroutine
 * requests a session token, and TakeTheToken sets the player's properties, joins the room and
 * destroys the joiner. Static helpers run the same joinability checks without showing any dialogs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class RoomJoiner : MonoBehaviour
{
    /// <summary>
    /// Only one of room and webRoom is used, chosen by NetworkLobby.UseWebRooms; the other may be
    /// null.
    /// </summary>
    internal RoomInfo room = null;
    internal WebRoomInfo webRoom = null;
    internal bool joinAsWatcher = false;
	internal bool isHangout = false;
	internal bool isSoccer = false;
	internal int playerCount = 0;
	internal int maxPlayers = 0;
	/// <summary>
	/// Set while a token request is pending, so repeated connection passes don't ask twice; cleared
	/// when TakeTheToken runs.
	/// </summary>
	bool tokenRequested = false;

    #region public methods
    /// <summary>
    /// Each call creates a new GameObject named "RoomJoiner". Only TakeTheToken or OnPasswordCancel
    /// destroys it.
    /// </summary>
    public static void Join(RoomInfo room, WebRoomInfo webRoom, bool joinAsWatcher = false)
    {
        GameObject go = new GameObject("RoomJoiner");
        RoomJoiner rj = go.AddComponent<RoomJoiner>();

        rj.join(room, webRoom, joinAsWatcher);
    }
    #endregion public methods

    #region private methods
    /// <summary>
    /// When both are given, room takes precedence over webRoom for reading the room type and
    /// counts.
    /// </summary>
    private void join(RoomInfo room, WebRoomInfo webRoom, bool joinAsWatcher = false)
    {
        this.room = room;
        this.webRoom = webRoom;
        this.joinAsWatcher = joinAsWatcher;

        // prepare isHangout boolean
        if (room != null)
        {
            // RoomType "Free" marks a hangout and "Soccer" a soccer room; both come from one
            // string, so at most one flag is true.
            if (room.customProperties.ContainsKey("RoomType") && (string)room.customProperties["RoomType"] == "Free") {
                isHangout = true;
            }
            else {
                isHangout = false;
            }
            if (room.customProperties.ContainsKey("RoomType") && (string)room.customProperties["RoomType"] == "Soccer") {
                isSoccer = true;
            }
            else { 
                isSoccer = false;
            }

            playerCount = room.playerCount;
            // For other room types the PlayersCount custom property replaces the live count. For
            // example, playerCount 3 with PlayersCount 5 gives 5.
            if(!isHangout && !isSoccer && room.customProperties.ContainsKey("PlayersCount")) {
            	playerCount = (int)room.customProperties["PlayersCount"];
            }
			
			maxPlayers = room.maxPlayers;
			// Likewise, MaxPlayers in the custom properties replaces room.maxPlayers for rooms
			// that are neither hangout nor soccer.
			if(!isHangout & !isSoccer && room.customProperties.ContainsKey("MaxPlayers")) {
            	maxPlayers = (int)room.customProperties["MaxPlayers"];
            }
        }
        else if (webRoom != null)
        {
            if (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Free") {
                isHangout = true;
            }
            else {
                isHangout = false;
            }
            if (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Soccer") {
                isSoccer = true;
            }
            else {
                isSoccer = false;
            }

            // For web rooms ActorNr serves as the base player count.
            playerCount = webRoom.ActorNr;
            if (!isHangout & !isSoccer && webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount"))
            {
                playerCount = (int)webRoom.CreateOptions.CustomProperties["PlayersCount"];
            }
			
			maxPlayers = webRoom.CreateOptions.MaxPlayers;
			if(!isHangout & !isSoccer && webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers")) {
            	maxPlayers = (int)webRoom.CreateOptions.CustomProperties["MaxPlayers"];
            }
        }


        if (NetworkLobby.IsRoomPasswordProtected(room, webRoom))
        {
            // This GameObject is passed as the message target, so the submit and cancel callbacks
            // arrive on this component.
            GameObject pwInput = GuiManager.ShowEnterPasswordMessage(gameObject);
            // when submit is pressed then OnPasswordSubmit is called
            // when cancel is pressed then OnPasswordCancel is called
            return;
        }

        if (NetworkLobby.UseWebRooms)
        {
            webLobbyJoin();
        }
        else
        {
            lobbyJoin();
        }
    }

    /// <summary>
    /// Each check that fails shows its own dialog and returns; nothing is destroyed, and the
    /// coroutine is not started.
    /// </summary>
    private void lobbyJoin()
    {
        if (room == null)
        {
            Debug.LogError("null room");
            return;
        }

        // Example: a room at version 1.2 with client 1.3 shows ShowGameIsOldVersion; a room at 1.4
        // shows ShowUpdateToJoin; only 1.3 continues.
        double roomVersion = (double)room.customProperties["version"];
        if (roomVersion < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            return;
        }

        if (roomVersion > NetworkLobby.version)
        {
            GuiManager.ShowUpdateToJoin();
            return;
        }

        // full control
        if (room.playerCount >= room.maxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            return;
        }

        // sessionIsBlocked control
        if (!room.customProperties.ContainsKey("sessionIsBlocked"))
        {
            // old rooms doesnt have sessionIsBlocked key
            // so, we defined here
            room.customProperties["sessionIsBlocked"] = false;
        }
        bool isBlocked = (bool)room.customProperties["sessionIsBlocked"]; // sessionIsBlocked property is defined by master client
        if (isBlocked)
        {
            GuiManager.ShowLessThanTwoMinutesLeft();
            return;
        }

        // Stopping by name first means a repeated call, such as a second password submit, restarts
        // the coroutine instead of running it twice.
        StopCoroutine("join");
        StartCoroutine("join");
    }

    private void webLobbyJoin()
    {
        if (webRoom == null)
        {
            Debug.LogError("null custom_room");
            return;
        }

        double roomVersion = (double)webRoom.CreateOptions.CustomProperties["version"];
        if (roomVersion < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            return;
        }

        if (roomVersion > NetworkLobby.version)
        {
            GuiManager.ShowUpdateToJoin();
            return;
        }

        // full control
        if (this.webRoom.ActorNr >= this.webRoom.CreateOptions.MaxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            return;
        }

        // sessionIsBlocked control
        if (!this.webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            // old rooms doesnt have sessionIsBlocked key
            // so, we defined here
            this.webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }
        bool isBlocked = (bool)this.webRoom.CreateOptions.CustomProperties["sessionIsBlocked"]; // sessionIsBlocked property is defined by master client
        if (isBlocked)
        {
            GuiManager.ShowLessThanTwoMinutesLeft();
            return;
        }

        StopCoroutine("webJoin");
        StartCoroutine("webJoin");
    }

    /// <summary>
    /// A wrong password only shows a message; the joiner stays alive so another submit can reach
    /// this method.
    /// </summary>
    private void OnPasswordSubmit(string password)
    {
        if (NetworkLobby.IsRoomPasswordEquals(room, webRoom, password))
        {
            if (NetworkLobby.UseWebRooms)
            {
                webLobbyJoin();
            }
            else
            {
                lobbyJoin();
            }
        }
        else
        {
            GuiManager.ShowWrongPasswordMessage();
        }
    }

    /// <summary>
    /// Ends the attempt by destroying the joiner; the password argument is ignored.
    /// </summary>
    private void OnPasswordCancel(string password)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Waits for any region search, leaves the current room, waits again, then connects. It polls
    /// every 0.2 s until connected and in the lobby, closes the progress dialog and requests a
    /// token. The reply is delivered to TakeTheToken by name.
    /// </summary>
    IEnumerator join()
    {
        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        NetworkLobby.Connect();
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();

        // Uses the counts captured in the room listing, not a refreshed copy; if they show a full
        // room, no token is requested.
        if (room.playerCount < room.maxPlayers)
        {
			
            logFlurry();
            NetworkLobby.Instance.state = "DoConnect";
			 if(!tokenRequested) {
							tokenRequested = true;
							InAppRecieptManager.GiveMeToken(gameObject,"TakeTheToken",string.Empty);
						}
        }
    }

    /// <summary>
    /// Leaves any current room and disconnects if the room's region differs from the current cloud
    /// region or the client is in an intermediate connect state. It then waits out the disconnect
    /// and reconnects to the room's region.
    /// </summary>
    IEnumerator webJoin()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        string region = webRoom.GetRegionCodeStr();

        // connect to fixed region
        if (PhotonNetwork.networkingPeer.CloudRegion != region)
        {
            // region is changed, connect new region
            PhotonNetwork.Disconnect();
        }
        else if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectingToGameserver ||
                 PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToNameServer)
        {
            PhotonNetwork.Disconnect();
        }

        while (PhotonNetwork.connectionStateDetailed == ClientState.Disconnecting)
        {
            yield return null;
        }

        NetworkLobby.Connect(region);
        // A missing stored name becomes "guest" plus an integer from 0 to 998, for example
        // "guest417".
        string name = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
        PhotonNetwork.playerName = name;
        PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
        
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }

        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();
        // Uses the same ActorNr and MaxPlayers comparison as webLobbyJoin, with the same snapshot
        // values.
        if (webRoom.ActorNr < webRoom.CreateOptions.MaxPlayers)
        {
            logFlurry();
			
            NetworkLobby.Instance.state = "DoConnect";
			 if(!tokenRequested) {
							tokenRequested = true;
							InAppRecieptManager.GiveMeToken(gameObject,"TakeTheToken",string.Empty);
						}
        }
    }

	/// <summary>
	/// Proceeds when the reply has no error or when ConfigFile.underDebugging is set. The token,
	/// entitlement flags, car ID and platform are sent through SetCustomProperties. ID, rank,
	/// bundle and club are written directly into the customProperties table.
	/// </summary>
	public void TakeTheToken(TokenReply tokenReply) {
		tokenRequested = false;
		
		if(string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging) {
		
			Debug.Log("TakeTheToken : " + tokenReply.Tokens);
			
			string name = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0,999));
	        PhotonNetwork.playerName = name;
	        PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
			
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ht["SessionToken"] = tokenReply.Tokens;
			ht["SessionVip"] = tokenReply.Vip;
			ht["SessionSandKing"] = tokenReply.SandKing;
			ht["SessionBeast"] = tokenReply.Beast;
			ht["SessionClubCar"] = tokenReply.ClubCar;
			
			string carID = CarInformations.GetSelectedCarID();
			ht["CarID"] = carID;
			ht["platform"] = NetworkLobby.DevicePlatform;
			PhotonNetwork.player.SetCustomProperties(ht); 
			PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
			PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
			PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
			if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null) {
				PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
			}
			
	        
	        // Any room other than a hangout, soccer included, makes the player a watcher with
	        // score -1 when full by the counts from join. For example, PlayersCount 8 with
	        // MaxPlayers 8 gives a watcher.
	        if (!isHangout && playerCount >= maxPlayers) 
	        {
				PhotonNetwork.player.customProperties["watcher"] = true;
	            PhotonNetwork.player.customProperties["score"] = -1;
	            
	        }
	
	        if (joinAsWatcher)
	        {
	            PhotonNetwork.player.customProperties["watcher"] = true;
	            PhotonNetwork.player.customProperties["score"] = -1;
	        }
	
			// NetworkLobby.WebRoom is set even in Photon-lobby mode, where webRoom may be null.
			string roomname = NetworkLobby.UseWebRooms ? webRoom.GameId : room.name;
			NetworkLobby.WebRoom = webRoom;
			PhotonNetwork.JoinRoom(roomname);
			GuiManager.PushGui("photon_multiplayer_players", "photon_multiplayer_menu");
        }
		else {
			GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
		}
		
		// Runs after both success and failure, so each token reply ends this joiner.
		Destroy(gameObject);
	}
	
	
    /// <summary>
    /// Chooses which check to run by the global web-room mode, not by which argument is non-null.
    /// </summary>
    public static bool IsJoinable(RoomInfo room, WebRoomInfo webRoom)
    {
        if (NetworkLobby.UseWebRooms)
        {
            return WebRoomIsJoinable(webRoom);
        }
        else
        {
            return RoomIsJoinable(room);
        }
    }

    /// <summary>
    /// Makes the same checks in the same order as lobbyJoin but returns false instead of showing
    /// dialogs. As a side effect it adds sessionIsBlocked = false to rooms that lack it.
    /// </summary>
    public static bool RoomIsJoinable(RoomInfo room)
    {
        if (room == null) {
            return false; 
        }

        double roomVersion = (double)room.customProperties["version"];
        if (roomVersion < NetworkLobby.version)
        {
            return false;
        }

        if (roomVersion > NetworkLobby.version)
        {
            return false;
        }

        // full?
        if (room.playerCount >= room.maxPlayers)
        {
            return false;
        }

        if (!room.customProperties.ContainsKey("sessionIsBlocked"))
        {
            room.customProperties["sessionIsBlocked"] = false;
        }

        bool isBlocked = (bool)room.customProperties["sessionIsBlocked"];
        if (isBlocked)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The web-room counterpart, using ActorNr against CreateOptions.MaxPlayers for capacity.
    /// </summary>
    public static bool WebRoomIsJoinable(WebRoomInfo webRoom)
    {
        if (webRoom == null)
        {
            return false;
        }

        double roomVersion = (double)webRoom.CreateOptions.CustomProperties["version"];
        if (roomVersion < NetworkLobby.version)
        {
            return false;
        }

        if (roomVersion > NetworkLobby.version)
        {
            return false;
        }

        // full?
        if (webRoom.ActorNr >= webRoom.CreateOptions.MaxPlayers)
        {
            return false;
        }

        if (!webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }

        bool isBlocked = (bool)webRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (isBlocked)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stores false when the key is missing, so the room's property table changes after the first
    /// call.
    /// </summary>
    public static bool IsWebRoomBlocked(WebRoomInfo webRoom)
    {
        if (!webRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            webRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }
        bool isBlocked = (bool)webRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        return isBlocked;
    }

    public static bool IsRoomBlocked(RoomInfo room)
    {
        if (!room.customProperties.ContainsKey("sessionIsBlocked"))
        {
            room.customProperties["sessionIsBlocked"] = false;
        }
        bool isBlocked = (bool)room.customProperties["sessionIsBlocked"];
        return isBlocked;
    }

    private void logFlurry()
    {

    }
    #endregion
}
