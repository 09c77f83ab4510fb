/*
 * Runs a timed single-player free-drive round. Start spawns the local player's ball and car from
 * saved preferences, places the car in slot 0 of CarMain and sets up the relay GUI buttons. It
 * then hands off either to a camera fly-by or directly to StartFreeMode, which calls ResetTimer to
 * start the countdown. Update lowers session.TimeLeft once per second while the session is live
 * and calls showGameOver at zero; showGameOver locks input, shows the end window and records
 * consumable usage through RegisterStats. Coroutines here wait frame by frame on shared
 * GameSession state (session, playerCar, rigidPlayer) before touching it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InitializeFreeMode : MonoBehaviour
{   
    /// <summary>
    /// Assigned in Start from GameSession.Instance; refreshPortal, started earlier in Awake, waits
    /// until this is non-null.
    /// </summary>
    internal GameSession session;
    private static InitializeFreeMode _instance;
    /// <summary>
    /// Returns the instance set in Awake, or searches the scene when accessed before Awake or after
    /// the stored object was destroyed, since Unity's == null is true for destroyed objects.
    /// </summary>
    public static InitializeFreeMode instance
    {
        get
        {
            if (_instance == null) 
            {
                _instance = GameObject.FindObjectOfType<InitializeFreeMode>();
            }
            return _instance;
        }
    }

    public Transform spawnPosition;
    
    public string current_body_model;
    public LookAtTheTarget smLookAt;
    public GameObject targetFSMObject;

    public UILabel highScoreLabel;
    
    /// <summary>
    /// lastTime marks the most recent whole-second tick in Update; startTime marks when ResetTimer
    /// began the round and is the base for totalTime.
    /// </summary>
    public float lastTime;
    public float startTime;	
    public UILabel timeLeftLabel;
    public UILabel totalTimeLabel;
    public float totalTime;

    public UIImageButton continueButton;
    public UIImageButton exitButton;
    public UILabel gameOverLabel;
    public GameObject gameOverWindow;
    public TimedObject styleGui;
    public TimedObject donutGui;
	public TimedObject wheelieGui;
    
  
    private CarControl currentCarControl;
    
    public LookAtTarget[] laserLookAtTarget;

	public GameObject timeIcon;
    public GameObject coneIcone;

    public UIAnchor teamScoreObject;
    public UILabel ScoreLabel;

    private RelayGUIInput rlInput;

    void OnEnable()
    {
    }

    void SetDirty()
    {
    }
    
    /// <summary>
    /// Fills spawnPosition from a scene object named "carSpawnPoint", but only when nothing was
    /// assigned. Awake calls this too, so the lookup also happens at runtime before InitCar reads
    /// spawnPosition.
    /// </summary>
    void OnValidate()
    {
		if(spawnPosition == null)
		{
	        GameObject focusObject = GameObject.Find("carSpawnPoint");
	        if(focusObject){
	    	    spawnPosition = focusObject.transform;
	    	    SetDirty();
	    	}
		}       
    }

    void Awake()
    {
        // Set first so any access to instance returns this object without a scene search.
        _instance = this;

        OnValidate();
        
        // Started here but does nothing until Start has assigned session and the player car
        // exists.
        StartCoroutine(refreshPortal());
    }

    /// <summary>
    /// Once the car exists, refreshes the portal button every second. If the car lacks
    /// PortalSupport or no PortalSpawner exists, the button is hidden and the coroutine ends;
    /// neither condition is checked again. Otherwise the button is shown in one of two states.
    /// While a PortalEnter instance exists, the icon children show, clicks are blocked and the
    /// label and progress are cleared. When none exists, the icon is hidden, clicks are allowed and
    /// the label reads a green "Ready" at progress 100.
    /// </summary>
    IEnumerator refreshPortal()
    {
        while (session == null) yield return null;

        while (session.playerCar == null) yield return null;

        while( true )
        {
            PortalSupport playerPortalSupport = session.playerCar.GetComponent<PortalSupport>();
            if( playerPortalSupport == null)
            {
                RelayGUIInput.instance.portalButton.SetActive(false);
                yield break;
            }

            if(PortalSpawner.instance == null)
            {
                RelayGUIInput.instance.portalButton.SetActive(false);
                yield break;
            }

            RelayGUIInput.instance.portalButton.SetActive(true);

            if(PortalEnter.instance != null)
            {
                utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, true, "icon");
                RelayGUIInput.instance.portalButton.collider.enabled = false;

                RelayGUIInput.instance.portalLabel.color = Color.white;
                RelayGUIInput.instance.portalLabel.text = string.Empty;
                RelayGUIInput.instance.portalProgress.progress = 0;
            }
            else
            {
                utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, false, "icon");
                RelayGUIInput.instance.portalButton.collider.enabled = true;

                RelayGUIInput.instance.portalLabel.color = Color.green;
                RelayGUIInput.instance.portalLabel.text = "Ready";
                RelayGUIInput.instance.portalProgress.progress = 100;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator Start()
    {
        // A component disabled in the scene skips setup entirely; the same enabled check guards
        // most public entry points below.
        if( enabled == false ) yield break;
    
        session = GameSession.Instance;

        ChatManager.showChat = false;
        ChatManager.enableChat = false;
        // Forces normal speed so the round starts without slow motion; showGameOver turns slow
        // motion on and ResetLevel turns it off again.
        Time.timeScale = 1f;
        // Must run after session is assigned, because InitCar calls into the session. The car it
        // requests is waited for just below before anything uses session.playerCar.
        InitCar();
        
        
        // CarMain has to sit on this same GameObject; it is used only once the car exists.
        CarMain carMain = (CarMain)GetComponent("CarMain");
        
        while (session.playerCar == null) yield return null;
        
        
        currentCarControl = session.playerCar.GetComponent<CarControl>();
        
        // The player's car takes slot 0 and is disabled first, then selected, in that order.
        carMain.Cars[0] = currentCarControl;
        carMain.DisableCar(carMain.Cars[0]);
        carMain.SelectCar(carMain.Cars[0]);
        
        // The RelayGUIInput on this object is cached on first use; RegisterStats, ResetTimer and
        // showGameOver repeat the same lazy lookup.
        if(rlInput == null){
            rlInput = GetComponent<RelayGUIInput>();
        }
        
        rlInput.callStart();


        // Optional car components are looked up only when the session doesn't already hold one.
        // The matching button shows when the component exists and is hidden otherwise. For the
        // axle, ToggleAxle is also called once right after the button is shown.
        if(session.axleSupport == null)
        {
            session.axleSupport = session.playerCar.GetComponent<AxleSupport>();
        }

        if(session.axleSupport != null)
        {
            if(RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.axleButton.SetActive(true);
                RelayGUIInput.instance.ToggleAxle();
            }
        }
        else
        {
            if(RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.axleButton.SetActive(false);
            }
        }

        if(session.policeSiren == null)
        {
            session.policeSiren = session.playerCar.GetComponent<PoliceSiren>();
        }
 
        if(session.policeSiren != null)
        {
            if(RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.sirenButton.SetActive(true);
            }
        }
        else
        {
            if(RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.sirenButton.SetActive(false);
            }
        }

        // Collects every LookAtTarget in the scene and aims it at the car. StartFreeMode clears
        // these targets, and LaserOnPlayer and LaserOnCone switch them back and forth.
        laserLookAtTarget = FindObjectsOfType<LookAtTarget>();
        
        foreach(LookAtTarget lt in laserLookAtTarget){
            lt.target = session.playerCar.transform;
        }
        
        
        // The key is the scene name plus "_Score"; for example, a level named "Park" reads
        // "Park_Score", which defaults to 0 when nothing is stored.
        string levelScoreString = Application.loadedLevelName + "_Score";
        float prevScore = PlayerPrefsWrapper.GetFloat(levelScoreString,0);
        
        if( highScoreLabel != null ){
            highScoreLabel.text = "Highest Score: " + prevScore;
        }
        
        
        // If the main camera has LookAtTheTarget, the round begins through InitCameraFlyBy;
        // otherwise StartFreeMode starts right away.
        smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
        if(smLookAt != null){
            InitCameraFlyBy();
        }
        else{
            StartCoroutine(StartFreeMode());
        }
        
        GameData.SessionStarted(session.mode, SessionV0.GameDifficulty.None, null);
        
        // Unsubscribed in OnDestroy.
        GameData.Current.OnAddXP += onXPAdded;
        
        rlInput.effectsButton.gameObject.SetActive(false);
        timeIcon.SetActive(false);
        coneIcone.SetActive(false);

	    if( GoalMarker.instance != null )
		    GoalMarker.instance.Hide();
    }

    /// <summary>
    /// Unboxes data as int, so the event has to pass a boxed int. It shows the GUIManager's XP
    /// popup with text like "25XP". The popup's 1.5 s hide timer restarts on each call: stopping by
    /// name only affects coroutines started by name, which is why the start uses the name too. As a
    /// result, XP events arriving within 1.5 s of each other keep the popup visible until 1.5 s
    /// after the latest one.
    /// </summary>
    void onXPAdded(object sender, object data)
    {
        Debug.Log("========================= add xp " + (int)data);
        GUIManager gm = GameObject.FindObjectOfType<GUIManager>();
        if( gm == null ) 
        {
            Debug.LogError("GUIManager is null");
            return;
        }
        
        if(gm.xpAnimation == null) 
        {
            Debug.LogError("XpAnimation is null");
            return;
        }

        gm.xpAnimation.SetActive(true);

        StopCoroutine("disableXpAnimation");
        StartCoroutine("disableXpAnimation", gm);

        UILabel l = utiles.findChildByName<UILabel>(gm.xpAnimation, "Xpcount");
        if( l != null )
        {
            l.text = ((int)data).ToString() + "XP";
        }

    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so under slow motion the popup stays up longer in real
    /// seconds.
    /// </summary>
    IEnumerator disableXpAnimation(GUIManager gm)
    {
        yield return new WaitForSeconds(1.5f);
        gm.xpAnimation.SetActive(false);
    }

    void OnDestroy()
    {
        GameData.Current.OnAddXP -= onXPAdded;
    }

    /// <summary>
    /// Points the lasers away from the car and leaves only the free-mode scoreboard panel active.
    /// It then waits for session.rigidPlayer before ResetTimer starts the countdown.
    /// </summary>
    public IEnumerator StartFreeMode()
    {       
        if( enabled == false ) yield break;
        
        Debug.Log("Calling StartGame from " + name);
        
        foreach(LookAtTarget lat in laserLookAtTarget){
            lat.target = null;
        }
        
        // enable scoreboard input
        if(teamScoreObject) {
            // Of the three child panels, only "Panel-free" stays enabled.
            teamScoreObject.gameObject.SetActive(true);
            utiles.enableChildrenByName(teamScoreObject.transform,false,"Panel-multi");
            utiles.enableChildrenByName(teamScoreObject.transform,false,"Panel-solo");
            utiles.enableChildrenByName(teamScoreObject.transform,true,"Panel-free");
        }
        
        while (session.rigidPlayer == null) yield return null;
        
        ResetTimer();
        
    }
    
    
    /// <summary>
    /// Aims every laser at the car and schedules LaserOnCone 4 seconds later. CancelInvoke runs
    /// first, so repeated calls restart the 4 s window rather than stacking releases.
    /// </summary>
    public void LaserOnPlayer(){
        foreach(LookAtTarget lat in laserLookAtTarget){
            lat.target = session.playerCar.transform;
        }
        CancelInvoke("LaserOnCone");
        Invoke("LaserOnCone",4f);
    }
    
       
    /// <summary>
    /// Clears every laser target; the null check covers a call before Start has filled the array.
    /// </summary>
    public void LaserOnCone(){
        if(laserLookAtTarget != null){
            foreach(LookAtTarget lat in laserLookAtTarget){
                lat.target = null;
            }
        }
    }
    
    /// <summary>
    /// Reads the player name (default "Player") and body model from preferences. The spawn point
    /// comes from GetFootballCarPos when that returns true, and from spawnPosition otherwise. It
    /// then asks the session to create the ball and the car for a PhotonPlayer built here. The ball
    /// and car ids are each incremented before use, so every call gets fresh ids; for example,
    /// LastCreatedCarId 0 gives car id 1.
    /// </summary>
    private void InitCar()
    {
        string playerName = PlayerPrefsWrapper.GetString("playerName", "Player");
        current_body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        string colorPrimary = PlayerPrefsWrapper.GetString(current_body_model + "_color_primary");
        string colorSecondary = PlayerPrefsWrapper.GetString(current_body_model + "_color_secondary");

        // Puts the network's own player on the Green team, matching the team given to the
        // PhotonPlayer built below.
        PhotonNetwork.player.customProperties["FootballTeam"] = FootballTeam.Green;
        
        Vector3 pos;
        Quaternion rot;
        
        if( session.GetFootballCarPos(out pos, out rot) == false )
        {
            pos = spawnPosition.position;
            rot = spawnPosition.rotation;
        }

        // Owns the ball and car created below, with score and stats_score starting at 0 and team
        // Green.
        PhotonPlayer p = new PhotonPlayer(true, 100, playerName);
        p.customProperties["score"] = 0;
        p.customProperties["stats_score"] = 0;
        p.customProperties["FootballTeam"] = FootballTeam.Green;
        
        
        session.LastCreatedBallId++;
        session.CreateBall(p, session.LastCreatedBallId, true, (int)FootballNetworkProfiles.green);
        
        string car_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        // The projector key is "<model>_projector"; the model is read again from the same
        // preference as current_body_model.
        string car_projector = PlayerPrefsWrapper.GetString(car_model + "_projector");
        session.LastCreatedCarId++;
        session.CreateCar(p, session.LastCreatedCarId, true, playerName, string.Empty, 0, 
            current_body_model, pos, rot, string.Empty, string.Empty, string.Empty, "Green", string.Empty, string.Empty, car_projector);
    }
    
    /// <summary>
    /// Records the donut in GameData and starts a 2-second lastDonut window that Update counts
    /// down.
    /// </summary>
    public void didDonut()
    {
        if( enabled == false ) return;
        
        Debug.Log("Donut!");
        GameData.Donut();
        lastDonut = 2f;
    }
    
    public void EagleSits()
    {
    }
    
    public void TigerHit()
    {
    }
    
    public void hitHat(NetworkRigidbody player)
    {
    }
    
    
    public void bustedSnowman(NetworkRigidbody player)
    {
    }   
    

    public void HitBulb()
    {
    }
    
    bool statsRegistered =false;
    /// <summary>
    /// Runs at most once per round; ResetTimer clears statsRegistered. This round's consumption
    /// from rlInput is added to the stored totals. The NOS total is capped at the owned count: with
    /// NOS 5, ConsumedNos 3 and 4 used, the sum is 7, so 5 is stored. For smoke and effects, a sum
    /// above the owned count leaves the stored value unchanged.
    /// </summary>
    public void RegisterStats()
    {
        if( enabled == false ) return;
        
        if( statsRegistered ) return;
        
        Debug.Log("================== stat registered =================== ");
        
        if(rlInput == null){
            rlInput = GetComponent<RelayGUIInput>();
        }
        
        int noss = PlayerPrefsWrapper.GetInt("NOS");
        int consNos = PlayerPrefsWrapper.GetInt("ConsumedNos");
        int finalNos = consNos + rlInput.consumedNos;
        
        if(finalNos <= noss)
        {
            PlayerPrefsWrapper.SetInt("ConsumedNos", finalNos);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("ConsumedNos", noss);
        }
      
        int smokes = PlayerPrefsWrapper.GetInt("SMOKE");
        int consSmoke = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
        int finalSmoke = consSmoke + rlInput.consumedSmoke;
        if(finalSmoke <= smokes)
        {
            PlayerPrefsWrapper.SetInt("ConsumedSmoke", finalSmoke);
        }
        
        int effects = PlayerPrefsWrapper.GetInt("EFFECT");
        int consEffect = PlayerPrefsWrapper.GetInt("ConsumedEffect");
        int finalEffect = consEffect + rlInput.consumedEffect;
        if(finalEffect <= effects)
        {
            PlayerPrefsWrapper.SetInt("ConsumedEffect", finalEffect);
        }

        int donuts = session.detectDonut.getFinalScore();
        float wheelies = (float)( session.wheelieTime.getFinalScore() );
        int bulbs = bulbCount;
        float airs = (float)( session.airTime.getFinalScore() );

        // Set before the GameData calls, so any later call in the same round returns early.
        statsRegistered = true;

        GameData.SessionFinished();
        GameData.Upload();
    }
    
    
    void LateUpdate()
    {
    }

    /// <summary>
    /// The last* fields are countdown windows in seconds; a positive value means the event happened
    /// recently. hasTigerHit is static, so all instances share it.
    /// </summary>
    float lastGoalScore = 0f;
    private bool hasFalconSit = false;
    public static bool hasTigerHit = false;
    
    private int bulbCount = 0;
    private float lastBulbTaken;
    private float lastHatHit;
    private float lastSnowmanHit;
    private float lastEagleSit;
    private float lastTigerHits;
    private float lastDonut;
    /// <summary>
    /// Does nothing until the session has started and the go counter is done, and stops during game
    /// over, replays or while the car is missing. TimeLeft drops by 1 whenever at least a second
    /// has passed since lastTime. lastTime then jumps to the current time, so any leftover fraction
    /// is dropped.
    /// </summary>
    void Update()
    {
        if( enabled == false ) return;
        
        if( session.started == false ) return;
        if( session.goCounterDone == false ) return;
        if( session.isGameOver || session.IsReplayPlaying ) return;
        if( session.playerCar == null ) return;
        
        float currentTime = Time.time;
        float elapsedTime = currentTime - lastTime;
        // Measured fresh each frame from startTime, which ResetTimer sets.
        totalTime = Time.time - startTime;
        if (elapsedTime >= 1f)
        {
            session.TimeLeft--;
            lastTime = currentTime;
            // Minutes and seconds are not zero-padded: 65 shows as "1:5". Values of 10 or less get
            // the red "[FF0000]" tag, others white.
            timeLeftLabel.text = (session.TimeLeft <= 10 ? "[FF0000]" : "[FFFFFF]") + (int)session.TimeLeft / 60 + ":" + (int)session.TimeLeft % 60;
        }
        
        

        // Each window shrinks by the frame's deltaTime and may end slightly below zero, at which
        // point it stops changing.
        if(lastDonut > 0)
        {
            lastDonut -= Time.deltaTime;
        }
        
        if(lastBulbTaken > 0)
        {
            lastBulbTaken -= Time.deltaTime;
        }
        
        if(lastHatHit > 0)
        {
            lastHatHit -= Time.deltaTime;
        }
        
        if(lastSnowmanHit > 0)
        {
            lastSnowmanHit -= Time.deltaTime;
        }
        
        if(lastEagleSit > 0)
        {
            lastEagleSit -= Time.deltaTime;
        }
        
        if(lastTigerHits > 0)
        {
            lastTigerHits -= Time.deltaTime;
        }
        
        if(lastGoalScore > 0)
        {
            lastGoalScore -= Time.deltaTime;
        }
        
        // While the car is on side wheels or in the air, every window is zeroed at once.
        if(session.wheelieTime.currentSideWheelieTime > 0 || session.airTime.currentAirTime > 0)
        {
            lastBulbTaken = 0;
            lastHatHit = 0;
            lastSnowmanHit = 0;
            lastEagleSit = 0;
            lastTigerHits = 0;
            lastDonut = 0;
            lastGoalScore = 0;
            
        }
                    
        // TimeLeft is lowered once a second above; game over fires on every frame it is at
        // or below 0 until isGameOver is set.
        if(session.TimeLeft <= 0)
        {
            showGameOver();
        }
    }
    
    public GameObject[] freemodeTutorials;
    /// <summary>
    /// Does nothing unless a PlayMakerProxy exists. On the first free-mode play (TutorialFree not
    /// 1), the flag is saved and one tutorial is picked at random; Random.Range with ints excludes
    /// the upper bound, so the index runs from 0 to Length-1. The proxy then gets the car and its
    /// animation object before the fly-by starts.
    /// </summary>
    void InitCameraFlyBy()
    {
        PlayMakerProxy pmp = FindObjectOfType(typeof(PlayMakerProxy)) as PlayMakerProxy;
        if(pmp == null)return;
        
        if(freemodeTutorials.Length > 0)
        {
            int tutorialFree = PlayerPrefsWrapper.GetInt("TutorialFree", 0);
            if(tutorialFree != 1){
                PlayerPrefsWrapper.SetInt("TutorialFree",1);
                pmp.tutorialObject = freemodeTutorials[Random.Range(0, freemodeTutorials.Length)];
            }
        }
        
        pmp.isFreemode = true;
        
        //cache player car
        pmp.storePlayerCar = session.playerCar;
        
        CarAnimations animations = session.playerCar.GetComponentInChildren<CarAnimations>();
        if( animations != null )
            pmp.AnimationObject = animations.gameObject;
        
        pmp.StartFlyBy();
    }
    
    /// <summary>
    /// Finds the first direct child named "StartMarker", sets it and its descendants active
    /// according to flag, and returns it, or null when there is none.
    /// </summary>
    GameObject setMarker(GameObject pathObject,bool flag)
    {
        GameObject maker = null;
        foreach (Transform child in pathObject.transform)
        {
          if(child.gameObject.name=="StartMarker"){
            maker = child.gameObject;
            break;
          }
        }
        if (maker != null) {
            maker.SetActiveRecursively(flag);
        }
        return maker;
    }
    
    public void setCamToPlayer(GameObject playerCar)
    {
        if( enabled == false ) return;
        
        smLookAt.target = playerCar.transform;
    }
    
    /// <summary>
    /// Truncated to int when copied into TimeLeft; the default 30 shows as a white "0:30".
    /// </summary>
    public float DefaultTime = 30;
    /// <summary>
    /// Starts a fresh countdown. lastTime and startTime are both set to now, so the first tick
    /// lands one second later. It clears statsRegistered and several event windows, hides the
    /// end-of-round UI and totalTimeLabel, and clears isGameOver on both the session and rlInput,
    /// which lets Update run the clock again.
    /// </summary>
    public void ResetTimer()
    {
        if( enabled == false ) return;
        
        session.TimeLeft = (int)DefaultTime;
        lastTime = startTime = Time.time;
        
        gameOverWindow.SetActiveRecursively(false);
        
        bulbCount = 0;
        
        lastBulbTaken = 0;
        lastHatHit = 0;
        lastSnowmanHit = 0;
        lastDonut = 0;
        
        statsRegistered = false;
        
        int minutes = (int)session.TimeLeft / 60;
        int seconds = (int)session.TimeLeft % 60;
        int fraction = (int)(session.TimeLeft * 100) % 100;
    
        session.StopWarning();
        
        timeLeftLabel.transform.parent.animation.Stop();
       
        session.carIsReady = true;
        
        string color = "[FFFFFF]";
        
        if(session.TimeLeft <= 10)
        {
            color = "[FF0000]";
        }
        
        timeLeftLabel.text = color+ minutes + ":" + seconds;
        timeLeftLabel.gameObject.SetActiveRecursively(true);
        
        timeIcon.SetActive(false);
        
        totalTime = 0f;
        
        int minutesT = (int)totalTime / 60;
        int secondsT = (int)totalTime  % 60;
        int fractionT = (int)(totalTime * 100) % 100;
        
        totalTimeLabel.text = minutesT + ":" + secondsT;
        totalTimeLabel.gameObject.SetActiveRecursively(false);
        
        gameOverLabel.gameObject.SetActive(false);
        continueButton.gameObject.SetActiveRecursively(false);
        
        if(exitButton) exitButton.gameObject.SetActiveRecursively(false);
        
        
        session.isGameOver = false;
        
        if(rlInput == null){
            rlInput = GetComponent<RelayGUIInput>();
        }
        
        rlInput.isGameOver = session.isGameOver;
    }
    
    /// <summary>
    /// Ends the round. isGameOver is set early, so Update stops ticking from the next frame on.
    /// Slow motion is switched on only if it isn't already, because ToggleSlowMo flips the state.
    /// The driving buttons are hidden and the end window and continue button are shown. Stats are
    /// recorded, any running Everyplay recording is stopped, and the camera receives
    /// SwitchToEndCam. DontRequireReceiver avoids an error when nothing handles that message.
    /// </summary>
    void showGameOver()
    {
        if( enabled == false ) return;
        
        if ( Director.instance != null ){
            Director.instance.Close();
            Destroy(Director.instance);
        }
        audio.Stop();
        
        timeLeftLabel.transform.parent.animation.Stop();
        session.isGameOver = true;
        
        session.myBall.SetVisible(false);
        
        if(rlInput == null){
            rlInput = GetComponent<RelayGUIInput>();
        }
        
        rlInput.isGameOver = session.isGameOver;
        
        GUIManager gm = GameObject.FindObjectOfType<GUIManager>();
        if(gm)
            gm.showGUI(false);
        
        CarMain carMain = (CarMain)GetComponent("CarMain");
        if(!carMain.isSlowMo){
            rlInput.ToggleSlowMo();
        }
        
        rlInput.slowmoButton.gameObject.SetActive(false);
        rlInput.nosButton.gameObject.SetActive(false);
        rlInput.axleButton.SetActive(false);
        rlInput.sirenButton.SetActive(false);
        
        gameOverWindow.SetActiveRecursively(true);
        gameOverLabel.gameObject.SetActive(true);
        timeLeftLabel.gameObject.SetActiveRecursively(true);
        
        timeIcon.SetActive(false);
        
        totalTimeLabel.gameObject.SetActiveRecursively(false);
        continueButton.gameObject.SetActiveRecursively(true);
        
        if(exitButton) exitButton.gameObject.SetActiveRecursively(true);
        
        RegisterStats();
        Debug.Log("Game Over!");
        
        if(EveryplayManager.EnableEveryplay && Everyplay.IsRecording())
        {
            EveryplayManager.StopRecord();
        }
        
        if(EveryplayManager.Instance != null)
		{
			EveryplayManager.Instance.gameObject.SetActive(false);
		}
        	
        
        if (Director.instance != null)
        {
            Director.instance.Close();
            
            Destroy(Director.instance.gameObject);
        }
        
        if(RelayGUIInput.instance != null)
		    GameObject.Find("Main Camera").SendMessage("SwitchToEndCam", RelayGUIInput.instance.CarObject, SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// Restores normal time, since game over leaves slow motion on. It then shows the exit ad and
    /// reloads the current scene by name through ProgressLoadingLevel.
    /// </summary>
    public void ResetLevel()
    {
	    if( enabled == false ) return;
	    
	    Time.timeScale = 1f;

	    AdManager.ShowGameExitAd();

        ProgressLoadingLevel.loadLevel(Application.loadedLevelName, false);
    }
}
