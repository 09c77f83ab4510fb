// Keeps its object's audio source at the music or effects volume from Settings, times its own base volume.
using UnityEngine;

public class ControlAudioVolume : MonoBehaviour
{
	public enum AudioType { Music, SFX }

	public AudioType audioType = AudioType.SFX;
	public float baseVolume = 1f;

	void OnEnable()
	{
		SetVolume(audioType == AudioType.Music ? Settings.MusicVolume : Settings.SFXVolume);
	}

	public void SetVolume(float volume)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null) source.volume = Mathf.Clamp01(volume * baseVolume);
	}
}
