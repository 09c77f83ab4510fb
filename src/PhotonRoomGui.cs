/*
 * Drives one entry in a multiplayer room list, backed by either a Photon RoomInfo or a WebRoomInfo
 * depending on NetworkLobby.UseWebRooms. CheckVisibility and fixLabel each recompute
 * enableInteraction: the first from version, capacity and block checks, the second from room type
 * and fullness, and it also shows or hides the join label. Whichever of the two ran last decides
 * whether OnClick passes both room objects to RoomJoiner.Join. The joinability checks match
 * RoomJoiner's static ones and also store a false sessionIsBlocked entry in rooms that lack it.
 */
using UnityEngine;

public class PhotonRoomGui : MonoBehaviour
{
    #region variables
    private RoomInfo _room;
    private WebRoomInfo _webRoom;
	public bool started = false;
	public Camera cam;
	public UILabel joinMe;
	public UILabel watchMe;
	public bool isHangout = false;
	public bool isSoccer = false;
	public int playerCount = 0;
	public int maxPlayers = 0;
	
	public string level = string.Empty;
    public string mode = string.Empty;
	public string difficulty = string.Empty;
	public string gameLogicType = string.Empty;
    #endregion

    #region properties
    public RoomInfo room 
    {
        get { return _room; }
        set { _room = value; }
    }


    public WebRoomInfo WebRoom
    {
        get { return _webRoom; }
        set { _webRoom = value; }
    }
    #endregion

    #region built-in methods
    void Start()
    {

    }
    #endregion

    #region helper-methods
    private void logFlurry()
    {
		
    }

    /// <summary>
    /// Gate for OnClick, written by both CheckVisibility and fixLabel, so the later call overrides
    /// the earlier one.
    /// </summary>
    private bool enableInteraction;
    float dragDelta;
    /// <summary>
    /// Adds up vertical drag distance since the last press; OnPress resets it to zero.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        dragDelta += delta.y;
    }

    void OnPress(bool press)
    {
        if (press)
        {
            dragDelta = 0f;
        }
    }

    /// <summary>
    /// Only updates enableInteraction; the GameObject's active state is read here but never
    /// changed.
    /// </summary>
    public void CheckVisibility()
    {
        bool oldOn = gameObject.activeSelf;

        bool newOn = NetworkLobby.UseWebRooms ? webRoomIsJoinable() : roomIsJoinable();

        enableInteraction = newOn;
        // The parent panel is refreshed only when the entry becomes joinable while its GameObject
        // is currently inactive.
        if (enableInteraction && !oldOn)
        {
            gameObject.GetComponentInParent<UIPanel>().Refresh();
        }

        return;
    }
	
	/// <summary>
	/// The watch label is hidden in every branch. Hangout and soccer rooms count as full once
	/// playerCount reaches maxPlayers, for example 8 of 8.
	/// </summary>
	public void fixLabel() {
		
		if(isHangout) {
			bool full = playerCount >= maxPlayers;
			joinMe.gameObject.SetActive(!full);
			watchMe.gameObject.SetActive(false);
			enableInteraction = !full;
			
		}
		else if(isSoccer) {
			bool full = playerCount >= maxPlayers;
			joinMe.gameObject.SetActive(!full);
			watchMe.gameObject.SetActive(false);
			enableInteraction = !full;
		}
		else {
			
			bool full = false;
            // For other room types an explicit "Full" custom property overrides the count. With
            // playerCount 2, maxPlayers 8 and Full = true, the join label is still hidden.
            bool foundFull = NetworkLobby.UseWebRooms ? WebRoom.CreateOptions.CustomProperties.ContainsKey("Full") : room.customProperties.ContainsKey("Full");
			
			if(foundFull) {
				full = NetworkLobby.UseWebRooms ? (bool)WebRoom.CreateOptions.CustomProperties["Full"] : (bool)room.customProperties["Full"];
			}
			else {
				full = playerCount >= maxPlayers;
			}
			
			joinMe.gameObject.SetActive(!full);
			watchMe.gameObject.SetActive(false);
			enableInteraction = !full;
		}
		
	}

    bool roomIsJoinable()
    {
        if (room == null) {
            return false; 
        }

        double roomVersion = (double)room.customProperties["version"];
        // Together with the next check, only a room whose version equals NetworkLobby.version
        // exactly passes; older and newer rooms are both rejected.
        if (roomVersion < NetworkLobby.version) {
            return false;
        }

        if (roomVersion > NetworkLobby.version) {
            return false;
        }

        // full?
        if (room.playerCount >= room.maxPlayers) {
            return false;
        }

        // Stores a default of false in the room's property table, so the cast below always finds
        // the key.
        if (!room.customProperties.ContainsKey("sessionIsBlocked")) {
            room.customProperties["sessionIsBlocked"] = false;
        }

        bool isBlocked = (bool)room.customProperties["sessionIsBlocked"];
        if (isBlocked) {
            return false;
        }
		

        return true;
    }

    bool webRoomIsJoinable()
    {
        if (WebRoom == null) {
            return false;
        }

        double roomVersion = (double)WebRoom.CreateOptions.CustomProperties["version"];
        if (roomVersion < NetworkLobby.version)
        {
            return false;
        }

        if (roomVersion > NetworkLobby.version)
        {
            return false;
        }

        // full?
        if (WebRoom.ActorNr >= WebRoom.CreateOptions.MaxPlayers)
        {
            // Web rooms use ActorNr as the occupancy count, compared against
            // CreateOptions.MaxPlayers.
            return false;
        }

        if (!WebRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
        {
            WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
        }

        bool isBlocked = (bool)WebRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        if (isBlocked)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts a new RoomJoiner with both room references; RoomJoiner decides which one to use.
    /// </summary>
    void OnClick()
    {
        if (!enableInteraction) {
            return;
        }

        RoomJoiner.Join(room, WebRoom);
    }
    #endregion
}
