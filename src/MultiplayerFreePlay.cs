/*
 * Puts the player into a running free-play online room, and creates a new room when no match is
 * found. OnClick checks the connection and sign-in, then asks for a token, which comes back
 * through TakeTheToken. TakeTheToken starts the QuickPlay coroutine. QuickPlay connects to Photon
 * and first tries a suitable room from the lobby's list. Otherwise it joins a random room through
 * filters that widen with each try. The Photon callbacks restart QuickPlay, fall back to
 * CreateRoom or give up, based on the shared connectionTryCount and its own limit in each
 * callback.
 */
using UnityEngine;
using System.Collections;

public class MultiplayerFreePlay : MonoBehaviour
{
    Manager m;
    GuiManager gui;
    bool pressed;
    private string quickRoomName;
    private bool quickRoomJoined;
    private int connectionTryCount;
    private TokenReply tokenReply;
    private bool tryingQuickPlay;
    private void Start()
    {}

    public void OnClick()
    {
        // The offline check comes first, so no ad or token request happens without internet.
        if (!NetworkChecker.CheckInternetConnection())
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(string.Empty);
            return;
        }

        // Sign-in is needed only while ConfigFile.iOSUnderReview is false, and an unauthenticated
        // user gets a sign-in prompt and nothing more.
        if (false == Social.localUser.authenticated && false == ConfigFile.iOSUnderReview)
        {
            NetworkChecker.Instance.AskSignIn();
            return;
        }
        AdManager.ShowPlayGameAd();

        GuiManager.ClearGui();

        // Passes this gameObject and the name of TakeTheToken, the method below that takes a
        // TokenReply, so that method name and this string must stay the same.
        InAppRecieptManager.GiveMeToken(gameObject, "TakeTheToken", string.Empty);

        // Every Photon callback in this class returns at once unless guiState holds this exact
        // value.
        NetworkLobby.guiState = "MultiplayerFreePlay";
    }

    public void TakeTheToken(TokenReply tokenReply)
    {
        // Kept because QuickPlay copies its Tokens, Vip, SandKing, Beast and ClubCar into the
        // player properties.
        this.tokenReply = tokenReply;
        // When ConfigFile.underDebugging is set, a reply that carries an error still goes on to
        // matchmaking.
        if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            Debug.Log("TakeTheToken : " + tokenReply.Tokens);

            // Reset so the first QuickPlay run counts as try 1, which skips the retry delay and
            // uses the hasClub filter.
            connectionTryCount = 0;
            // Stopping by name first means a QuickPlay already started by name is replaced and not
            // run twice.
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }


    public IEnumerator QuickPlay()
    {
        // A lobby version of -1 is treated as online play being unavailable.
        if (NetworkLobby.version == -1d)
        {
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(string.Empty);
            yield break;
        }

        // Cleared so the join-wait loop below only ends on an OnJoinedRoom for this attempt.
        quickRoomJoined = false;
        // Gates OnConnectionFail and OnFailedToConnectToPhoton. Nothing in this class sets it back
        // to false.
        tryingQuickPlay = true;

        // Each run counts as one try, and retries wait one second. Example: if a join fails on try
        // 1, the handler restarts QuickPlay, the count becomes 2, it waits 1 s and then uses the
        // rank1 filter.
        connectionTryCount++;
        if (connectionTryCount > 1)
        {
            yield return new WaitForSeconds(1);
        }
        ProgressLoadingMultiLevel.loadLevel("EmptyScene");
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        // Connect is held back, frame by frame, until the region search ends.
        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        NetworkLobby.Connect();
        // This loop polls once a second and has no timeout.
        while (PhotonNetwork.connected == false)
        {
            yield return new WaitForSeconds(1);
        }
        // Wait for Join lobby
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            // If the connection drops before the lobby is joined, the attempt ends with an error
            // dialog and no retry.
            if (false == PhotonNetwork.connected)
            {
                GuiManager.DestroyLastProgress();
                GuiManager.ShowProblemInConnectingServer();
                yield break;
            }
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();
        // The fallback is "guest" plus 0–998, because the integer Random.Range excludes its max.
        // It is used only when no playerName is saved.
        string name = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));

        PhotonNetwork.playerName = name;
        PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;

        PlayerPrefsWrapper.SetInt("gameTime", 420);

        bool join = false;

        NetworkLobby.Room[] _rooms = NetworkLobby.Instance.LanRooms.ToArray();
        System.Collections.Generic.List<NetworkLobby.Room> rooms = new System.Collections.Generic.List<NetworkLobby.Room>();
        // Keeps rooms that are not ignored or blocked, match the version, are "Free", are already
        // playing and are not full. Example: 6 of 6 players means isFull, so the room is skipped.
        foreach (NetworkLobby.Room room in _rooms)
        {
            if (NetworkLobby.Instance.IgnoreRooms.Contains(room.Name))
                continue;

            if (room.SessionIsBlocked)
                continue;
            if (room.Version != NetworkLobby.version)
                continue;

            if (room.RoomType != "Free")
                continue;
            bool isFull = room.PlayersCount >= room.MaxPlayers;
            if (room.GameIsPlaying && !isFull)
            {
                rooms.Add(room);
            }
        }

        if (rooms.Count > 0)
        {
            // Takes the first remaining room in list order. quickRoomName lets the failure
            // handlers add it to IgnoreRooms, so the next try skips it.
            string roomName = quickRoomName = rooms[0].Name;
            NetworkLobby.Instance.state = "DoConnect";
            // The same property set is written in the random-join branch below, so keep both in
            // step.
            PhotonNetwork.player.customProperties["SessionToken"] = tokenReply.Tokens;
            PhotonNetwork.player.customProperties["SessionVip"] = tokenReply.Vip;
            PhotonNetwork.player.customProperties["SessionSandKing"] = tokenReply.SandKing;
            PhotonNetwork.player.customProperties["SessionBeast"] = tokenReply.Beast;
            PhotonNetwork.player.customProperties["SessionClubCar"] = tokenReply.ClubCar;
            PhotonNetwork.player.customProperties["CarID"] = CarInformations.GetSelectedCarID();
            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
            PhotonNetwork.JoinRoom(roomName);
            int count = 0;
            // count is raised before each 1 s wait and checked after it, so the loop gives up
            // after about 11 s. It then disconnects and runs the join-failure path directly.
            while (!quickRoomJoined)
            {
                count++;
                yield return new WaitForSeconds(1);
                if (count > 10)
                {
                    PhotonNetwork.Disconnect();
                    OnPhotonJoinRoomFailed();
                    yield break;
                }
            }
            join = true;
        }

        // Skipped after a listed room was joined. JoinRandomRoom matches these keys against room
        // properties.
        if (!join)
        {
            ExitGames.Client.Photon.Hashtable customFilter = new ExitGames.Client.Photon.Hashtable();
            customFilter["sessionIsBlocked"] = false;
            customFilter["gameIsPlaying"] = true;
            customFilter["version"] = NetworkLobby.version;
            customFilter["RoomType"] = "Free";
            float power = GameData.Current.rank;
            // Each try uses one filter: try 1 needs a club, tries 2–4 need the same rank bucket at
            // a wider range, and try 5 on adds nothing. Example: rank 250 with Range1 100 gives
            // rank1 = (int)2.5 = 2.
            if (NetworkLobby.UseRankToJoin)
            {
                if (connectionTryCount == 1)
                {
                    customFilter["hasClub"] = true;
                    Debug.Log("try join hasClub");
                }
                else if (connectionTryCount == 2)
                {
                    customFilter["rank1"] = (int)(power / NetworkLobby.Range1);
                    Debug.Log("try join rank1");
                }
                else if (connectionTryCount == 3)
                {
                    customFilter["rank2"] = (int)(power / NetworkLobby.Range2);
                    Debug.Log("try join rank2");
                }
                else if (connectionTryCount == 4)
                {
                    customFilter["rank3"] = (int)(power / NetworkLobby.Range3);
                    Debug.Log("try join rank3");
                }
                else
                    Debug.Log("try join any");

            }
            PhotonNetwork.player.customProperties["SessionToken"] = tokenReply.Tokens;
            PhotonNetwork.player.customProperties["SessionVip"] = tokenReply.Vip;
            PhotonNetwork.player.customProperties["SessionSandKing"] = tokenReply.SandKing;
            PhotonNetwork.player.customProperties["SessionBeast"] = tokenReply.Beast;
            PhotonNetwork.player.customProperties["SessionClubCar"] = tokenReply.ClubCar;
            PhotonNetwork.player.customProperties["CarID"] = CarInformations.GetSelectedCarID();
            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
            // 6 is the expected max player count. Failure comes back in OnPhotonRandomJoinFailed.
            PhotonNetwork.JoinRandomRoom(customFilter, 6, MatchmakingMode.RandomMatching, PhotonNetwork.lobby, null);
        }
    }

    /// <summary>
    /// Runs the same connect and lobby wait as QuickPlay, creates a room on a random free track,
    /// waits until joined and loads that track at the current Photon time. Only
    /// OnPhotonRandomJoinFailed starts it.
    /// </summary>
    IEnumerator CreateRoom()
    {
        ProgressLoadingMultiLevel.loadLevel("EmptyScene");
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        NetworkLobby.Connect();
        while (PhotonNetwork.connected == false)
        {
            yield return new WaitForSeconds(1);
        }
        while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            if (PhotonNetwork.connected == false)
            {
                GuiManager.DestroyLastProgress();
                GuiManager.ShowProblemInConnectingServer();
                yield break;
            }
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();

        string gameTrack = TrackListData.GetRandomFreeTracks();

        PlayerPrefsWrapper.SetString("RoomType", "Free");
        // Yielding the nested coroutine waits for Create_Room to finish before polling the join
        // state.
        yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(gameTrack));
        // Polls every 0.2 s until joined, with no timeout.
        while (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            yield return new WaitForSeconds(0.2f);
        }
        NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(gameTrack, 1, (float)PhotonNetwork.time));
    }

    public void OnJoinedRoom()
    {
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;

        // The master client returns here, so quickRoomJoined is set only when joining a room run
        // by someone else.
        if (PhotonNetwork.isMasterClient)
            return;
        quickRoomJoined = true;
        PhotonNetwork.SetLevelPrefix(0);
        // A missing gameStarted key is filled with false locally, so the unboxing cast below
        // always has a value.
        if (!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
        {
            PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
        }

        // A game already running loads the room's gameTrack straight away. Otherwise, commands the
        // Manager queued after the current scene are removed.
        if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
        {
            PhotonNetwork.player.customProperties["gameStarted"] = true;
            string track = (string)PhotonNetwork.room.customProperties["gameTrack"];
            NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(track, 1, (float)PhotonNetwork.time));

        }
        else
        {
            m = FindObjectOfType(typeof(Manager)) as Manager;
            if (m)
            {
                m.RemoveAllCommandsAfterScene(Application.loadedLevelName);
            }
        }
    }

    void OnPhotonCreateRoomFailed()
    {
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;

        GuiManager.ClearGui();

        // Create-room failures retry only while fewer than 2 tries are used, and each restart
        // raises the count again.
        if (connectionTryCount < 2)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    private void addToIgnoreList(string roomName)
    {
        // Checked first so a room name is stored once.
        if (!NetworkLobby.Instance.IgnoreRooms.Contains(roomName))
            NetworkLobby.Instance.IgnoreRooms.Add(roomName);
    }

    void OnPhotonJoinRoomFailed()
    {
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;

        GuiManager.ClearGui();
        // quickRoomName holds the last room picked from the list, which may come from an earlier
        // try.
        addToIgnoreList(quickRoomName);
        // Join failures allow up to 4 tries: counts 1–3 restart QuickPlay.
        if (connectionTryCount < 4)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    void OnConnectionFail()
    {
        // Ignored unless a QuickPlay has been started.
        if (!tryingQuickPlay)
        {
            return;
        }
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;

        GuiManager.ClearGui();
        addToIgnoreList(quickRoomName);
        if (connectionTryCount < 2)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    void OnFailedToConnectToPhoton()
    {
        if (!tryingQuickPlay)
        {
            return;
        }
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;

        GuiManager.ClearGui();
        addToIgnoreList(quickRoomName);
        if (connectionTryCount < 2)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    void OnCustomAuthenticationFailed()
    {
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;
        GuiManager.ClearGui();
        addToIgnoreList(quickRoomName);
        if (connectionTryCount < 2)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    void OnPhotonRandomJoinFailed()
    {
        if (NetworkLobby.guiState != "MultiplayerFreePlay")
            return;
        // Once tries reach FindMatchRangRetryCount, the player hosts a room instead. Example: with
        // a limit of 5, tries 1–4 restart with wider filters, and a failure on try 5 starts
        // CreateRoom.
        if (connectionTryCount >= NetworkLobby.FindMatchRangRetryCount)
        {
            GuiManager.ClearGui();
            StartCoroutine("CreateRoom");
            return;
        }

        addToIgnoreList(quickRoomName);
        if (connectionTryCount < NetworkLobby.FindMatchRangRetryCount)
        {
            StopCoroutine("QuickPlay");
            StartCoroutine("QuickPlay");
        }
        else
        {
            stopQuickPlay();
        }
    }

    /// <summary>
    /// Stops both coroutines and removes the loading screen. connectionTryCount and tryingQuickPlay
    /// are left as they are.
    /// </summary>
    private void stopQuickPlay()
    {
        Debug.LogError("stopQuickPlay");
        StopCoroutine("QuickPlay");
        StopCoroutine("CreateRoom");
        ProgressLoadingMultiLevel.DoDestroy();
    }
}
