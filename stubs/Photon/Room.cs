// Stand-in for PUN's RoomInfo, Room, RoomOptions and TypedLobby: rooms held in this process, with their players and custom properties.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class TypedLobby
{
}

public class RoomOptions
{
    public int maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;

    public string name { get; internal set; }
    public Hashtable customProperties { get; } = new Hashtable();
    public int maxPlayers { get; set; }
    public bool open { get; set; } = true;
    public bool visible { get; set; } = true;
    public int playerCount { get { return players.Count; } }
}

public class Room : RoomInfo
{
    public Room(string roomName, RoomOptions options)
    {
        name = roomName;
        if (options == null) return;
        maxPlayers = options.maxPlayers;
        open = options.isOpen;
        visible = options.isVisible;
        if (options.customRoomProperties != null) customProperties.MergeFrom(options.customRoomProperties);
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // expectedValues are compared with this process's copy and webForward is ignored, where
        // PUN has the server make that check.
        if (propertiesToSet == null || !customProperties.Matches(expectedValues)) return;
        customProperties.MergeFrom(propertiesToSet);
        if (PhotonNetwork.room == this) PhotonNetwork.SendToAll("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }
}
