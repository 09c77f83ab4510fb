using UnityEngine;

// The car radio: loads a song from Resources/Music and plays it on this object's audio source.
public class RadioChanger : MonoBehaviour
{

	public void LoadSong(string song)
	{
		AudioClip clip = Resources.Load("Music/" + song, typeof(AudioClip)) as AudioClip;
		if (clip == null)
		{
			Debug.LogError("RadioChanger : no song " + song);
			return;
		}
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.Stop();
		source.clip = clip;
		source.Play();
	}
}
