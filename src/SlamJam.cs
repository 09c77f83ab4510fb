using UnityEngine;

// The car's radio for the slam-jam RPCs: plays the named song from Resources on the car's audio source.
public class SlamJam : MonoBehaviour
{
	AudioSource source;

	public void PlaySong(string songname)
	{
		if (source == null)
		{
			source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
		}
		source.clip = Resources.Load<AudioClip>(songname);
		source.loop = true;
		source.Play();
	}

	public void StopSong()
	{
		if (source != null)
		{
			source.Stop();
		}
	}
}
