// The world's connection states, numbered as the chat's online status values are sent (PLAYING: in a match room).
public class GameWorldController
{
	public enum ConnectionState
	{
		ONLINE = 2,
		PLAYING = 6,
	}
}
