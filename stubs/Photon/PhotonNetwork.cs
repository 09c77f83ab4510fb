// Stand-in for PUN's PhotonNetwork: connection, lobby and rooms all kept in this process (like PUN's offline mode); callbacks go out as messages.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ClientState { Disconnected, ConnectedToNameServer, ConnectingToGameserver, ConnectedToMaster, JoinedLobby, Joined, Disconnecting }

public enum MatchmakingMode { FillRoom, RandomMatching }

public class NetworkingPeer
{
    public string CloudRegion;
    public DebugLevel DebugOut = DebugLevel.ERROR;
}

public class PhotonPingManager
{
}

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    internal static int levelPrefix;
    static readonly List<Room> rooms = new List<Room>();
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly HashSet<int> mutedSend = new HashSet<int>(), mutedReceive = new HashSet<int>();
    static readonly System.Random random = new System.Random();
    static bool _offlineMode;
    static int lastSubId;

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static TypedLobby lobby = new TypedLobby();
    public static bool autoJoinLobby = true;
    /// <summary>
    /// Only stored: callbacks here go out at once whether it is true or false, whereas PUN holds
    /// back incoming messages while it is false.
    /// </summary>
    public static bool isMessageQueueRunning = true;
    public static string gameVersion;

    public static PhotonPlayer player { get; } = new PhotonPlayer(true, -1, "");
    public static Room room { get; private set; }
    public static ClientState connectionStateDetailed { get; private set; }

    public static bool connected { get { return connectionStateDetailed != ClientState.Disconnected && connectionStateDetailed != ClientState.Disconnecting; } }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return room != null ? room.masterClientId == player.ID : _offlineMode; } }
    public static PhotonPlayer masterClient { get { return room != null ? PlayerById(room.masterClientId) : _offlineMode ? player : null; } }
    public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }
    /// <summary>
    /// Gives this process's Time.time. Outside offline mode, PUN gives the server's clock, which is
    /// shared by all clients in a room.
    /// </summary>
    public static double time { get { return Time.time; } }
    public static int TimeInMilliSeconds { get { return (int)(time * 1000); } }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static bool offlineMode
    {
        get { return _offlineMode; }
        set
        {
            if (value == _offlineMode) return;
            if (value) { _offlineMode = true; GoOnline(false); }
            else { Disconnect(); _offlineMode = false; }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        PhotonNetwork.gameVersion = gameVersion;
        return GoOnline(autoJoinLobby);
    }

    public static bool ConnectToRegion(string region, string gameVersion)
    {
        networkingPeer.CloudRegion = region;
        return ConnectUsingSettings(gameVersion);
    }

    /// <summary>
    /// Connects within the call: OnConnectedToPhoton and then OnJoinedLobby or OnConnectedToMaster
    /// are sent before this returns. In PUN, connecting takes time, and these callbacks arrive on
    /// later frames.
    /// </summary>
    static bool GoOnline(bool joinLobby)
    {
        if (connected && !_offlineMode) return false;
        connectionStateDetailed = ClientState.ConnectedToMaster;
        SendToAll("OnConnectedToPhoton", null);
        ToMaster(joinLobby);
        return true;
    }

    static void ToMaster(bool joinLobby)
    {
        if (joinLobby)
        {
            connectionStateDetailed = ClientState.JoinedLobby;
            SendToAll("OnJoinedLobby", null);
        }
        else
        {
            connectionStateDetailed = ClientState.ConnectedToMaster;
            SendToAll("OnConnectedToMaster", null);
        }
    }

    public static void Disconnect()
    {
        if (!connected) return;
        LeaveRoomQuietly();
        connectionStateDetailed = ClientState.Disconnected;
        _offlineMode = false;
        SendToAll("OnDisconnectedFromPhoton", null);
    }

    public static void Reset()
    {
        Disconnect();
        rooms.Clear();
        views.Clear();
        mutedSend.Clear();
        mutedReceive.Clear();
        player.customProperties.Clear();
        player.name = "";
        levelPrefix = lastSubId = 0;
    }

    public static RoomInfo[] GetRoomList()
    {
        return connected ? rooms.Where(r => r.visible).ToArray() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null) return false;
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        if (FindRoom(roomName) != null)
        {
            SendToAll("OnPhotonCreateRoomFailed", null);
            return true;
        }
        var r = new Room(roomName, roomOptions ?? new RoomOptions());
        rooms.Add(r);
        Enter(r, true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || room != null) return false;
        var r = FindRoom(roomName);
        if (r == null || !r.open || IsFull(r)) SendToAll("OnPhotonJoinRoomFailed", null);
        else Enter(r, false);
        return true;
    }

    /// <summary>
    /// typedLobby, sqlLobbyFilter and expectedUsers are ignored. PUN passes these to the server for
    /// lobby filtering and slot reservation.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0,
        MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string[] expectedUsers = null)
    {
        if (!connected || room != null) return false;
        var fits = rooms.Where(r => r.open && r.visible && !IsFull(r)
            && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
            && r.customProperties.Matches(expectedCustomRoomProperties)).ToList();
        if (fits.Count == 0) SendToAll("OnPhotonRandomJoinFailed", null);
        else Enter(matchingType == MatchmakingMode.FillRoom ? fits[0] : fits[random.Next(fits.Count)], false);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        LeaveRoomQuietly();
        SendToAll("OnLeftRoom", null);
        ToMaster(autoJoinLobby);
        return true;
    }

    static Room FindRoom(string roomName)
    {
        return rooms.FirstOrDefault(r => r.name == roomName);
    }

    static bool IsFull(Room r)
    {
        return r.maxPlayers > 0 && r.playerCount >= r.maxPlayers;
    }

    static int NextActorId(Room r)
    {
        return r.players.Count == 0 ? 1 : r.players.Max(p => p.ID) + 1;
    }

    static void Enter(Room r, bool created)
    {
        player.ID = NextActorId(r);
        r.players.Add(player);
        if (created || r.players.Count == 1) r.masterClientId = player.ID;
        room = r;
        connectionStateDetailed = ClientState.Joined;
        if (created) SendToAll("OnCreatedRoom", null);
        SendToAll("OnJoinedRoom", null);
    }

    static void LeaveRoomQuietly()
    {
        if (room == null) return;
        foreach (var go in instantiated) if (go != null) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
        room.players.Remove(player);
        if (room.players.Count == 0) rooms.Remove(room);
        else if (room.masterClientId == player.ID) room.masterClientId = room.players.Min(p => p.ID);
        room = null;
        player.ID = -1;
    }

    public static Room AddRoom(string roomName, RoomOptions roomOptions, params string[] remotePlayerNames)
    {
        var r = new Room(roomName, roomOptions);
        foreach (var n in remotePlayerNames) r.players.Add(new PhotonPlayer(false, NextActorId(r), n));
        if (r.players.Count > 0) r.masterClientId = r.players[0].ID;
        rooms.Add(r);
        return r;
    }

    public static PhotonPlayer AddRemotePlayer(string name)
    {
        if (room == null) return null;
        var p = new PhotonPlayer(false, NextActorId(room), name);
        room.players.Add(p);
        SendToAll("OnPhotonPlayerConnected", p);
        return p;
    }

    public static bool RemoveRemotePlayer(PhotonPlayer p)
    {
        if (room == null || p == null || p.isLocal || !room.players.Remove(p)) return false;
        SendToAll("OnPhotonPlayerDisconnected", p);
        if (room.masterClientId == p.ID) SetMasterClient(room.players.OrderBy(x => x.ID).First());
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (room == null || !room.players.Contains(masterClientPlayer)) return false;
        room.masterClientId = masterClientPlayer.ID;
        SendToAll("OnMasterClientSwitched", masterClientPlayer);
        return true;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        return isMasterClient && RemoveRemotePlayer(kickPlayer);
    }

    public static PhotonPlayer PlayerById(int id)
    {
        if (room == null) return player.ID == id ? player : null;
        return room.players.FirstOrDefault(p => p.ID == id);
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        player.SetCustomProperties(customProperties);
    }

    /// <summary>
    /// Always 0, unlike PUN, which gives the measured round-trip time to the server.
    /// </summary>
    public static int GetPing()
    {
        return 0;
    }

    public static void SetLevelPrefix(short prefix)
    {
        levelPrefix = prefix;
    }

    public static void SetReceivingEnabled(int group, bool enabled)
    {
        if (enabled) mutedReceive.Remove(group); else mutedReceive.Add(group);
    }

    public static void SetSendingEnabled(int group, bool enabled)
    {
        if (enabled) mutedSend.Remove(group); else mutedSend.Add(group);
    }

    /// <summary>
    /// Has an empty body. PUN removes the player's buffered RPCs from the server; here there are
    /// none to remove.
    /// </summary>
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
    }

    public static int AllocateViewID()
    {
        int id;
        do id = player.ID * MAX_VIEW_IDS + (lastSubId = lastSubId % (MAX_VIEW_IDS - 1) + 1);
        while (views.ContainsKey(id));
        return id;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        if (room == null && !_offlineMode)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") needs a room.");
            return null;
        }
        var prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources.");
            return null;
        }
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        var pvs = go.GetComponentsInChildren<PhotonView>(true);
        foreach (var pv in pvs)
        {
            pv.viewID = AllocateViewID();
            pv.group = group;
            pv.instantiationData = data;
        }
        instantiated.Add(go);
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player, time, pvs.Length > 0 ? pvs[0] : null), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static void SerializeViewTo(PhotonView sender, PhotonView receiver)
    {
        if (mutedSend.Contains(sender.group) || mutedReceive.Contains(receiver.group)) return;
        var info = new PhotonMessageInfo(sender.owner, time, sender);
        var writer = new PhotonStream(true, null);
        sender.SerializeView(writer, info);
        receiver.SerializeView(new PhotonStream(false, writer.ToArray()), info);
    }

    internal static void SendToAll(string methodName, object arg)
    {
        var targets = new HashSet<GameObject>();
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            if (mb != null) targets.Add(mb.gameObject);
        foreach (var go in targets)
            if (go != null) go.SendMessage(methodName, arg, SendMessageOptions.DontRequireReceiver);
    }
}
