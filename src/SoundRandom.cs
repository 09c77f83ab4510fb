using UnityEngine;

/// <summary>
/// When the end timer has been passed the sound settings gets updated.
/// </summary>

public class SoundRandom : MonoBehaviour
{
    public float RandomStart = 10f;
    public float RandomEnd = 20f;
    
    private float nextSoundChange;

    void Start() {
        
    }
    void Update()
    {
        // nextSoundChange starts at 0, so the first frame toggles mute, and after that it flips
        // every RandomStart to RandomEnd seconds. This needs an AudioSource.
        if (Time.time > nextSoundChange)
        {
            gameObject.audio.mute = !gameObject.audio.mute;
            nextSoundChange = Time.time + Random.Range(RandomStart, RandomEnd); 
        }
    }
}
