// The chat button's new-message sound: it plays at the voice volume and follows the options screen's changes.
using UnityEngine;

public class ChatButton : MonoBehaviour
{
	void OnEnable()
	{
		OnVolumeChanged();
	}

	public void OnVolumeChanged()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null) source.volume = Settings.VoiceVolume;
	}
}
