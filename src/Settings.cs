// The live sound volumes and the director's time scale that the options screen and the game share while it runs.
public static class Settings
{
	public static float MusicVolume = 0.5f;
	public static float SFXVolume = 0.5f;
	public static float VoiceVolume = 0.5f;
	public static float DirectorTimeScale = 1f;
}
