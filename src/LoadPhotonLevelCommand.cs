using ExitGames.Client.Photon;

// The room's Start/Ready press: the master puts the track on the room and starts the match, any other player becomes ready.
public class LoadPhotonLevelCommand
{
	public static void Load(string level)
	{
		if (!PhotonNetwork.inRoom) return;
		if (PhotonNetwork.isMasterClient && !string.IsNullOrEmpty(level))
		{
			var h = new Hashtable();
			h["gameTrack"] = level;
			PhotonNetwork.room.SetCustomProperties(h, null, NetworkLobby.UseWebRooms);
		}
		NetworkLobby.Instance.NextState("DoStartGame");
	}
}
