using UnityEngine;

/// A leaderboard row's button for a player who is in a match: a tap joins his room (as a watcher when it is full).
public class LeaderBoardJoinWatchButton : MonoBehaviour
{
    RoomInfo room;
    WebRoomInfo webRoom;

    public void SetRoom(RoomInfo r)
    {
        room = r;
        webRoom = null;
    }

    public void SetRoom(WebRoomInfo r)
    {
        webRoom = r;
        room = null;
    }

    void OnClick()
    {
        if (room != null || webRoom != null) RoomJoiner.Join(room, webRoom);
    }
}
