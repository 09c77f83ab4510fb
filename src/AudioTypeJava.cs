// Which volume setting a ControlAudioVolumeJava follows.
public enum AudioTypeJava
{
	Music,
	SFX,
}
