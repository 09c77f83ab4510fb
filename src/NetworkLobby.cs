/*
 * Instance builds the lobby object with a fixed PhotonView, and Start loads the server config
 * (multiplayer version, web-room switch) before settling the region. A Start press goes through
 * NextState("DoStartGame") to StartGame, whose countdown coroutine sends the LoadGameLevel RPC;
 * LoadLevel then pauses the message queue until OnLevelLoaded resumes it. Room creation and the
 * lobby summary share calculateRoomProperties, and the room list comes from Photon directly or
 * from the polled web room list, chosen by UseWebRooms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using LitJson;
using UnityEngine;

// The multiplayer lobby: the Photon connection, the room list and its filters, creating and loading rooms,
// the room properties the lobby and the random join match on, player pings, rankings and the server clock.
// One lives across scenes; Instance makes it on first use.
public class NetworkLobby : Photon.MonoBehaviour
{
	// A lobby room as the quick matches read it; race rooms count players by their own properties.
	public class Room
	{
		public string Name;
		public double Version;
		public string RoomType;
		public int PlayersCount;
		public int MaxPlayers;
		public bool GameIsPlaying;
		public bool SessionIsBlocked;
	}

	static NetworkLobby instance;
	/// <summary>
	/// The lazy path adds the PhotonView before the lobby so photonView already exists;
	/// AddComponent runs Awake, which registers the new object and keeps it across scenes.
	/// </summary>
	public static NetworkLobby Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("NetworkLobby");
				go.AddComponent<PhotonView>().viewID = LobbyViewId;
				instance = go.AddComponent<NetworkLobby>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Every client's lobby gets this view id, so RPCs sent through photonView reach the matching
	/// lobby on the other clients.
	/// </summary>
	const int LobbyViewId = 999;
	// -1 until the server's config has told the multiplayer version: no online play before that.
	public static double version = -1;
	/// <summary>
	/// Version 1.5 gives "mp1.5", so only clients on the same multiplayer version meet.
	/// </summary>
	public static string photonVersion { get { return "mp" + version; } }
	public static string guiState = string.Empty;
	public static bool FindingBestRegion;
	public static bool UseWebRooms;
	public static bool UseRankToJoin = true;
	public static bool EnableMultiplayerFixV0 = true;
	public static bool EnableSwitchMasterServer = true;
	public static float Range1 = 100, Range2 = 250, Range3 = 500;
	public static int FindMatchRangRetryCount = 5;
	public static WebRoomInfo WebRoom;
	public static string DevicePlatform { get { return Application.platform.ToString(); } }

	/// <summary>
	/// Set by getServerTime; zero until then, so ServerTime is just the local clock.
	/// </summary>
	static long serverClockOffset;
	public static long ServerTime { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + serverClockOffset; } }
	/// <summary>
	/// Rounded down by integer division: 12345 ms gives 12.
	/// </summary>
	public static long ServerTimeSeconds { get { return ServerTime / 1000; } }

	static readonly Dictionary<string, int> regionPings = new Dictionary<string, int>();
	static readonly List<WebRoomInfo> webRooms = new List<WebRoomInfo>();
	/// <summary>
	/// Callbacks told after each web room refresh; the single fetch coroutine runs while at least
	/// one is registered.
	/// </summary>
	static readonly List<Action> webRoomListeners = new List<Action>();
	static Coroutine webFetch;

	public string state = "InitState";
	public List<string> IgnoreRooms = new List<string>();
	readonly Dictionary<int, int> playerPings = new Dictionary<int, int>();

	/// <summary>
	/// Built fresh on every read from Photon's cached room list; a RoomType other than Free or
	/// Soccer, including none, counts as a race room.
	/// </summary>
	public List<Room> LanRooms
	{
		get
		{
			var list = new List<Room>();
			foreach (RoomInfo r in PhotonNetwork.GetRoomList())
			{
				string type = Prop(r.customProperties, "RoomType", string.Empty);
				bool race = type != "Free" && type != "Soccer";
				list.Add(new Room
				{
					Name = r.name,
					Version = Prop(r.customProperties, "version", -1d),
					RoomType = type,
					PlayersCount = race ? Prop(r.customProperties, "PlayersCount", r.playerCount) : r.playerCount,
					MaxPlayers = race ? Prop(r.customProperties, "MaxPlayers", r.maxPlayers) : r.maxPlayers,
					GameIsPlaying = Prop(r.customProperties, "gameIsPlaying", false),
					SessionIsBlocked = Prop(r.customProperties, "sessionIsBlocked", false),
				});
			}
			return list;
		}
	}

	/// <summary>
	/// A missing (null) or differently typed value gives fallback: a version stored as an int is
	/// not a double, so LanRooms reads it as -1.
	/// </summary>
	static T Prop<T>(Hashtable h, string key, T fallback)
	{
		object v = h[key];
		return v is T ? (T)v : fallback;
	}

	void Awake()
	{
		// A second lobby, such as one placed in a scene, removes itself so only one object stays.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		// The region search starts only after the config request has ended, whether it succeeded
		// or failed.
		yield return StartCoroutine(getConfig());
		StartCoroutine("FindBestRegion");
	}

	void OnDestroy()
	{
		// Clearing lets the next Instance read build a new lobby instead of returning a destroyed
		// one.
		if (instance == this) instance = null;
	}

	IEnumerator getConfig()
	{
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_config_variables.jsp");
		yield return www;
		// On any error version stays -1 and UseWebRooms keeps its value.
		if (www.error != null)
		{
			Debug.LogError("NetworkLobby config : " + www.error);
			yield break;
		}
		ConfigVariableReply reply = JsonMapper.ToObject<ConfigVariableReply>(www.text);
		if (!string.IsNullOrEmpty(reply.Error))
		{
			Debug.LogError("NetworkLobby config : " + reply.Error);
			yield break;
		}
		GVariable.reply = reply;
		version = reply.MultiVersion;
		// UseWebRooms changes only when the variable is present; any value other than "true" turns
		// it off.
		string v = reply.Variables == null ? null : GVariable.Get("UseWebRooms");
		if (v != null) UseWebRooms = v == "true";
	}

	// Only this machine's lobby is reachable, so the best region is the saved one, measured by the current ping.
	IEnumerator FindBestRegion()
	{
		FindingBestRegion = true;
		yield return null;
		string region = PlayerPrefsWrapper.GetString("PhotonRegion", "eu");
		regionPings[region] = PhotonNetwork.GetPing();
		PhotonNetwork.networkingPeer.CloudRegion = region;
		FindingBestRegion = false;
	}

	public static int GetSignalStrength(string region)
	{
		int ping;
		if (region == null || !regionPings.TryGetValue(region, out ping)) return 0;
		// 80 ms gives 3, 150 gives 2, 250 gives 1; 300 or more, or an unmeasured region, gives 0.
		return ping < 100 ? 3 : ping < 200 ? 2 : ping < 300 ? 1 : 0;
	}

	public static void Connect()
	{
		if (!PhotonNetwork.connected) PhotonNetwork.ConnectUsingSettings(photonVersion);
	}

	public static void Connect(string region)
	{
		if (!PhotonNetwork.connected) PhotonNetwork.ConnectToRegion(region, photonVersion);
	}

	public static bool RequireConnection()
	{
		// True only when fully disconnected; a connection in progress returns false.
		return PhotonNetwork.connectionStateDetailed == ClientState.Disconnected;
	}

	public static bool IsMultiplayer()
	{
		// False in offline mode even inside a room.
		return PhotonNetwork.connected && PhotonNetwork.inRoom && !PhotonNetwork.offlineMode;
	}

	public void NextState(string next)
	{
		state = next;
		switch (next)
		{
			case "InitState":
				// Back to the start: the skipped-room list is emptied and any room is left.
				IgnoreRooms.Clear();
				if (PhotonNetwork.inRoom) PhotonNetwork.LeaveRoom();
				break;
			case "JointHostState":
				Connect();
				break;
			case "DoStartGame":
				StartGame();
				break;
		}
	}

	// The master starts the match for everyone in the room; any other player only says it is ready.
	void StartGame()
	{
		if (!PhotonNetwork.inRoom) return;
		// The same table is sent in both branches; the master adds gameStarted to it.
		var ready = new Hashtable();
		ready["readyToStart"] = true;
		if (!PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.player.SetCustomProperties(ready);
			return;
		}
		// The track comes from the room's gameTrack, which LoadPhotonLevelCommand sets, else from
		// the saved pref.
		string track = Prop(PhotonNetwork.room.customProperties, "gameTrack", PlayerPrefsWrapper.GetString("gameTrack", string.Empty));
		ready["gameStarted"] = true;
		PhotonNetwork.player.SetCustomProperties(ready);
		// Stopping by name before starting by name makes a second press restart the countdown
		// instead of running two; StopCoroutine with a name only stops coroutines started with
		// that name.
		StopCoroutine("CountAndStart");
		StartCoroutine("CountAndStart", track);
	}

	public float startCountSeconds = 3f;

	// Everyone sees the countdown; the match starts only if this player is still the master when it ends.
	IEnumerator CountAndStart(string track)
	{
		// Sent to all, so the master shows its own countdown through the same RPC.
		photonView.RPC("ShowStartCount", PhotonTargets.All, startCountSeconds);
		yield return new WaitForSeconds(startCountSeconds);
		// A master change during the countdown cancels the start; the buffered RPC also reaches
		// players who join afterwards.
		if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
			photonView.RPC("LoadGameLevel", PhotonTargets.AllBuffered, track);
	}

	[PunRPC]
	void ShowStartCount(float seconds)
	{
		ServerCountStart count = FindObjectOfType(typeof(ServerCountStart)) as ServerCountStart;
		if (count != null) count.Show(seconds);
	}

	[PunRPC]
	void LoadGameLevel(string level)
	{
		ServerCountStart count = FindObjectOfType(typeof(ServerCountStart)) as ServerCountStart;
		if (count != null) count.Hide();
		// Writes the local copy of the property directly rather than through SetCustomProperties.
		PhotonNetwork.player.customProperties["gameStarted"] = true;
		StartCoroutine(LoadLevel(level, 1, (float)PhotonNetwork.time));
	}

	// Stops network messages while the level loads, under the level prefix given; OnLevelLoaded lets them run again.
	public IEnumerator LoadLevel(string level, int prefix, float startTime)
	{
		state = "LoadingLevel";
		// Incoming messages wait in the queue from here on, so no RPC runs against a half-loaded
		// scene; they flow again only when OnLevelLoaded is called.
		PhotonNetwork.isMessageQueueRunning = false;
		PhotonNetwork.SetLevelPrefix((short)prefix);
		var h = new Hashtable();
		h["levelIsLoaded"] = false;
		PhotonNetwork.player.SetCustomProperties(h);
		ProgressLoadingMultiLevel.loadLevel(level);
		// The coroutine ends when the level reports loaded; state stays LoadingLevel until
		// OnLevelLoaded.
		while (!ProgressLoadingMultiLevel.levelLoaded)
			yield return null;
	}

	public void OnLevelLoaded()
	{
		PhotonNetwork.isMessageQueueRunning = true;
		state = "InGame";
	}

	// Hosts a room on track with the player's settings; ends when the room is joined or creating failed.
	public IEnumerator Create_Room(string track)
	{
		if (!PhotonNetwork.connected || PhotonNetwork.inRoom) yield break;
		// A track whose name starts with Soccer forces the Soccer type, so LanRooms uses Photon's
		// player counts for it.
		string type = track != null && track.StartsWith("Soccer") ? "Soccer" : PlayerPrefsWrapper.GetString("RoomType", string.Empty);
		int maxPlayers = PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers", 6);
		var props = new Hashtable();
		props["gameTrack"] = track;
		props["RoomType"] = type;
		props["version"] = version;
		props["playerName"] = PhotonNetwork.playerName;
		props["Country"] = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
		props["gameIsPlaying"] = false;
		props["sessionIsBlocked"] = false;
		props["gameTime"] = PlayerPrefsWrapper.GetInt("gameTime", 420);
		props["proMode"] = false;
		props["PlayersCount"] = 1;
		props["MaxPlayers"] = maxPlayers;
		string password = PlayerPrefsWrapper.GetString("roomPassword", string.Empty);
		if (password.Length > 0) props["password"] = password;
		// Recomputes the summary for the host alone: PlayersCount becomes 1, or 0 for a watcher
		// host, and Full is true only when maxPlayers is 1.
		calculateRoomProperties(ref props, new[] { PhotonNetwork.player }, maxPlayers);
		// Every property key is listed for the lobby, so room lists can read them before joining.
		var options = new RoomOptions { maxPlayers = maxPlayers, customRoomProperties = props, customRoomPropertiesForLobby = props.Keys.Select(k => k.ToString()).ToArray() };

		var start = new Hashtable();
		start["gameStarted"] = false;
		start["readyToStart"] = false;
		start["version"] = version;
		PhotonNetwork.player.SetCustomProperties(start);
		// Reset before the request so an earlier failure does not end this wait.
		createFailed = false;
		// The player name, "#" and the first 8 hex digits of a new GUID, e.g. "Ace#0123abcd", keep
		// rooms of hosts with the same name apart.
		PhotonNetwork.CreateRoom(PhotonNetwork.playerName + "#" + Guid.NewGuid().ToString("N").Substring(0, 8), options, PhotonNetwork.lobby);
		// Waits until joined, until OnPhotonCreateRoomFailed fires, or until the connection drops.
		while (!PhotonNetwork.inRoom && !createFailed && PhotonNetwork.connected)
			yield return null;
	}

	bool createFailed;

	void OnPhotonCreateRoomFailed()
	{
		createFailed = true;
	}

	public static void calculateRoomProperties(ref Hashtable props)
	{
		if (PhotonNetwork.room == null) return;
		calculateRoomProperties(ref props, PhotonNetwork.playerList, PhotonNetwork.room.maxPlayers);
	}

	// The lobby-facing summary of the players: seats, clubs, rank buckets and the host's ping class.
	static void calculateRoomProperties(ref Hashtable props, PhotonPlayer[] players, int maxPlayers)
	{
		if (props == null) props = new Hashtable();
		// Watchers are left out of PlayersCount, clubs and rank but count toward Full.
		var racers = players.Where(p => !Prop(p.customProperties, "watcher", false)).ToList();
		float rank = racers.Count == 0 ? 0 : racers.Average(p => Prop(p.customProperties, "rank", 0f));
		props["PlayersCount"] = racers.Count;
		props["Full"] = maxPlayers > 0 && players.Length >= maxPlayers;
		props["hasClub"] = racers.Any(p => !string.IsNullOrEmpty(Prop(p.customProperties, "clubID", string.Empty)));
		// An average rank of 620 gives rank1 6, rank2 2 and rank3 1.
		props["rank1"] = (int)(rank / Range1);
		props["rank2"] = (int)(rank / Range2);
		props["rank3"] = (int)(rank / Range3);
		// Uses this client's own ping: under 100 ms is class 0.
		props["pingClass"] = PhotonNetwork.GetPing() < 100 ? 0 : 1;
	}

	public static bool IsRoomPasswordProtected(RoomInfo room, WebRoomInfo webRoom)
	{
		return !string.IsNullOrEmpty(RoomPassword(room, webRoom));
	}

	public static bool IsRoomPasswordEquals(RoomInfo room, WebRoomInfo webRoom, string password)
	{
		// A null password counts as empty, so it equals a room without a password.
		return RoomPassword(room, webRoom) == (password ?? string.Empty);
	}

	static string RoomPassword(RoomInfo room, WebRoomInfo webRoom)
	{
		// UseWebRooms picks the source; when that source's room is null the password is empty and
		// the room reads as unprotected.
		Hashtable h = UseWebRooms ? (webRoom != null ? webRoom.CreateOptions.CustomProperties : null) : (room != null ? room.customProperties : null);
		return h == null ? string.Empty : Prop(h, "password", string.Empty);
	}

	public static bool IsRoomsListEmpty()
	{
		return UseWebRooms ? webRooms.Count == 0 : PhotonNetwork.GetRoomList().Length == 0;
	}

	static bool Matches(Hashtable props, string name, string filter)
	{
		if (string.IsNullOrEmpty(filter)) return true;
		string host = Prop(props, "playerName", string.Empty);
		// Case-insensitive substring of room name or host, so "dri" matches host "Drifter"; an
		// empty filter keeps every room.
		return name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 || host.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	// Rooms the filter names, open ones first, then the fuller ones.
	public static void getSortedRoomsList(ref List<RoomInfo> rooms, string filter = null)
	{
		// Full rooms last (false sorts before true), then more players, then name: rooms at 3/6,
		// 5/6 and 6/6 come out 5/6, 3/6, 6/6.
		rooms = PhotonNetwork.GetRoomList().Where(r => Matches(r.customProperties, r.name, filter))
			.OrderBy(r => r.playerCount >= r.maxPlayers).ThenByDescending(r => r.playerCount).ThenBy(r => r.name).ToList();
	}

	public static void getSortedRoomsList(ref List<WebRoomInfo> rooms, string filter = null)
	{
		rooms = webRooms.Where(r => Matches(r.CreateOptions.CustomProperties, r.GameId, filter))
			.OrderBy(r => r.ActorNr >= r.CreateOptions.MaxPlayers).ThenByDescending(r => r.ActorNr).ThenBy(r => r.GameId).ToList();
	}

	public static void DoFetchingWebRooms(Action onFetched)
	{
		// A listener added twice is kept once; Instance builds the lobby if needed, since the
		// coroutine runs on it.
		if (onFetched != null && !webRoomListeners.Contains(onFetched)) webRoomListeners.Add(onFetched);
		if (webFetch == null) webFetch = Instance.StartCoroutine(Instance.FetchWebRooms());
	}

	public static void StopFetchingWebRooms(Action onFetched)
	{
		webRoomListeners.Remove(onFetched);
		// The fetch stops only once the last listener is gone; instance, not Instance, is used so
		// stopping never creates a lobby.
		if (webRoomListeners.Count == 0 && webFetch != null && instance != null)
		{
			instance.StopCoroutine(webFetch);
			webFetch = null;
		}
	}

	// The web room list mirrors the game server's rooms of the region the player is connected to, every two seconds.
	IEnumerator FetchWebRooms()
	{
		while (true)
		{
			// Reconnects each round if the connection dropped; does nothing while connected.
			Connect();
			webRooms.Clear();
			string region = PhotonNetwork.networkingPeer.CloudRegion;
			foreach (RoomInfo r in PhotonNetwork.GetRoomList())
				webRooms.Add(new WebRoomInfo(r, region));
			// Iterates a copy so a listener may unsubscribe inside its callback without breaking
			// the loop.
			foreach (Action a in webRoomListeners.ToArray()) a();
			yield return new WaitForSeconds(2f);
		}
	}

	[PunRPC]
	void setPlayerPing(PhotonPlayer player, string playerName, int ping)
	{
		if (player != null) playerPings[player.ID] = ping;
	}

	public int GetPlayerPing(PhotonPlayer player, string playerName)
	{
		int ping;
		// 0 when no ping has been reported for the player.
		return player != null && playerPings.TryGetValue(player.ID, out ping) ? ping : 0;
	}

	// Racing players from the lowest score to the highest: the last one leads.
	public List<PhotonPlayer> GetRanking()
	{
		// Equal scores put the higher ID first, so of two players on 10 points the lower ID comes
		// later and leads; watchers are left out.
		return PhotonNetwork.playerList.Where(p => !Prop(p.customProperties, "watcher", false))
			.OrderBy(p => Prop(p.customProperties, "score", 0)).ThenByDescending(p => p.ID).ToList();
	}

	// Players whose reported server clock is the most recent first.
	public PhotonPlayer[] GetPlayersSortedByServersTimes()
	{
		// A missing or non-long value sorts as 0, putting such players last.
		return PhotonNetwork.playerList.OrderByDescending(p => Prop(p.customProperties, "ServerTime", 0L)).ToArray();
	}

	public static IEnumerator getServerTime()
	{
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_server_time.jsp");
		yield return www;
		long ms;
		// If the server says 105000 while the local clock reads 100000, the offset becomes 5000
		// and is added to every later ServerTime.
		if (www.error == null && long.TryParse(www.text.Trim(), out ms))
			serverClockOffset = ms - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		else
			Debug.LogError("getServerTime : " + www.error);
	}

	// The country is the one the player chose, else the game's default flag.
	public static IEnumerator getMyCountry()
	{
		string country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
		// Sets the chat country and this player's Country property in one step; the coroutine
		// finishes without waiting.
		ChatManager.MyCountry = country;
		var h = new Hashtable();
		h["Country"] = country;
		PhotonNetwork.player.SetCustomProperties(h);
		yield break;
	}
}
