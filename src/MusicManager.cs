/*
 * Plays background music by category, choosing clips at random from per-category lists of resource
 * paths. Awake makes sure an AudioSource exists and schedules Init, which starts menu music. Play
 * switches category by restarting the playSchedule coroutine, which plays one clip, waits for it
 * to end and picks another for as long as it runs.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
    public enum MusicType
    {
        None,
        LevelMusic,
        MenuMusic,
        StoryMusic
    }

    /// <summary>
    /// Last category requested through Play; it starts at None so that the first Play always runs.
    /// </summary>
    MusicType currentType = MusicType.None;

    public string[] menueMusics;
    public string[] levelMusics;
    public string[] storyMusic;

    public int currentClip = 0;

    private void Init()
    {
        Play(MusicType.MenuMusic);
    }

    void Awake()
    {
        // Adds a source when none is attached, so every later access to audio has one to use.
        if (audio == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
        audio.volume = 0.5f;

        Invoke("Init", 0.1f);
    }

    IEnumerator playSchedule(MusicType type)
    {
        currentClip = 0;
        audio.Stop();
        // None has no case, so Play(None) just stops the music.
        switch (type)
        {
            case MusicType.LevelMusic:
                if (levelMusics != null && levelMusics.Length > 0)
                {
                    while (true)
                    {
                        // Any index can be picked, so the same clip can play twice in a row.
                        int random = Random.Range(0, levelMusics.Length);

                        AudioClip clip = Resources.Load(levelMusics[random], typeof(AudioClip)) as AudioClip;

                        // A path that fails to load ends the coroutine and leaves the music
                        // stopped. currentType still holds the category, so Play with the same
                        // type will not restart it.
                        if (clip == null) yield break;

                        audio.clip = clip;
                        audio.loop = false;
                        audio.Play();

                        // Playback is checked only every 5 seconds, so up to 5 seconds of silence
                        // can follow each clip.
                        while (audio.isPlaying)
                        {
                            yield return new WaitForSeconds(5);
                        }
                    }
                }
                break;

            case MusicType.MenuMusic:
                if (menueMusics != null && menueMusics.Length > 0)
                {
                    while (true)
                    {
                        int random = Random.Range(0, menueMusics.Length);

                        AudioClip clip = Resources.Load(menueMusics[random], typeof(AudioClip)) as AudioClip;

                        if (clip == null) yield break;

                        audio.clip = clip;
                        audio.loop = false;
                        audio.Play();

                        while (audio.isPlaying)
                        {
                            yield return new WaitForSeconds(5);
                        }
                    }
                }
                break;

            case MusicType.StoryMusic:
                if (storyMusic != null && storyMusic.Length > 0)
                {
                    while (true)
                    {
                        int random = Random.Range(0, storyMusic.Length);

                        AudioClip clip = Resources.Load(storyMusic[random], typeof(AudioClip)) as AudioClip;

                        if (clip == null) yield break;

                        audio.clip = clip;
                        audio.loop = false;
                        audio.Play();

                        while (audio.isPlaying)
                        {
                            yield return new WaitForSeconds(5);
                        }
                    }
                }
                break;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Play(MusicType type)
    {
        if (currentType == type) return;

        currentType = type;

        // The string forms of StopCoroutine and StartCoroutine belong together: StopCoroutine by
        // name only stops coroutines started by name, which ends the previous schedule before the
        // new one begins.
        StopCoroutine("playSchedule");
        StartCoroutine("playSchedule", type);
    }

    /// <summary>
    /// Resumes the current clip after a scene load if it has stopped.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (audio.clip != null)
        {
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
    }
}
