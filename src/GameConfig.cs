// The build's identity: bundle id and version, as the store and the servers know the game.
public static class GameConfig
{
	public static readonly string bundleIdentifier = "com.example.cargame";
	public static readonly string bundleVersion = "1.0";
	public static readonly int androidBundleVersionCode = 1;
}
