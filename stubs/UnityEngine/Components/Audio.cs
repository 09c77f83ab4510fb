// Stand-in for the engine's audio: sources keep their settings and count as playing for the clip's length; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute;
		float startedAt = -1f;

		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && isActiveAndEnabled && (loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length); }
		}
		public void Play() { startedAt = isActiveAndEnabled ? Time.time : -1f; }
		public void Stop() { startedAt = -1f; }
	}
}
