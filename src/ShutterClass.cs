/*
 * Runs a shutter animation on the default clip of the GameObject's Animation component and
 * destroys the scene root when it ends. Awake takes that clip's AnimationState and sets its speed
 * to animSpeed. Play runs it forward at speed 1, backAnim plays it backwards from the end at
 * -animSpeed, and Pause freezes it. Update advances time by hand while Time.timeScale is zero and
 * sets animFinished when the clip reaches the end in its current direction, destroying the root
 * unless back_Anim is set.
 */
using UnityEngine;

public class ShutterClass : MonoBehaviour 
{

	AnimationState shutterState;
	public bool animFinished;
	protected float lastRealTime;
    public bool back_Anim;

	public GameObject ShutterHintObject;

	public float animSpeed = 1.0f;
	protected float lastSpeed = 1.0f;


	/// <summary>
	/// Static across all shutters: every Awake after the first destroys the hint object it finds.
	/// </summary>
	static bool firstTime = true;

	void Awake () 
	{
		if (ShutterHintObject == null)
        {
			ShutterHintObject = GameObject.Find ("ShutterHint");

		}
		if (!firstTime && ShutterHintObject)
        {
			Destroy (ShutterHintObject);
		}

		firstTime = false;
		animFinished = false;
		shutterState = animation[animation.clip.name];
		shutterState.speed = animSpeed;
		lastRealTime = Time.realtimeSinceStartup;
	}

	public bool isPaused
    {
		get { return shutterState.speed == 0; }
		set
        {
			if (value != isPaused)
            {
                // Pausing keeps the current speed in lastSpeed and resuming restores it, including
                // a negative speed from backAnim.
                if (value)
                {
					lastSpeed = shutterState.speed;
					shutterState.speed = 0;
				}
                else
                {
					shutterState.speed = lastSpeed;
				}
			}
		}
	}

	public float position
    {
		get{ return shutterState.time;}
		set{ shutterState.time = value;}
	}

	public virtual void backAnim()
	{
		animFinished = false;
		
		// A negative speed starting from normalizedTime 1 plays the clip from its end back to its
		// start.
		shutterState.speed = -animSpeed;
		shutterState.normalizedTime = 1f;
		shutterState.enabled = true;
		shutterState.weight = 1;

		lastRealTime = Time.realtimeSinceStartup;
	}
	
	public virtual void Play()
	{
		if(ShutterHintObject)
        {
            Destroy (ShutterHintObject);
		}
		
		shutterState.enabled = true;
		shutterState.weight = 1;
		// Keeps the current point when resuming, clamped so it never starts before 0.
		shutterState.normalizedTime = Mathf.Max(0, shutterState.normalizedTime);
		shutterState.speed = 1f;
	}

	public virtual void Pause()
	{
		shutterState.enabled = true;
		shutterState.weight = 1;
		shutterState.speed = 0;
	}

	void Update () 
	{
		if (Time.timeScale == 0f) 
        {
			// we have to manually take time time
			float timeDelta = Time.realtimeSinceStartup - lastRealTime;
			// Real elapsed time is used because the animation stands still while timeScale is
			// zero.
			shutterState.time += timeDelta * shutterState.speed;
			lastRealTime = Time.realtimeSinceStartup;
		}

		// Example: after backAnim the speed is negative, so reaching normalizedTime 0 counts as
		// finished; forward play finishes at 1, and a paused clip with speed 0 never finishes.
		if (shutterState.normalizedTime <= 0 && shutterState.speed < 0
		    || shutterState.normalizedTime >= 1 && shutterState.speed > 0) {
			animFinished = true;
            if (!back_Anim)
            {
                DestroyRoot();
            }
		}
	}


    public virtual void DestroyRoot()
    {
		if(Application.isPlaying)
		{
			Destroy(gameObject.transform.root.gameObject);
		}
    }

	void StartLoading()
	{
		if(Application.isPlaying)
		{
			// If the root holds a LoadSceneOnAnimTime, the level load starts and the shutter is
			// paused.
			LoadSceneOnAnimTime loadScene=gameObject.transform.root.GetComponent<LoadSceneOnAnimTime>();
			if(loadScene)
			{
				loadScene.LoadTheLevel();
				isPaused = true;
			}
		}
	}

	void OnButtonsAnimationPlay()
	{
		GameObject buttons = GameObject.Find("gamePlayButtones");
		if(buttons != null)
		{
			buttons.SetActive(false);
			buttons.SetActive(true);
		}
	}
}
