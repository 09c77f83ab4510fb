/*
 * Runs the pre-race intro and the 3-2-1-Go countdown for a scene. Start hides the GUI, disables
 * most camera scripts through Initialize and marks Photon rooms whose RoomType is "Free" as
 * hangouts. StartFlyBy plays the intro camera. StopFlyBy, also reached by pressing Return while
 * the tutorial is shown, ends the intro and starts a coroutine chain: HidePathSprite, then Show3,
 * Show2, Show1, ShowGo and Hide321Go, with EnableCamera started beside Show3. Each step clears
 * earlier coroutines with StopAllCoroutines before starting the next, so the fly-by and the
 * countdown share one set of running coroutines.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayMakerProxy : MonoBehaviour
{
    public GameObject tutorialObject;

    public string _0______________________________________________;
    public string GLOBALS_________________________________________;
    [HideInInspector]
    public GameObject AnimationObject;
    public Transform camStartPosition;
    public GameObject MainCamera;
    public GameObject SkipIntroButton;
    public GameObject CameraButton;
    public GameObject sprite3;
    public GameObject sprite2;
    public GameObject sprite1;
    public GameObject spriteGo;
    public GameObject spriteGoFootball;
    [HideInInspector]
    public GameObject storePlayerCar;
    public GameObject rankObject;

    public bool isDriftWar;
    public bool isMulti;
    public bool isFreemode;

    public bool isWatcher;
    public bool isHangout;

    /// <summary>
    /// Assigned in Awake so other scripts' Start methods can reach it; a second instance overwrites
    /// it.
    /// </summary>
    public static PlayMakerProxy Instance;
    private GameSession session;
    private GUIManager gm;
	
    void Awake()
    {
		Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The GUI hidden here stays hidden until Hide321Go, which shows it again only when isMulti
        // is false.
        session = GameSession.Instance;
        gm = GUIManager.instance;
        if (gm)
        {
            gm.showGUI(false);
        }
        Debug.Log("Start");

        StopAllCoroutines();
        StartCoroutine(Initialize());
		gm.ChangeTargetButton.gameObject.SetActive(false);

        // isHangout is read at the end of ShowGo to reveal the change-target button; a room
        // without a RoomType property leaves it unchanged.
        if(PhotonNetwork.room != null && 
            PhotonNetwork.room.customProperties.ContainsKey("RoomType"))
        {
            string roomType = (string)PhotonNetwork.room.customProperties["RoomType"];
            if(roomType == "Free")
            {
                isHangout = true;
            }
        }

    }

    public void StartFlyBy()
    {
        // Once StopFlyBy has set session.started, later calls do nothing, so the intro cannot
        // replay.
        if(session.started)
        {
            return;
        }
        if(tutorialObject)
        {
            tutorialObject.SetActive(true);
        }
        Debug.Log("StartFlyBy");
        // Cancels any running countdown or earlier fly-by before the intro starts.
        StopAllCoroutines();
        StartCoroutine(MoveToCar());
    }

    public void StopFlyBy()
    {
        // Setting started first stops StartFlyBy from restarting the intro while the countdown
        // runs.
        session.started = true;
        IntroductionCamera.Instance.Close();
        IntroductionCamera.Instance.Disable();
		
        if(tutorialObject)
        {
            tutorialObject.SetActive(false);
        }
		
        Debug.Log("StopFlyBy");
        // Stops every iTween animation and this component's coroutines, so no fly-by step keeps
        // moving the camera once the countdown begins.
        iTween.Stop();
        StopAllCoroutines();
        StartCoroutine(HidePathSprite());
		
		// Plays the count sound once and replaces the sound queue with the game loop.
		if(SoundManager.Instance != null){
            SoundManager.Instance.Play(SoundManager.Instance.GameCount);
            SoundManager.Instance.RemoveQueue();
            SoundManager.Instance.AddToQueue(SoundManager.Instance.GameLoop);
		}
    }

    private IEnumerator Initialize()
    {
        Debug.Log("Initialize");
        // Without a main camera the coroutine ends early and promodeButton is left unassigned.
        if (MainCamera == null)
        {
            yield break;
        }

        // Every MonoBehaviour returned for the camera is disabled except those whose exact type is
        // DriftCam or BoostCamera; EnableCamera later turns CameraControl back on.
        MonoBehaviour[] allMono = utiles.getAllComponents<MonoBehaviour>(MainCamera);
        foreach (MonoBehaviour mb in allMono)
        {
            if (mb.GetType() == typeof(Animator) || 
                mb.GetType() == typeof(DriftCam) ||
                mb.GetType() == typeof(BoostCamera))
            {
                continue;
            }

            if (mb.GetType() != typeof(AudioListener) || mb.GetType() != typeof(Transform))
            {
                mb.enabled = false;
            }
        }

        // Found by name and hidden here; EnableCamera shows it again in pro mode, so that step
        // relies on this lookup having run.
        promodeButton = GameObject.Find("ProMode Button");
        if(promodeButton)
        {
            promodeButton.SetActive(false);
        }
    }

    IEnumerator MoveToCar()
    {
        Debug.Log("MoveToCar");
        // GameObject.Find only returns active objects, so the lookup is made before the button is
        // hidden, and the reference is reused in Hide321Go.
        if(everyPlayButton == null)
        {
            everyPlayButton = GameObject.Find("EveryPlay Button");
        }

        CameraButton.SetActive(false);
        pauseButton.SetActive(false);
        directorButton.SetActive(false);
        everyPlayButton.SetActive(false);
        chatButton.SetActive(false);

		// Hands the intro over to IntroductionCamera; the coroutine itself ends straight away.
		float length = IntroductionCamera.Instance.Play();
		
        yield break;
    }

    IEnumerator EnableCamera()
    {
        Debug.Log("EnableCamera");
        // Stops the intro look-at script and resets its local rotation before CameraControl takes
        // over.
        LookAtTheTarget lookAtTheTarget = utiles.findChildByName<LookAtTheTarget>(MainCamera.transform, "MainCamera", false);
        if(lookAtTheTarget)
        {
            lookAtTheTarget.enabled = false;
            lookAtTheTarget.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        }

        utiles.SetCompnentEnable<CameraControl>(MainCamera, true);
        MainCamera.SendMessage("SwitchToDefaultCam", SendMessageOptions.DontRequireReceiver);

        object isPro;
        // Pro mode applies only in multiplayer rooms whose proMode property is the boolean true;
        // Equals compares the boxed value, so a missing key or false keeps the default camera.
        if(session.mode == GameSession.Mode.Multiplayer &&
            PhotonNetwork.room.customProperties.TryGetValue("proMode", out isPro) &&
            isPro.Equals(true))
        {
            CameraControl camControl = MainCamera.GetComponent<CameraControl>();
            // storePlayerCar is never set in this class and is hidden from the inspector, so it
            // has to hold the player's car by the time the countdown starts.
            camControl.Target = storePlayerCar.transform;
            camControl.UpdateTarget();
            
            GameObject CameraButton = GameObject.Find("Camera Button");
            CameraButton.SetActive(false);
            MainCamera.SendMessage("SwitchToDashCam", SendMessageOptions.DontRequireReceiver);

            InitializeMultiplayerTimeTrialMode game = InitializeMultiplayerTimeTrialMode.instance;
            // The same flag is set here, on the multiplayer time-trial initializer and on
            // RelayMoga; Hide321Go reads this copy.
            this.isProMode = true;
            game.isProMode = true;
            
            RelayMoga.instance.isPro = true;
            
            CarInterior interior = storePlayerCar.GetComponent<CarInterior>();
            interior.ShowInterior(true);
            
            directorButton.SetActive(false);
            promodeButton.SetActive(true);
        }
        yield break;
    }

    public bool isProMode;
    IEnumerator HidePathSprite()
    {
        Debug.Log("HidePathSprite");
        if (AnimationObject)
        {
            AnimationObject.SendMessage("EndAnimation", SendMessageOptions.DontRequireReceiver);
        }
        SkipIntroButton.SetActive(false);
        CameraButton.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(EnableCamera());
        yield return StartCoroutine(Show3());
    }

    IEnumerator Show3()
    {
        GUIManager gm = GUIManager.instance;

        if(session.mode == GameSession.Mode.Multiplayer)
        {
            // Polls once a second until every player's levelIsLoaded property is true, and a
            // player without the key counts as not ready. waitingTime grows by one per poll and
            // the loop gives up once it passes 10, so this wait lasts at most about 11 seconds.
            bool allReady = false;
            float waitingTime = 0;
            while(!allReady)
            {
                allReady = true;
                for(int i=0; i< PhotonNetwork.playerList.Length; ++i)
                {
                    PhotonPlayer p = PhotonNetwork.playerList[i];
                    if(!p.customProperties.ContainsKey("levelIsLoaded"))
                    {
                        p.customProperties["levelIsLoaded"] = false;
                    }
                    bool playerIsReady = (bool)p.customProperties["levelIsLoaded"];
                    if( !playerIsReady )
                    {
                        allReady = false;
                        break;
                    }
                }

                if(!allReady)
                {
                    GuiManager.ShowWaitingOtherPlayers();
                    yield return new WaitForSeconds(1);
                    ++waitingTime;
                    if(waitingTime > 10)
                        break;

                }
            }
        }

        // Next it waits, with no time limit, until every non-null car in session.cars reports
        // visible. ShowGo repeats this check before Go.
        bool isReplay = true;
        while(isReplay)
        {
            isReplay = false;
            for(int i=0; i<session.cars.Count; ++i)
            {
                NetworkRigidbody car = session.cars[i];
                if(car && !car.visible)
                {
                    isReplay = true;
                    break;
                }
            }
            if(!isReplay)
                break;
            GuiManager.ShowCustomLabelMesasge("Waiting replay", Color.red);
            yield return new WaitForSeconds(1);
        }

        // Each count step updates the session count, turns on its sprite, waits one second, then
        // clears coroutines and starts the next step. The next step is started after
        // StopAllCoroutines so that it is not cancelled along with the rest.
        session.ShowCount(3);
        ShowCounter3();
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine(Show2());
    }

    IEnumerator Show2()
    {
        session.ShowCount(2);
        ShowCounter2();
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine(Show1());
    }

    IEnumerator Show1()
    {
        session.ShowCount(1);
        ShowCounter1();
        yield return new WaitForSeconds(1f);
        StopAllCoroutines();
        yield return StartCoroutine(ShowGo());
    }

    void playAudio(string clipname)
    {
        // Plays the first AudioSource on spriteGo whose clip name equals clipname; sources after a
        // match are left alone, and if no clip matches nothing plays.
        AudioSource[] audioSources = spriteGo.GetComponents<AudioSource>();

        foreach(AudioSource audioSource in audioSources)
        {
            if(audioSource.clip.name == clipname)
            {
                audioSource.Play();
                break;
            }
        }
    }


    IEnumerator ShowGo()
    {
        Debug.Log("ShowGo");
        bool isReplay = true;
        while(isReplay)
        {
            isReplay = false;
            for(int i=0; i<session.cars.Count; ++i)
            {
                NetworkRigidbody car = session.cars[i];
                if(car != null && !car.visible)
                {
                    isReplay = true;
                    break;
                }
            }
            if(!isReplay)
                break;
            GuiManager.ShowCustomLabelMesasge("Waiting replay", Color.red);
            yield return new WaitForSeconds(1);
        }

        // Count 0 marks Go. StartGame is sent to MAIN without requiring a receiver, and
        // SetGameMode.StartGame is one handler for that message.
        session.ShowCount(0);
        ShowCounterGo();
        MAIN.SendMessage("StartGame", SendMessageOptions.DontRequireReceiver);

        yield return new WaitForSeconds(1f);

        StopAllCoroutines();

        // Only hangout rooms, detected in Start, get the change-target button back.
        if(isHangout)
        {
            gm.ChangeTargetButton.gameObject.SetActive(true);
        }
        yield return StartCoroutine(Hide321Go());
    }

    IEnumerator Hide321Go()
    {
        Debug.Log("Hide321Go");
        // -1 follows 0 (Go) to end the count sequence 3, 2, 1, 0 passed to ShowCount.
        session.ShowCount(-1);
        HideCounters();
        session.goCounterDone = true;
        StopAllCoroutines();

        GUIManager gm = GUIManager.instance;
        // Single-player only: the GUI returns, the nos button shows if it is assigned, and the
        // drone button shows only if an active object named HoverCem exists.
        if(!isMulti) 
        {
            gm.showGUI(true);
            RelayGUIInput rlInput = RelayGUIInput.instance;
            if(rlInput.nosButton != null)
                rlInput.nosButton.gameObject.SetActive(true);
            if(rlInput.droneButton != null && GameObject.Find("HoverCem"))
                rlInput.droneButton.SetActive(true);
        }

        pauseButton.SetActive(true);
        // directorButton is set again below from isMulti, and that later call decides its final
        // state.
        if(!isProMode && !isWatcher)
        {
            directorButton.SetActive(true);
        }
        
        if (everyPlayButton == null)
        {
            everyPlayButton = GameObject.Find("EveryPlay Button");
        }
        everyPlayButton.SetActive(true);
        directorButton.SetActive(!isMulti);
        chatButton.SetActive(isMulti);

        // In football games the camera switches to look at the local ball and team ranks are
        // refreshed; a missing ball only logs an error.
        if (FootballGameController.Instance != null)
        {
            if (session.myBall != null)
            {
                session.camLookAt.SetTarget(session.myBall.transform);

                MainCamera.SendMessage("SwitchToPathLook2", SendMessageOptions.DontRequireReceiver);

                session.updateTeamRank();
            }
            else
            {
                Debug.LogError(" NetworkBall.MyBall is null ???");
            }
        }

        yield break;
    }

    /// <summary>
    /// Each ShowCounter method turns off every other countdown sprite and turns one on, so any call
    /// order leaves a single number visible.
    /// </summary>
    public void ShowCounter3()
    {
        sprite2.SetActive(false);
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);

        sprite3.SetActive(true);
    }

    public void ShowCounter2()
    {
        sprite1.SetActive(false);
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);

        sprite3.SetActive(false);
        sprite2.SetActive(true);
    }

    public void ShowCounter1()
    {
        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
        
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(true);       
    }

    public void ShowCounterGo()
    {
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);

        // Football games use their own Go sprite; otherwise the standard one is shown.
        if(FootballGameController.Instance != null)
        {
            spriteGo.SetActive(false);
            spriteGoFootball.SetActive(true);
        }
        else
        {
            spriteGoFootball.SetActive(false);
            spriteGo.SetActive(true);
        }
    }

    public void HideCounters()
    {
        sprite3.SetActive(false);
        sprite2.SetActive(false);
        sprite1.SetActive(false);

        spriteGo.SetActive(false);
        spriteGoFootball.SetActive(false);
    }

    void Update()
    {
        // Return skips the intro only while the tutorial object is active in the hierarchy;
        // StartFlyBy turns it on and StopFlyBy turns it off.
        if(tutorialObject != null &&
            tutorialObject.activeInHierarchy &&
            Input.GetKeyDown(KeyCode.Return))
        {
            UICamera.selectedObject = null;
            StopFlyBy();
        }
    }

    public float tTime = 6.0f;
    public string _1______________________________________________;
    public string _Initialize;
    private GameObject promodeButton;

    public string _2______________________________________________;
    public string _MoveToCar;
    public GameObject pauseButton;
    public GameObject directorButton;
    public GameObject everyPlayButton;
    public GameObject chatButton;
    public GameObject MAIN;

    public string _4______________________________________________;
    public string _EnableCamera;

    public string _3______________________________________________;
    public string _HidePathSprite;

    public string _5______________________________________________;
    public string _Show3;

    public string _6______________________________________________;
    public string _Show2;

    public string _7______________________________________________;
    public string _Show1;

    public string _8______________________________________________;
    public string _ShowGo;

    public string _9______________________________________________;
    public string _Hide321Go;

}
