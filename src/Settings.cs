// The live sound volumes and the director's time scale that the options screen and the game share while it runs; the volumes start from the saved prefs.
public static class Settings
{
	public static float MusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
	public static float SFXVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
	public static float VoiceVolume = PlayerPrefsWrapper.GetFloat("VoiceVolume", 0.5f);
	public static float DirectorTimeScale = 1f;
}
