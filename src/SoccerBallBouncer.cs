/*
 * Handles the soccer ball's reaction to hits. Car hits below a speed limit get an extra push along
 * the impact and upward. Each collision plays the next impact sound at a speed-based volume. A
 * strong car hit turns on a wind effect, which Update turns off again once the ball slows down.
 */
using UnityEngine;

public class SoccerBallBouncer : MonoBehaviour {
	
	AudioSource audio;
		
	public string[] audioClips;
	/// <summary>
	/// Starts at -1 so the first clip played is index 0.
	/// </summary>
	public int audioIndex = -1;
	
	public NetworkBall ball;
	
	public float bounceMultiplier=1.5f;

	void playRandomAudio () {
		//	pick next from array
		if (audioIndex < audioClips.Length - 1){
			++audioIndex;	
		}
		else{
			audioIndex = 0;
		}
		
		//	play
		string fileName = audioClips[audioIndex];
		// Clips are loaded from Resources by name on every hit. Nothing plays if the load or the
		// AudioSource is missing.
		AudioClip impact = Resources.Load<AudioClip>(fileName);
		if (impact != null && audio != null)
		{
			audio.clip = impact;			//set it as the active clip
			audio.Play();					//and play it
		}
	}
	
	public float ballVelocity;
	
	public float WindTurnOnVelocity = 40;
	public float WindTurnOffVelocity = 30;
	private bool enableWind;
	
	void Awake()
	{
	}
	
	void Start()
	{
		audio = GetComponent<AudioSource>();
		ball.Wind.SetActive(false);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (!enabled || collision == null || collision.contacts == null || collision.contacts.Length == 0)
			return;
		
		bool isCar = collision.transform.root.GetComponent<CarVisuals>() ? true : false;
		float velocity = collision.relativeVelocity.magnitude;
		Vector3 normal = collision.contacts[0].normal;
		// Only slow car hits (under 60) whose contact normal points mostly sideways or down (y
		// under 0.5) get the bounce. Force is added both along the relative velocity and straight
		// up, scaled by bounceMultiplier.
		if (isCar && velocity < 60 && normal.y < 0.5f)
		{
			gameObject.rigidbody.AddForce(collision.relativeVelocity * bounceMultiplier);
			gameObject.rigidbody.AddForce(collision.relativeVelocity.magnitude * Vector3.up * bounceMultiplier);
		}
		
		//	set audio volume
		if (audio == null)
		{
			Debug.LogError("audio is null");
		}
		else if (isCar)
		{
			//	for ball, volume is 0..velocity i.e. 20 m/s = full volume
			audio.volume = Mathf.Clamp(velocity / 20, 0, 1);
		}
		else
		{
			// Non-car hits stay between 0.1 and 0.5 volume. Speed 1 gives 0.1, speed 4 gives 0.2,
			// and speed 30 is clamped to 0.5.
			audio.volume = Mathf.Clamp(velocity / 20, 0.1f, 0.5f);
		}
		
		//	play the next audio clip	
		playRandomAudio();
		
		// The on and off thresholds differ (40 and 30 by default), so the wind does not flicker
		// around a single speed.
		if (isCar && velocity > WindTurnOnVelocity)
		{
			ball.Wind.SetActive(true);
			enableWind = true;
		}
	}
	
	void Update()
	{
		if (rigidbody == null)
			return;
		
		// Updated every frame, even when the wind is off, so the current speed can be read from
		// outside.
		ballVelocity	= rigidbody.velocity.magnitude;
		
		if (!enableWind)
			return;
		
		if (rigidbody.velocity.magnitude < WindTurnOffVelocity)
		{
			enableWind = false;
			ball.Wind.SetActive(false);
		}
	}
}
