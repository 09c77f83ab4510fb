/*
 * Drives a scene-transition shutter by playing named clips on the Animation component, instead of
 * the single clip state the base ShutterClass uses. Update watches back_Anim: when it differs from
 * the last direction, finishAnim plays for false and startAnim for true. While Time.timeScale is
 * zero it advances the clip by real elapsed time. Once normalizedTime reaches 1 it sets
 * animFinished and, unless back_Anim is set, destroys the whole root object. position, speed and
 * isPaused all act on the AnimationState for currentState.
 */
using UnityEngine;

public class SceneTransation : ShutterClass
{
    string currentState;
    /// <summary>
    /// Starts at -1, which matches neither 0 nor 1, so the first Update always starts a clip.
    /// </summary>
    int animDir = -1;
    private Animation _animation;
    private Animation animation { get { if (_animation == null) _animation = GetComponent<Animation> (); return _animation; } }

    private int AnimDir { get { return back_Anim ? 0 : 1; } }

    public string startAnim = "Start";
    public string finishAnim = "Finish";

    /// <summary>
    /// Static and shared by every instance, separate from ShutterClass's field of the same name:
    /// each Awake after the first destroys the hint object.
    /// </summary>
    static bool firstTime = true;

	void Awake () 
	{
		if (ShutterHintObject == null)
        {
            ShutterHintObject = GameObject.Find ("SceneTransation");
		}

		if (!firstTime && ShutterHintObject)
        {
            Destroy (ShutterHintObject);
		}

		firstTime = false;
		animFinished = false;
		lastRealTime = Time.realtimeSinceStartup;
	}

	public override void backAnim()
	{
		animDir = AnimDir;

		animFinished = false;
        animation.Play(finishAnim);
        currentState = finishAnim;

        lastRealTime = Time.realtimeSinceStartup;
	}
	
	public override void Play()
	{
		animDir = AnimDir;

		if(ShutterHintObject)
        {
            Destroy (ShutterHintObject);
		}
        animation.Play(startAnim);
        currentState = startAnim;
    }

	public override void Pause()
	{
		speed = 0;
	}

	void Update () 
	{
        // Example: with back_Anim false, AnimDir is 1 and animDir is -1 on the first frame, so
        // backAnim plays finishAnim and sets animDir to 1.
        if (animDir != AnimDir)
        {
            if (!back_Anim)
            {
                backAnim();
            }
            else
            {
                Play();
            }
        }

        if (Time.timeScale == 0f)
        {
            // we have to manually take time time
            float timeDelta = Time.realtimeSinceStartup - lastRealTime;
            // The Animation does not advance while timeScale is zero, so real time elapsed since
            // the last frame, multiplied by speed, is added to the clip time.
            position += timeDelta * speed;
            lastRealTime = Time.realtimeSinceStartup;
        }

        if (normalizedTime >= 1)
        {
            animFinished = true;
            if (!back_Anim)
            {
                DestroyRoot();
            }
        }
	}

    public override void DestroyRoot()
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
			// If the root holds a LoadSceneOnAnimTime, the level load starts and the clip is
			// paused; the buttons refresh runs either way.
			LoadSceneOnAnimTime loadScene=gameObject.transform.root.GetComponent<LoadSceneOnAnimTime>();
			if(loadScene)
			{
				loadScene.LoadTheLevel();
				isPaused = true;
			}

			// Play Buttons Animation
			OnButtonsAnimationPlay();
		}
	}

	void OnButtonsAnimationPlay()
	{
		GameObject buttons = GameObject.Find("gamePlayButtones");
		if(buttons != null)
		{
			// Switching "gamePlayButtones" off and on makes it go through its disable and enable
			// cycle again.
			buttons.SetActive(false);
			buttons.SetActive(true);
		}
	}

    public bool isPaused
    {
        get { return speed==0; }
        set
        {
            // Setting the state it already has does nothing, so a second pause cannot overwrite
            // lastSpeed with 0.
            if (value != isPaused)
            {
                if (value)
                {
                    lastSpeed = speed;
                    speed = 0;
                }
                else
                {
                    speed = lastSpeed;
                }
            }
        }
    }

    public AnimationState animatorStateInfo
    {
        // These properties read the state of currentState, so they depend on Play or backAnim
        // having set it.
        get { return animation[currentState]; }
    }

    public float position
    {
        get { return animatorStateInfo.time; }
        set { animatorStateInfo.time = value;}
    }
    public float normalizedTime
    {
        get { return animatorStateInfo.normalizedTime; }
    }
    
    public float speed
    {
        get { return animatorStateInfo.speed; }
        set {animatorStateInfo.speed = value; }
    }
}
