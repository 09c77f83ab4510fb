// The world's connection states, numbered as the chat's online status values are sent (PLAYING: in a match room).
public class GameWorldController
{
	public enum ConnectionState
	{
		OFFLINE = 0,
		INVISIBLE = 1,
		ONLINE = 2,
		AWAY = 3,
		DND = 4,
		LFG = 5,
		PLAYING = 6,
	}
}
