// The twin of ControlAudioVolume for sound played by the device's own player: it keeps the volume for it and applies it to any audio source here.
using UnityEngine;

public class ControlAudioVolumeJava : MonoBehaviour
{
	public AudioTypeJava audioType = AudioTypeJava.SFX;
	public float volume = 1f;

	void OnEnable()
	{
		SetVolume(audioType == AudioTypeJava.Music ? Settings.MusicVolume : Settings.SFXVolume);
	}

	public void SetVolume(float value)
	{
		volume = Mathf.Clamp01(value);
		AudioSource source = GetComponent<AudioSource>();
		if (source != null) source.volume = volume;
	}
}
