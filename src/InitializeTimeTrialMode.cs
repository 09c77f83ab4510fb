/*
 * Runs a single-player timed cone-collecting round. Awake resolves the spawn points and starts
 * portal-button polling, and Start creates the player's ball and car, waits for the car, wires GUI
 * buttons, lasers and camera, then either hands off to a camera fly-by or starts the round at
 * once. StartTimetrialMode resets clock and labels through ResetTimer and then spawns a cone;
 * coneCollected adds bonus time and updates counts and the spree. Update counts session.TimeLeft
 * down once per second, decays the style cooldowns, feeds the style display and calls showGameOver
 * at zero. showGameOver saves the best score, shows the results window and calls RegisterStats,
 * which writes consumable usage to PlayerPrefs once per round; most shared state lives on session,
 * nextCone and the effect fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class InitializeTimeTrialMode : MonoBehaviour
{
    /// <summary>
    /// Assigned from GameSession.Instance in Start; refreshPortal, started earlier in Awake, waits
    /// for it to become non-null.
    /// </summary>
    internal GameSession session;
    private static InitializeTimeTrialMode _instance;

    /// <summary>
    /// Looks up the scene component on first access and caches it; if none exists it returns null
    /// and searches again on the next access.
    /// </summary>
    public static InitializeTimeTrialMode instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<InitializeTimeTrialMode>();
            return _instance;
        }
    }

    /// <summary>
    /// Half-width of the square around coneSpawnPoint where cones appear; 50 gives x and z offsets
    /// anywhere in -50..50.
    /// </summary>
    public float coneSpawnRadius = 50;
    /// <summary>
    /// Starting seconds for a non-Drift-War round, cast to int in ResetTimer. Update also uses half
    /// of it as the half-time mark, e.g. 30 gives 15.
    /// </summary>
    public float DefaultTime = 30;
    private ConeSpreeManager coneSpree;
    /// <summary>
    /// Grows by one per cone taken by the local player and drops to 0 when another player collects;
    /// its value goes to ConeSpreeManager.ProcessSpree.
    /// </summary>
    private int coneSpreeCount;
    public Transform spawnPosition;
    public LookAtTarget[] laserLookAtTarget;
    public TimedObject styleGui;
    public string current_body_model;
    public LookAtTheTarget smLookAt;
    public GameObject targetFSMObject;
    public GameObject[] conePrefab;
    public GameObject nextCone;
    /// <summary>
    /// Reread from the "gameDifficulty" pref in several methods. It builds the cone prefab name
    /// ("Cone" + difficulty) and the score keys.
    /// </summary>
    public string currentDifficulty = "Easy";
    /// <summary>
    /// Index into conePrefab chosen by name in ResetTimer; if no prefab matches it keeps its
    /// previous value.
    /// </summary>
    public int currentConeIndex;
    public Transform coneSpawnPoint;
    /// <summary>
    /// lastTime marks the last one-second tick in Update; startTime marks the round start, and
    /// totalTime is measured from it.
    /// </summary>
    public float lastTime;
    public float startTime;
    public UILabel timeLeftLabel;
    public GameObject timeIcon;
    public UILabel countLabel;
    public GameObject coneIcon;
    public UILabel gameOverCountLabel;
    public UILabel highScoreLabel;
    public UILabel gameOverLabel;
    public UILabel totalTimeLabel;
    public float totalTime;
    public GameObject gameOverWindow;
    public UILabel difficultyLabel;
    public UIImageButton continueButton;
    public Transform top10Button;
    public UIAnchor rankObject;
    public UIAnchor teamScoreObject;
    public string playerName;
    public UILabel ScoreLabel;
    public GameObject[] timetrialTutorials;
    private RelayGUIInput rlInput;
    private bool hasFalconSit;
    /// <summary>
    /// Like the other last* floats, a cooldown in seconds that Update counts down; the style
    /// display stays hidden while any of them is above zero.
    /// </summary>
    private float lastGoalScore;
    private bool hasTigerHit;
    private int itemSpawnedCount;
    [HideInInspector]
    public Vector3 pointOnMesh;
    [HideInInspector]
    public Vector3 pointOnMeshNormal;
    private float lastBulbTaken;
    private float lastHatHit;
    private float lastSnowmanHit;
    private float lastEagleSit;
    private float lastDonut;
    /// <summary>
    /// Ensures the half-time sound is queued once per round; ResetTimer clears it.
    /// </summary>
    private bool halfTime;
    /// <summary>
    /// Keeps RegisterStats from writing to PlayerPrefs twice in one round; ResetTimer clears it.
    /// </summary>
    private bool statsRegistered;
    private int bulbCount;

    /// <summary>
    /// Awake starts this before Start has set session, which is why it first waits frame by frame
    /// for session and then its PlayerCar. After that it refreshes the portal button once per
    /// second.
    /// </summary>
    private System.Collections.IEnumerator refreshPortal()
    {
        while (session == null)
        {
            yield return null;
        }
        while (session.PlayerCar == null)
        {
            yield return null;
        }

        while (true)
        {
            PortalSupport ps = session.PlayerCar.GetComponent<PortalSupport>();

            // If the car has no PortalSupport or the scene has no PortalSpawner, the button is
            // hidden and the coroutine ends for good, so a later check never happens.
            if (ps == null || PortalSpawner.instance == null)
            {
                RelayGUIInput.instance.portalButton.SetActive(false);
                yield break;
            }

            RelayGUIInput.instance.portalButton.SetActive(true);

            // While a PortalEnter exists the button shows its icon and cannot be clicked, with
            // progress 0; otherwise it reads "Ready" at 100 and can be clicked.
            if (PortalEnter.instance != null)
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

            yield return new WaitForSeconds(1.0f);
        }

    }

    void OnEnable()
    {

    }
    void SetDirty()
    {
    }

    /// <summary>
    /// Fills coneSpawnPoint and spawnPosition from scene objects named "coneSpawnPoint" and
    /// "carSpawnPoint" when they are unset. Awake calls it too, so the lookup also happens at
    /// runtime.
    /// </summary>
    void OnValidate()
    {
        if (coneSpawnPoint == null)
        {
            GameObject go = GameObject.Find("coneSpawnPoint");
            if (go)
            {
                coneSpawnPoint = go.transform;
                SetDirty();
            }
        }

        if (spawnPosition == null)
        {
            GameObject go = GameObject.Find("carSpawnPoint");
            if (go)
            {
                spawnPosition = go.transform;
                SetDirty();
            }
        }
    }

    /// <summary>
    /// Reads the car model and player name from prefs and creates a local PhotonPlayer on the Green
    /// team with zeroed scores. It then creates a ball and a car for it at spawnPosition.
    /// spawnPosition must be resolved before this runs.
    /// </summary>
    void InitCar()
    {
        current_body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        playerName = PlayerPrefsWrapper.GetString("playerName", "Player");
        
        string primaryColorString = PlayerPrefsWrapper.GetString(current_body_model + "_color_primary");
        string secondaryColorString = PlayerPrefsWrapper.GetString(current_body_model + "_color_secondary");
        // Sets the team on the real network player as well as on the local player object built
        // below.
        PhotonNetwork.player.customProperties["FootballTeam"] = FootballTeam.Green;

        // Each id counter is raised before it is passed on, so the ball and the car each get an id
        // one past the last one handed out.
        session.LastCreatedBallId++;
        PhotonPlayer player = new PhotonPlayer(true, 100, playerName);
        player.customProperties["score"] = 0;
        player.customProperties["stats_score"] = 0;
        player.customProperties["FootballTeam"] = FootballTeam.Green;
        session.CreateBall(player, session.LastCreatedBallId, true, 2);

        Vector3 pos = spawnPosition.position;
        Quaternion rot = spawnPosition.rotation;
        string body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        string projectorType = PlayerPrefsWrapper.GetString(body_model + "_projector");
        session.LastCreatedCarId++;
        session.CreateCar(player, session.LastCreatedCarId, true, playerName, string.Empty, 0, current_body_model, pos, rot, string.Empty, string.Empty, string.Empty, "Green", string.Empty, string.Empty, projectorType);
    }

    /// <summary>
    /// Without a PlayMakerProxy in the scene this returns before anything else, and no fly-by or
    /// tutorial starts.
    /// </summary>
    void InitCameraFlyBy()
    {
        PlayMakerProxy camFlyByObj = (PlayMakerProxy)FindObjectOfType(typeof(PlayMakerProxy));
        if (camFlyByObj == null)
        {
            return;
        }

        currentDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty");
        isDriftWar = PlayerPrefsWrapper.GetString("gameMode") == "Drift War";
        // At most one of the first three tutorials is picked, and the Easy one comes first
        // whatever the difficulty. A first Hard round with TutorialEasy at 0 gets tutorial 0; the
        // next Hard round gets tutorial 2. Indexes go up to 3, so a non-empty array needs four
        // entries.
        if (timetrialTutorials.Length > 0)
        {
            int tutorialEasy = PlayerPrefsWrapper.GetInt("TutorialEasy", 0);
            int tutorialMedium = PlayerPrefsWrapper.GetInt("TutorialMedium", 0);
            int tutorialHard = PlayerPrefsWrapper.GetInt("TutorialHard", 0);
            int tutorialWars = PlayerPrefsWrapper.GetInt("TutorialWars", 0);


            if (!isDriftWar && tutorialEasy != 1)
            {
                PlayerPrefsWrapper.SetInt("TutorialEasy", 1);
                camFlyByObj.tutorialObject = timetrialTutorials[0];
            }
            else if (!isDriftWar && currentDifficulty == "Medium" && tutorialMedium != 1)
            {
                PlayerPrefsWrapper.SetInt("TutorialMedium", 1);
                camFlyByObj.tutorialObject = timetrialTutorials[1];
            }
            else if (!isDriftWar && currentDifficulty == "Hard" && tutorialHard != 1)
            {
                PlayerPrefsWrapper.SetInt("TutorialHard", 1);
                camFlyByObj.tutorialObject = timetrialTutorials[2];
            }

            // Checked apart from the chain above, so a Drift War round can set only the Wars
            // tutorial.
            if (isDriftWar && tutorialWars != 1)
            {
                PlayerPrefsWrapper.SetInt("TutorialWars", 1);
                camFlyByObj.tutorialObject = timetrialTutorials[3];
            }
        }
        camFlyByObj.isDriftWar = isDriftWar;
        // Needs session.playerCar; Start calls this only after its wait loop has seen the car.
        camFlyByObj.storePlayerCar = session.playerCar;

        CarAnimations animationObject = session.playerCar.GetComponentInChildren<CarAnimations>();
        if (animationObject != null)
        {
            camFlyByObj.AnimationObject = animationObject.gameObject;
        }

        camFlyByObj.StartFlyBy();
    }

    /// <summary>
    /// Resolves the spawn points before Start's InitCar uses spawnPosition.
    /// </summary>
    void Awake()
    {
        OnValidate();

        StartCoroutine(refreshPortal());

    }

    /// <summary>
    /// A coroutine so it can wait for the car that InitCar requests. It quits at once if the
    /// component is disabled.
    /// </summary>
    IEnumerator Start()
    {
        if (!enabled)
            yield break;
        session = GameSession.Instance;
        ChatManager.showChat = false;
        ChatManager.enableChat = false;
        InitCar();

        coneSpree = (ConeSpreeManager)FindObjectOfType(typeof(ConeSpreeManager));

        CarMain carMain = (CarMain)GetComponent("CarMain");
        // Waits frame by frame until the car created in InitCar is registered on the session.
        while (session.playerCar == null)
        {
            yield return null;
        }

        // Puts the spawned car into slot 0 of the CarMain on this GameObject, then disables and
        // selects it there.
        CarControl currentCarControl = session.playerCar.GetComponent<CarControl>();
        carMain.Cars[0] = currentCarControl;

        carMain.DisableCar(carMain.Cars[0]);
        carMain.SelectCar(carMain.Cars[0]);

        if (rlInput == null)
            rlInput = GetComponent<RelayGUIInput>();

        rlInput.callStart();
        // Player input is switched off when this instance drives an AI player.
        rlInput.enabled = !IamAIPlayer;

        // Caches the car's AxleSupport on the session. The axle button shows and is toggled once
        // only when that component exists.
        if (session.axleSupport == null)
            session.axleSupport = session.playerCar.GetComponent<AxleSupport>();

        if (session.axleSupport != null)
        {
            if (RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.axleButton.SetActive(true);
                RelayGUIInput.instance.ToggleAxle();
            }
        }
        else
        {
            if (RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.axleButton.SetActive(false);
            }
        }

        //policeSiren
        if (session.policeSiren == null)
            session.policeSiren = session.playerCar.GetComponent<PoliceSiren>();

        if (session.policeSiren != null)
        {
            if (RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.sirenButton.SetActive(true);
            }
        }
        else
        {
            if (RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.sirenButton.SetActive(false);
            }
        }

        // Every LookAtTarget in the scene starts aimed at the player's car.
        laserLookAtTarget = FindObjectsOfType<LookAtTarget>();
        foreach (LookAtTarget lt in laserLookAtTarget)
        {
            lt.target = session.playerCar.transform;
        }

        currentDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty", "Easy");

        //get scores
        string levelScoreString = Application.loadedLevelName + "_" + PlayerPrefsWrapper.GetString("gameLogicType") + "_" + currentDifficulty;
        int prevScore = PlayerPrefsWrapper.GetInt(levelScoreString, 0);
        highScoreLabel.text = "Highest Score: " + prevScore;


        // With smLookAt set, the camera fly-by path runs instead of starting the round here.
        // Otherwise isDriftWar is set first because ResetTimer and spawnCone read it.
        if (smLookAt != null)
        {
            smLookAt.target = session.playerCar.transform;
            smLookAt.enabled = true;
            InitCameraFlyBy();
        }
        else
        {
            isDriftWar = PlayerPrefsWrapper.GetString("gameMode") == "Drift War";
            StartTimetrialMode();
        }

        isDriftWar = PlayerPrefsWrapper.GetString("gameMode") == "Drift War";
        if (rankObject != null)
        {
            rankObject.gameObject.GetComponent<RankBoard>().Clear();
            rankObject.gameObject.SetActive(false);
        }
        // Any difficulty string other than Hard, Medium or Easy is reported as None.
        SessionV0.GameDifficulty diff = SessionV0.GameDifficulty.None;
        if (currentDifficulty == "Hard")
            diff = SessionV0.GameDifficulty.Hard;
        else if (currentDifficulty == "Medium")
            diff = SessionV0.GameDifficulty.Medium;
        else if (currentDifficulty == "Easy")
            diff = SessionV0.GameDifficulty.Easy;
        GameData.SessionStarted(session.mode, diff);
        // OnDestroy removes this handler.
        GameData.Current.OnAddXP += onXPAdded;

        coneIcon.SetActive(false);
        timeIcon.SetActive(false);

        if (GoalMarker.instance != null)
            GoalMarker.instance.Hide();

    }

    /// <summary>
    /// Shows the XP popup and restarts its 1.5-second hide timer, so a burst of XP keeps it
    /// visible. data must be a boxed int, or the cast throws.
    /// </summary>
    void onXPAdded(object sender, object data)
    {
        GUIManager gm = GameObject.FindObjectOfType<GUIManager>();
        if (gm == null)
        {
            Debug.LogError("GUIManager is null");
            return;
        }
        if (gm.xpAnimation == null)
        {
            Debug.LogError("XpAnimation is null");
            return;
        }
        gm.xpAnimation.SetActive(true);
        // The string forms of Stop and Start are used together because StopCoroutine by name only
        // stops coroutines started by name.
        StopCoroutine("disableXpAnimation");
        StartCoroutine("disableXpAnimation", gm);

        UILabel xpLabel = utiles.findChildByName<UILabel>(gm.xpAnimation, "Xpcount", false);
        if (xpLabel != null)
        {
            xpLabel.text = ((int)data).ToString() + "XP";
        }

    }

    IEnumerator disableXpAnimation(GUIManager gm)
    {
        yield return new WaitForSeconds(1.5f);
        gm.xpAnimation.SetActive(false);
    }

    /// <summary>
    /// Needs GameData.Current to still exist when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        GameData.Current.OnAddXP -= onXPAdded;
    }

    /// <summary>
    /// Aims all lasers at the car, then back at the cone 4 seconds later. CancelInvoke makes each
    /// new call restart the full 4-second window.
    /// </summary>
    public void LaserOnPlayer()
    {
        //cancel prev invoke        
        foreach (LookAtTarget lt in laserLookAtTarget)
        {
            if (lt != null)
            {
                lt.target = session.playerCar.transform;
            }
        }
        CancelInvoke("LaserOnCone");
        Invoke("LaserOnCone", 4.0f);
    }

    /// <summary>
    /// Does nothing until a cone has been spawned.
    /// </summary>
    public void LaserOnCone()
    {
        if (nextCone != null && laserLookAtTarget != null)
        {
            foreach (LookAtTarget lt in laserLookAtTarget)
            {
                lt.target = nextCone.transform;
            }
        }
    }

    /// <summary>
    /// Returns if the component is disabled. It clears the laser targets (spawnCone points them at
    /// the new cone) and shows only the solo score panel.
    /// </summary>
    public void StartTimetrialMode()
    {
        if (!enabled)
            return;
        Debug.Log("Calling StartGame from " + name);

        foreach (LookAtTarget lt in laserLookAtTarget)
        {
            lt.target = null;
        }

        if (teamScoreObject)
        {
            teamScoreObject.gameObject.SetActive(true);
            utiles.enableChildrenByName(teamScoreObject.transform, false, "Panel-multi");
            utiles.enableChildrenByName(teamScoreObject.transform, true, "Panel-solo");
            utiles.enableChildrenByName(teamScoreObject.transform, false, "Panel-free");
        }

        // ResetTimer must come before spawnCone, because it picks currentConeIndex and resets
        // TimeLeft.
        ResetTimer();
        spawnCone();
        // Needs a scene object named "Main Camera"; the message itself may have no receiver.
        GameObject.Find("Main Camera").SendMessage("SwitchToPathLook2", SendMessageOptions.DontRequireReceiver);

        if (BFGManager.Instance != null)
        {
            BFGManager.Instance.FireGuns();
        }
    }

    /// <summary>
    /// Starts the clock at 300 seconds in Drift War and otherwise at DefaultTime cut to an int
    /// (30.9 becomes 30). It clears per-round cooldowns and flags and returns every label to its
    /// in-round state.
    /// </summary>
    public void ResetTimer()
    {
        if (!enabled)
            return;

        currentDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty", "Easy");
        if (isDriftWar)
        {
            session.TimeLeft = 300;
        }
        else
        {
            session.TimeLeft = (int)DefaultTime;
        }
        lastTime = startTime = Time.time;
        gameOverWindow.SetActiveRecursively(false);
        bulbCount = 0;
        lastBulbTaken = 0;
        lastHatHit = 0;
        lastSnowmanHit = 0;
        lastDonut = 0;
        statsRegistered = false;

        halfTime = false;

        string levelScoreString = Application.loadedLevelName + "_" + PlayerPrefsWrapper.GetString("gameLogicType") + "_" + currentDifficulty;
        int prevScore = PlayerPrefsWrapper.GetInt(levelScoreString, 0);
        highScoreLabel.text = "Highest Score: " + prevScore;
        highScoreLabel.gameObject.SetActiveRecursively(false);

        // TimeLeft 75 shows "1:15". Seconds are not zero-padded, so 65 shows "1:5".
        int min = (int)session.TimeLeft / 60;
        int sec = (int)session.TimeLeft % 60;
        int mil = (int)(session.TimeLeft * 100) % 100;
        string prefix = "[" + "FFFFFF" + "]";
        // The label's prefix switches once 15 or fewer seconds remain.
        if (session.TimeLeft <= 15)
            prefix = "[" + "FF0000" + "]";

        timeLeftLabel.text = prefix + min + ":" + sec;
        timeLeftLabel.gameObject.SetActiveRecursively(true);
        timeIcon.SetActive(false);

        session.StopWarning();
        timeLeftLabel.transform.parent.animation.Stop();

        // Update starts the low-time warning only when this is true.
        session.carIsReady = true;

        //select cone
        for (int i = 0; i < conePrefab.Length; i++)
        {
            if (conePrefab[i].name == "Cone" + currentDifficulty)
            {
                currentConeIndex = i;
                Debug.Log("current diff: " + "Cone" + currentDifficulty);
                break;
            }
        }

        difficultyLabel.text = "Difficulty: " + currentDifficulty;
        difficultyLabel.gameObject.SetActiveRecursively(false);

        countLabel.gameObject.SetActiveRecursively(true);
        coneIcon.SetActive(false);

        gameOverCountLabel.gameObject.SetActiveRecursively(false);

        // Clears the elapsed time, so the hidden total label reads "Total time: 0:0".
        totalTime = 0;
        int totalMin = (int)totalTime / 60;
        int totalSec = (int)totalTime % 60;
        int totalMil = (int)(totalTime * 100) % 100;
        totalTimeLabel.text = "Total time: " + totalMin + ":" + totalSec;
        totalTimeLabel.gameObject.SetActiveRecursively(false);

        gameOverLabel.gameObject.SetActive(false);

        continueButton.gameObject.SetActiveRecursively(false);

        countLabel.gameObject.SetActiveRecursively(true);
        coneIcon.SetActive(false);

        // The game-over flag is mirrored into RelayGUIInput so input and logic agree.
        session.isGameOver = false;
        if (rlInput == null)
            rlInput = GetComponent<RelayGUIInput>();
        rlInput.isGameOver = session.isGameOver;

    }

    /// <summary>
    /// Searches only the direct children of pathObject for one named "StartMarker", sets its active
    /// state to flag and returns it, or returns null if there is none.
    /// </summary>
    private GameObject setMarker(GameObject pathObject, bool flag)
    {
        GameObject markerObject = null;
        foreach (Transform waypoint in pathObject.transform)
        {
            if (waypoint.gameObject.name == "StartMarker")
            {
                markerObject = waypoint.gameObject;
                break;
            }
        }

        if (markerObject != null)
        {
            markerObject.SetActiveRecursively(flag);
        }

        return markerObject;
    }

    /// <summary>
    /// Ignored once the round is over. Otherwise it logs the donut and sets a 2-second cooldown
    /// that hides the style display.
    /// </summary>
    public void didDonut()
    {
        if (!enabled)
            return;

        if (session.isGameOver)
            return;

        Debug.Log("Donut!");

        GameData.Donut();
        lastDonut = 2;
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

    /// <summary>
    /// Ignored when disabled, in multiplayer or after game over. The cone's bonus is read from
    /// player.coneValue first. ConeCollected rises for whichever player took the cone; bonus time,
    /// spree, labels and saved counts apply only to the local owned player.
    /// </summary>
    public void coneCollected(NetworkRigidbody player)
    {
        if (!enabled || NetworkLobby.IsMultiplayer())
            return;

        float timeAdjustment = player.coneValue;

        if (session.isGameOver)
            return;


        Vector3 conePos = Vector3.zero;
        // The try keeps a failing analytics call, or a null nextCone, from stopping the rest of
        // the collection logic.
        try
        {
            if (player.IsPlayer && player.IsMine)
            {
                conePos = nextCone.transform.position;
                GameData.ConeCollectedAt(conePos);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        if (player.IsPlayer && player.IsMine)
        {
            // Clearing the pending effect stops spawnCone from showing it again on the next cone.
            effectToShow = string.Empty;
            if (effectIns != null)
            {
                ShatterScreen shatterScreen = effectIns.GetComponent<ShatterScreen>();
                if (shatterScreen != null)
                    shatterScreen.OnCarHit(player.gameObject, player);
                // Effects whose names contain "tnt" or "default" also shake the object named
                // "MainCamera".
                if (effectIns.name.ToLower().Contains("tnt") || effectIns.name.ToLower().Contains("default"))
                {
                    GameObject.Find("MainCamera").SendMessage("_ShakeCam", true, SendMessageOptions.DontRequireReceiver);
                }
            }
            //turn off cone effect
            rlInput.EffectOff();
        }

        player.ConeCollected++;
        if (player.IsPlayer && player.IsMine)
        {
            if (!isDriftWar)
            {
                // The sum is truncated: a coneValue of 2.7 adds 3 seconds, and 0 adds 1. Drift War
                // rounds get no bonus.
                session.TimeLeft += (int)(timeAdjustment + 1.0f);
            }

            coneSpreeCount++;

            //FireToggle only on side drifting
            AttachSpeedo cs = player.gameObject.GetComponent<AttachSpeedo>();
            if (cs != null && cs.speed > 40.0f)
            {
                string coneJumpAngle = calculateAngle(player.lastConeTransform, player.transform);
                if (coneJumpAngle == "Side")
                {
                    player.gameObject.SendMessage("FireToggle", SendMessageOptions.DontRequireReceiver);
                    GameData.FireDrift();
                }
            }


            if (coneSpree != null)
            {
                coneSpree.ProcessSpree(coneSpreeCount);
            }


            countLabel.text = ": " + player.ConeCollected;
            gameOverCountLabel.text = ": " + player.ConeCollected;

            // The lifetime per-difficulty cone count grows only for cones worth more than zero.
            if (timeAdjustment > 0.0f)
            {
                string levelScoreString = "Cone" + currentDifficulty + "Count";
                int prevScore = PlayerPrefsWrapper.GetInt(levelScoreString, 0);
                prevScore += 1; //add this item
                PlayerPrefsWrapper.SetInt(levelScoreString, prevScore);
            }
        }
        else
        {
            // A cone taken by any other player breaks the local spree and sets the spree manager's
            // firstBlood flag.
            coneSpreeCount = 0;

            if (coneSpree != null)
            {
                coneSpree.firstBlood = true;
            }
        }


    }

    /// <summary>
    /// Same flow as coneCollected without adding time or raising ConeCollected or the spree count.
    /// The labels and spree are refreshed with their current values.
    /// </summary>
    public void itemCollected(NetworkRigidbody player)
    {
        if (!enabled || NetworkLobby.IsMultiplayer())
            return;

        if (session.isGameOver)
            return;


        Vector3 conePos = Vector3.zero;
        try
        {
            if (player.IsPlayer && player.IsMine)
            {
                conePos = nextCone.transform.position;
                int itemId = GameData.GetItemID(player.itemCollected);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        if (player.IsPlayer && player.IsMine)
        {
            //FireToggle only on side drifting
            AttachSpeedo cs = player.gameObject.GetComponent<AttachSpeedo>();
            if (cs != null && cs.speed > 40.0f)
            {
                string coneJumpAngle = calculateAngle(player.lastConeTransform, player.transform);
                if (coneJumpAngle == "Side")
                {
                    player.gameObject.SendMessage("FireToggle", SendMessageOptions.DontRequireReceiver);
                    GameData.FireDrift();
                }
            }

            if (coneSpree != null)
            {
                coneSpree.ProcessSpree(coneSpreeCount);
            }

            countLabel.text = ": " + player.ConeCollected;
            gameOverCountLabel.text = ": " + player.ConeCollected;
        }
        else
        {
            coneSpreeCount = 0;

            if (coneSpree != null)
            {
                coneSpree.firstBlood = true;
            }
        }


    }

    /// <summary>
    //Angle betweet carForwardVector and ConeVector
    /// </summary>
    private string calculateAngle(Transform conT, Transform carT)
    {
        Vector3 conVector = (conT.position - carT.position).normalized;
        float angle = Quaternion.FromToRotation(carT.forward, conVector).eulerAngles.y;
        while (angle > 360)
            angle = angle - 360;

        if (angle > 20f && angle < 340f)
        {
            return "Side";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Gets the ranking from FollowCone using the player's cone count and shows it on the rank
    /// board, turning the board on if needed.
    /// </summary>
    public void updateRankLabel()
    {
        if (!enabled)
            return;

        FollowCone.AIPlayerInfo[] scoreList = FollowCone.GetRanking(playerName, session.rigidPlayer.ConeCollected);
        if (rankObject != null)
        {
            if (!rankObject.gameObject.activeSelf)
                rankObject.gameObject.SetActive(true);
            rankObject.GetComponent<RankBoard>().RefreshBoardWith(string.Empty, scoreList, false);
        }

    }


    /// <summary>
    /// Picks a random point in the square around coneSpawnPoint and snaps it to the mesh when a
    /// ConeLocator exists. It places the cone there facing along the surface normal, then points
    /// the car arrow, camera and lasers at it.
    /// </summary>
    public void spawnCone()
    {
        if (!enabled)
            return;

        pointOnMesh = coneSpawnPoint.position;
        pointOnMeshNormal = coneSpawnPoint.up;

        pointOnMesh.x += UnityEngine.Random.Range(-coneSpawnRadius, coneSpawnRadius);
        pointOnMesh.z += UnityEngine.Random.Range(-coneSpawnRadius, coneSpawnRadius);



        if (ConeLocator.instance != null)
        {
            bool locatorOk = ConeLocator.instance.GetPointOnMesh(ref pointOnMesh, ref pointOnMeshNormal);
            // The 0.075 lift is applied whatever GetPointOnMesh returns.
            pointOnMesh.y += 0.075f;
        }


        if (isDriftWar)
        {
            // Drift War loads the "ConeMulti" prefab from Resources on every spawn instead of
            // using conePrefab.
            GameObject coneObj = (GameObject)Resources.Load("ConeMulti", typeof(GameObject));
            nextCone = (GameObject)Instantiate(coneObj, pointOnMesh, Quaternion.LookRotation(pointOnMeshNormal));
        }
        else
        {
            nextCone = (GameObject)Instantiate(conePrefab[currentConeIndex], pointOnMesh, Quaternion.LookRotation(pointOnMeshNormal));
        }

        CarInterior carInterior = session.rigidPlayer.GetComponent<CarInterior>();
        if (carInterior && carInterior.coneDir)
        {
            carInterior.coneDir.target = nextCone.transform;
        }

        session.camLookAt.pos = session.rigidPlayer.transform;

        UpdateLookAtTarget();

        // In Drift War the rank board refreshes one second after each spawn.
        if (isDriftWar)
        {
            Invoke("updateRankLabel", 1);
        }


        //let the cone look at the laser            
        if (nextCone != null && laserLookAtTarget != null)
        {
            foreach (LookAtTarget lt in laserLookAtTarget)
            {
                if (lt != null)
                {
                    lt.target = nextCone.transform;
                }
            }
        }

        GameData.ConeSpawnedAt(pointOnMesh);

        // Shows an effect requested by ShowEffect while no cone existed, or one still pending from
        // the last cone.
        if (!string.IsNullOrEmpty(effectToShow))
            ShowEffect(effectToShow);
    }


    /// <summary>
    /// The camera looks at the portal while one exists, and at the cone otherwise.
    /// </summary>
    void UpdateLookAtTarget()
    {
        if (PortalEnter.instance != null)
        {
            session.camLookAt.SetTarget(PortalEnter.instance.transform);
        }
        else
        {
            session.camLookAt.SetTarget(nextCone.transform);
        }
    }

    public void LookAtPortal()
    {
        if (PortalEnter.instance != null)
        {
            session.camLookAt.SetTarget(PortalEnter.instance.transform);
        }

    }
    public void LookAtCone()
    {
        if (nextCone != null)
        {
            session.camLookAt.SetTarget(nextCone.transform);
        }
    }

    /// <summary>
    /// preloadedEffect is a scene object whose children are effect templates; effectIns is the
    /// single live copy, and effectToShow is the name waiting to be shown.
    /// </summary>
    GameObject preloadedEffect;
    GameObject effectIns;
    string effectToShow;



    /// <summary>
    /// Records the effect name first, so a call made before any cone exists is replayed by
    /// spawnCone. Any earlier copy is destroyed, so at most one is alive. The template is cloned at
    /// the cone, linked to the cone's pickableObject and turned to face the camera look-at object.
    /// </summary>
    void ShowEffect(string effect)
    {
        if (!enabled)
            return;

        effectToShow = effect;
        if (nextCone == null)
        {
            return;
        }

        //play effect here
        if (preloadedEffect == null)
        {
            preloadedEffect = GameObject.Find("preloadedEffect");
            if (preloadedEffect == null)
            {
                Debug.LogError("Can not find preloadedEffect object");
                return;
            }
        }
        GameObject orgEffectObject = utiles.findChildByName(preloadedEffect, effectToShow, false);
        if (orgEffectObject == null)
        {
            Debug.LogError("Can not find effect object : + " + effectToShow);
            return;
        }

        if (effectIns != null)
        {
            Destroy(effectIns);
        }
        effectIns = (GameObject)GameObject.Instantiate(orgEffectObject);
        effectIns.SetActive(true);
        effectIns.transform.position = nextCone.transform.position;

        pickableObject pObj = nextCone.GetComponent<pickableObject>();
        if (pObj != null)
        {
            pObj.shatterEffect = effectIns.GetComponent<ShatterScreen>();
        }

        LookAtTheTarget lookAt = effectIns.GetComponent<LookAtTheTarget>();
        if (lookAt)
        {
            lookAt.target = session.camLookAt.transform;
        }
    }

    /// <summary>
    /// Runs only after the session has started, the countdown has finished and a player body
    /// exists, and stops for game over or replay.
    /// </summary>
    private void Update()
    {
        if (!enabled)
            return;

        if (!session.started)
            return;
        
        if (!session.goCounterDone)
            return;

        if (session.isGameOver || session.IsReplayPlaying)
        {
            return;
        }

        if (session.rigidPlayer == null)
        {
            return;
        }

        float current = Time.time;
        float timeDiff = current - lastTime;
        totalTime = Time.time - startTime;

        // At most one second is taken per frame, and lastTime is reset to the current time rather
        // than moved forward by one, so a 2.5-second stall costs one second.
        if (timeDiff >= 1.0f)
        {
            session.TimeLeft--;
            int min = (int)session.TimeLeft / 60;
            int sec = (int)session.TimeLeft % 60;
            int mil = (int)(session.TimeLeft * 100) % 100;
            string prefix = "[" + "FFFFFF" + "]";
            if (session.TimeLeft <= 15)
                prefix = "[" + "FF0000" + "]";
            timeLeftLabel.text = prefix + min + ":" + sec;
            lastTime = Time.time;

            // warningStarted keeps the low-time warning from starting again each tick.
            if (session.TimeLeft <= 15 && !session.warningStarted && session.carIsReady)
            {
                session.StartWarning();
            }
            // Uses DefaultTime even in Drift War: with DefaultTime 30, a 300-second round reaches
            // half-time at 15 seconds left.
            if (session.TimeLeft <= DefaultTime / 2 && !halfTime)
            {
                halfTime = true;

                if (!SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.GameHalfTime))
                {
                    SoundManager.Instance.AddToQueue(SoundManager.Instance.GameHalfTime);
                }

            }
        }

        // Each style cooldown counts down in real frame time until it reaches zero or below.
        if (lastDonut > 0)
        {
            lastDonut -= Time.deltaTime;
        }

        if (lastBulbTaken > 0)
        {
            lastBulbTaken -= Time.deltaTime;
        }

        if (lastHatHit > 0)
        {
            lastHatHit -= Time.deltaTime;
        }

        if (lastSnowmanHit > 0)
        {
            lastSnowmanHit -= Time.deltaTime;
        }

        if (lastEagleSit > 0)
        {
            lastEagleSit -= Time.deltaTime;
        }

        if (lastGoalScore > 0)
        {
            lastGoalScore -= Time.deltaTime;
        }


        //style system update
        if (session.rigidPlayer != null && session.rigidPlayer.IsPlayer && session.rigidPlayer.IsMine)
        {
            // A side wheelie or time in the air clears every cooldown, so the style display
            // appears at once.
            if (session.wheelieTime.currentSideWheelieTime > 0 || session.airTime.currentAirTime > 0)
            {
                lastBulbTaken = 0;
                lastHatHit = 0;
                lastSnowmanHit = 0;
                lastEagleSit = 0;
                lastDonut = 0;
                lastGoalScore = 0;
            }
            // Shows one style at a time in this order: front wheelie, rear wheelie, side wheelie,
            // air time. Times show one decimal, e.g. 1.26 shows "1.3". Nothing shows while on
            // dunes.
            if (!rlInput.onDunes && styleGui != null && lastBulbTaken <= 0 && lastHatHit <= 0 &&
                lastSnowmanHit <= 0 && lastEagleSit <= 0 && lastDonut <= 0 && lastGoalScore <= 0)
            {
                if (session.wheelieTime != null && session.wheelieTime.currentFrontWheelieTime > 0)
                {
                    styleGui.Set(string.Format("{0:0.0}", session.wheelieTime.currentFrontWheelieTime), "carrise");
                }
                else if (session.wheelieTime != null && session.wheelieTime.currentRearWheelieTime > 0)
                {
                    styleGui.Set(string.Format("{0:0.0}", session.wheelieTime.currentRearWheelieTime), "carrise");
                }
                else if (session.wheelieTime != null && session.wheelieTime.currentSideWheelieTime > 0)
                {
                    styleGui.Set(string.Format("{0:0.0}", session.wheelieTime.currentSideWheelieTime), "carside");
                }
                else if (session.airTime != null && session.airTime.currentAirTime > 0)
                {
                    styleGui.Set(string.Format("{0:0.0}", session.airTime.currentAirTime), "carair");
                }
            }
        }

        //game over
        if (session.TimeLeft <= 0)
        {
            showGameOver();
        }

    }

    /// <summary>
    /// Marks the round over, removes pickable objects, hides the in-round GUI and enables slow
    /// motion if it is off. It then saves the best score, fills and shows the results window,
    /// registers stats, stops recording and switches to the end camera.
    /// </summary>
    void showGameOver()
    {
        if (!enabled)
            return;

        if (Director.instance != null)
        {
            Director.instance.Close();
            Destroy(Director.instance);
        }

        session.isGameOver = true;
        session.StopWarning();

        destroyAllCones();

        if (rlInput == null)
            rlInput = GetComponent<RelayGUIInput>();
        rlInput.isGameOver = session.isGameOver;
        GUIManager gui = FindObjectOfType<GUIManager>();
        if (gui)
        {
            gui.showGUI(false);
        }

        CarMain carMain = (CarMain)GetComponent("CarMain");
        if (!carMain.isSlowMo)
            rlInput.ToggleSlowMo();

        rlInput.slowmoButton.gameObject.SetActive(false);
        rlInput.nosButton.gameObject.SetActive(false);
        rlInput.axleButton.SetActive(false);
        rlInput.sirenButton.SetActive(false);




        gameOverWindow.SetActiveRecursively(true);
        gameOverLabel.gameObject.SetActive(true);
        currentDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty", "Easy");


        string gameLogicName = PlayerPrefsWrapper.GetString("gameLogicType");
        string gameDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty", "Easy");
        string levelScoreString = Application.loadedLevelName + "_" + gameLogicName + "_" + gameDifficulty;
        int prevScore = PlayerPrefsWrapper.GetInt(levelScoreString, 0);
        // The stored best score changes only when this round's cone count beats it.
        if (prevScore < session.rigidPlayer.ConeCollected)
        {
            prevScore = session.rigidPlayer.ConeCollected;
            PlayerPrefsWrapper.SetInt(levelScoreString, prevScore);
        }

        //Leaderboard
        LeaderBoardView lbv = FindObjectOfType(typeof(LeaderBoardView)) as LeaderBoardView;
        // Leaderboard rows start hidden; Top10 toggles them. A GUIManager must also exist when a
        // LeaderBoardView is found.
        if (lbv)
        {
            lbv.HideRows = true;
            GUIManager guim = FindObjectOfType(typeof(GUIManager)) as GUIManager;
            guim.leaderboardMenuObject = lbv.transform.root.gameObject;
        }

        highScoreLabel.text = "Highest Score: " + prevScore;
        highScoreLabel.gameObject.SetActiveRecursively(true);

        timeLeftLabel.gameObject.SetActiveRecursively(false);
        timeIcon.SetActive(false);

        difficultyLabel.text = "Difficulty: " + currentDifficulty;
        difficultyLabel.gameObject.SetActiveRecursively(true);

        countLabel.text = ": " + session.rigidPlayer.ConeCollected;
        gameOverCountLabel.text = ": " + session.rigidPlayer.ConeCollected;
        countLabel.gameObject.SetActiveRecursively(false);
        gameOverCountLabel.gameObject.SetActiveRecursively(true);

        // totalTime is elapsed seconds, e.g. 95.4 shows "1:35".
        int totalMin = (int)totalTime / 60;
        int totalSec = (int)totalTime % 60;
        int totalMil = (int)(totalTime * 100) % 100;
        totalTimeLabel.text = totalMin.ToString() + ":" + totalSec;
        totalTimeLabel.gameObject.SetActiveRecursively(true);

        continueButton.gameObject.SetActiveRecursively(true);
        top10Button.gameObject.SetActiveRecursively(true);

        RegisterStats();

        Debug.Log("Game Over!");

        if (EveryplayManager.EnableEveryplay)
        {
            if (Everyplay.IsRecording())
            {
                EveryplayManager.StopRecord();
            }
        }


        if (EveryplayManager.Instance != null)
        {
            EveryplayManager.Instance.gameObject.SetActive(false);
        }

        if (Director.instance != null)
        {
            Director.instance.Close();
            Destroy(Director.instance.gameObject);
        }

        if (RelayGUIInput.instance != null)
        {
            GameObject.Find("Main Camera").SendMessage("SwitchToEndCam", RelayGUIInput.instance.CarObject, SendMessageOptions.DontRequireReceiver);
        }

        if (GUIManager.instance != null)
        {
            GUIManager.instance.directorButton.SetActive(false);
        }
    }

    /// <summary>
    /// IamAIPlayer turns off RelayGUIInput in Start. isDriftWar selects the 300-second clock, the
    /// ConeMulti prefab, no time bonus and the rank board.
    /// </summary>
    public bool IamAIPlayer;
    public bool isDriftWar = false;

    /// <summary>
    /// Runs once per round. It adds this round's cones to the "temp" per-difficulty total and adds
    /// consumable usage to the stored totals, then finishes and uploads the GameData session.
    /// </summary>
    public void RegisterStats()
    {
        if (!enabled || statsRegistered)
            return;
        Debug.Log("================== stat registered =================== ");

        if (rlInput == null)
            rlInput = GetComponent<RelayGUIInput>();

        //number of cones collected
        string levelScoreString = "Cone" + currentDifficulty + "Count";
        int prevScore = PlayerPrefsWrapper.GetInt("temp" + levelScoreString, 0);
        PlayerPrefsWrapper.SetInt("temp" + levelScoreString, prevScore + session.rigidPlayer.ConeCollected);

        int totalNos = PlayerPrefsWrapper.GetInt("NOS");
        int nosConsumed = PlayerPrefsWrapper.GetInt("ConsumedNos");
        int totalNosconsumed = nosConsumed + rlInput.consumedNos;
        // NOS usage is capped at the owned total: NOS 10, already 8, plus 5 this round stores 10.
        if (totalNosconsumed <= totalNos)
        {
            PlayerPrefsWrapper.SetInt("ConsumedNos", totalNosconsumed);
        }
        else
        {
            PlayerPrefsWrapper.SetInt("ConsumedNos", totalNos);
        }

        //smoke
        int totalSmoke = PlayerPrefsWrapper.GetInt("SMOKE");
        int smokeConsumed = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
        int totalSmokeconsumed = smokeConsumed + rlInput.consumedSmoke;
        // Smoke and effect usage are written only when the new sum fits the owned total. Otherwise
        // the stored value stays as it was, e.g. 8 plus 5 against 10 stays 8.
        if (totalSmokeconsumed <= totalSmoke)
        {
            PlayerPrefsWrapper.SetInt("ConsumedSmoke", totalSmokeconsumed);
        }

        int totalEffect = PlayerPrefsWrapper.GetInt("EFFECT");
        int effectConsumed = PlayerPrefsWrapper.GetInt("ConsumedEffect");
        int totalEffectconsumed = effectConsumed + rlInput.consumedEffect;
        if (totalEffectconsumed <= totalEffect)
        {
            PlayerPrefsWrapper.SetInt("ConsumedEffect", totalEffectconsumed);
        }

        int donutScore = session.detectDonut.getFinalScore();
        float wheelieScore = session.wheelieTime.getFinalScore();
        int bulbScore = bulbCount;
        float airScore = session.airTime.getFinalScore();


        carBodyStatus cbs = FindObjectOfType<carBodyStatus>();
        if (cbs)
        {

        }

        // Set before the upload, so a second call returns early even if the upload fails.
        statsRegistered = true;


        GameData.SessionFinished();
        GameData.Upload();

    }

    public void HitBulb()
    {

    }



    /// <summary>
    /// Removes every pickableObject in the scene, whether cone or other item.
    /// </summary>
    private void destroyAllCones()
    {
        if (!enabled)
            return;

        pickableObject[] pickObjs = (pickableObject[])FindObjectsOfType(typeof(pickableObject));
        for (int i = 0; i < pickObjs.Length; i++)
        {
            Destroy(pickObjs[i].gameObject);
        }
    }

    /// <summary>
    /// Resets the time scale so a slowed-down round does not carry over. It then shows the exit ad
    /// and reloads the current level.
    /// </summary>
    public void ResetLevel()
    {
        if (!enabled)
            return;

        Time.timeScale = 1;


        AdManager.ShowGameExitAd();

        ProgressLoadingLevel.loadLevel(Application.loadedLevelName, false);
    }

    /// <summary>
    /// Toggles whether the leaderboard rows are hidden.
    /// </summary>
    public void Top10()
    {
        LeaderBoardView lbv = FindObjectOfType(typeof(LeaderBoardView)) as LeaderBoardView;
        if (lbv)
        {
            lbv.HideRows = !lbv.HideRows;
        }
    }

    /// <summary>
    /// Needs smLookAt to be assigned.
    /// </summary>
    public void setCamToPlayer(GameObject playerCar)
    {
        if (!enabled)
            return;

        smLookAt.target = playerCar.transform;
    }
}
