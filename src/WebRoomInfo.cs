using ExitGames.Client.Photon;

// A room as the web room list reports it: its id, its region, how many actors are in it and the options it was created with.
public class WebRoomInfo
{
	public class RoomCreateOptions
	{
		public int MaxPlayers;
		public Hashtable CustomProperties = new Hashtable();
	}

	public string GameId;
	public int ActorNr;
	public string Region;
	public RoomCreateOptions CreateOptions = new RoomCreateOptions();

	public WebRoomInfo()
	{
	}

	public WebRoomInfo(RoomInfo room, string region)
	{
		GameId = room.name;
		ActorNr = room.playerCount;
		Region = region;
		CreateOptions.MaxPlayers = room.maxPlayers;
		foreach (var kv in room.customProperties) CreateOptions.CustomProperties[kv.Key] = kv.Value;
	}

	public string GetRegionCodeStr()
	{
		return string.IsNullOrEmpty(Region) ? "eu" : Region.ToLowerInvariant();
	}
}
