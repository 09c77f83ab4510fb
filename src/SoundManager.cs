/*
 * Persistent music player that plays a start clip for the garage or game scene and then moves on
 * to the queued follow-up clip. Play marks clips whose name contains "loop" so that Update
 * restarts them by hand after they end. Update also starts the first queued clip whenever nothing
 * is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(AudioSource))]
public class SoundManager  : MonoBehaviour 
{
	
	public AudioClip GarageStart;
	public AudioClip GarageLoop;
	public AudioClip EditingMode;
	public AudioClip GameStart;
	public AudioClip GameCount;
	public AudioClip GameLoop;
	public AudioClip GameHalfTime;
	public AudioClip GameEndTime;
	
	
	public List<AudioClip> audioQueue = new List<AudioClip>();
	private bool playing;
	private bool loop;
	
	public static SoundManager _instance = null;
	public static SoundManager Instance
	{
		get 
		{
			if (_instance == null)
			{
				// Falls back to searching the scene when no instance has run Awake yet.
				_instance = FindObjectOfType<SoundManager>();
			}
			
			return _instance;
		}
	}
	
	void Awake()
	{		
		DontDestroyOnLoad(gameObject);
		
		// Every new SoundManager that wakes takes over the static instance.
		_instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Runs the scene check for the first scene after one second.
		StartCoroutine(OnLevelWasLoaded(0));
	}
	
	IEnumerator OnLevelWasLoaded(int level)
    {
		yield return new WaitForSeconds(1);
		
		if (NetworkChecker.IsGarage(Application.loadedLevelName))
		{
			// Skips restarting when the scene's start clip is already playing, so the music
			// continues across reloads of the same kind of scene.
			if (!Instance.IsAudioPlaying(Instance.GarageStart))
			{
				Play(Instance.GarageStart);
				AddToQueue(Instance.GarageLoop);
			}
		}
		else if(NetworkChecker.IsGameScene(Application.loadedLevelName))
		{
			if (!Instance.IsAudioPlaying(Instance.GameStart))
			{
				Play(Instance.GameStart);
				AddToQueue(Instance.GameLoop);
			}
		}
	}
	
	public void Play( AudioClip clip )
	{
		audio.clip = clip;
		audio.Play();
		
		playing = true;
		
		// The name check ignores case, so "GarageLoop" counts as looping. AudioSource looping is
		// kept off, and Update does the repeat instead.
		loop = audio.clip.name.ToLower().Contains("loop");
		audio.loop = false;
	}
	
	public bool IsAudioPlaying( AudioClip clip )
	{
		return audio.clip == clip && audio.isPlaying;
	}
	
	
	public void AddToQueue( AudioClip clip )
	{
		audioQueue.Add( clip );
	}
	
	public void RemoveQueue()
	{
		audioQueue.Clear();
	}
	
	public void StopAllAudio()
	{
		audioQueue.Clear();
		audio.loop = false;
		audio.Stop();
		
		audio.clip = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!audio.isPlaying )
		{
			if ( audioQueue.Count > 0)
			{
				// Only the first queued clip is played, and the whole queue is then cleared. A
				// null clip at the front leaves the queue as it is.
				AudioClip clip = audioQueue[0];
				
				if (clip != null)
				{
					Play(clip);
					RemoveQueue();
				}
			}
			else if(loop)
			{
				// Restarts the current clip once it ends if Play marked it as a loop.
				audio.Stop();
				audio.Play();
			}
		}
	}
}
