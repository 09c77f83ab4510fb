/*
 * Runs one car-football match session on Unity and Photon. It creates the ball and cars, assigns
 * teams, keeps score, counts down the match clock and logs timestamped actions for goal replays.
 * The live session (IsReplay false) becomes the static Instance. Each FixedUpdate it records the
 * state of every non-null car and of the ball into the actions list, using pooled linked-list
 * nodes, and Update trims state entries older than 20 seconds. The event methods near the end
 * apply each new action at once through its Apply coroutine and append it to the same log. On a
 * goal, GotFootballGoal(goal) updates the scores and leads to the coroutine overload, which pushes
 * cars away, waits, and calls Replay; GetReplay copies the logged actions in a time window into a
 * second GameSession (IsReplay true) that plays them back in its own Update and destroys itself
 * when the list runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;


public class GameSession : MonoBehaviour {

	/// <summary>
	/// Game mode of the session. startLogic waits while it is None, and the goal, scoring, replay
	/// and time-scale code branches on SingleBFG, SingleAI and Multiplayer.
	/// </summary>
	public enum Mode
	{
		None = 100,
		SingleFree = 101,
		SingleBFG = 102,
		SingleAI = 103,
		Multiplayer = 104
	}

	/// <summary>
	/// Ball hit that Update uses to slow playback around its Time in a replay copy; Replay fills it
	/// on the copy from the scorer's car id and the hit time, and Write serializes it.
	/// </summary>
	internal BallHitAction lastBallHit;


	/// <summary>
	/// Creation actions applied to a replay copy before playback starts (its own ball and the cars
	/// seen in the window). Write emits them ahead of the pending actions list.
	/// </summary>
	internal List<GameAction> executedActions = new List<GameAction>();
	/// <summary>
	/// Time-ordered action log. A live session appends to it and trims old state entries from the
	/// front; a replay copy consumes it from the front as CurrentTime reaches each action's Time,
	/// so the order must follow Time for both loops to stop correctly.
	/// </summary>
	internal LinkedList<GameAction> actions = new LinkedList<GameAction>();
	/// <summary>
	/// Cars in this session, looked up by sessionId. Entries can be null, so most loops here skip
	/// null entries.
	/// </summary>
	internal List<NetworkRigidbody> cars = new List<NetworkRigidbody>();
	internal List<NetworkBall> allBalls = new List<NetworkBall>();
	
	/// <summary>
	/// Car credited with a personal score in non-multiplayer modes when a goal is not scored into
	/// its own team's goal.
	/// </summary>
	internal NetworkRigidbody lastCarHitObj;

	public bool IsReplay;
	/// <summary>
	/// Set only by the live session in Awake; replay copies read Instance.carMain and
	/// Instance.isGameOver through it.
	/// </summary>
	public static GameSession Instance;
	internal NumbersPlatesPrefabs npp;
	/// <summary>
	/// Car and ball ids are incremented before each creation, so the first id handed out is 1.
	/// </summary>
	internal int LastCreatedCarId;
	internal int LastCreatedBallId;
	/// <summary>
	/// Live session: copied from Time.timeSinceLevelLoad each frame, matching the timestamps given
	/// to actions. Replay copy: starts at the window start and advances by scaled deltaTime.
	/// </summary>
	internal float CurrentTime;
	internal FootballTeam myTeam;
	/// <summary>
	/// Seconds of play shown before the goal; set per goal in GotFootballGoal and also used by the
	/// match clock to decide how long it stays frozen after a goal.
	/// </summary>
	internal float replayTimeBeforeGoal;
	internal PhotonView photonView;
	/// <summary>
	/// Replay copy currently being played, or null. Both Replay overloads wait until it becomes
	/// null; a destroyed Unity object compares equal to null, so destroying the copy ends the wait.
	/// </summary>
	internal GameSession replay;
	internal ReplayGUI replayGui;
	internal NetworkRigidbody rigidPlayer;
	internal NetworkBall myBall;
	public CamSmoothLookAtFromPos camLookAt;
	public GameObject sprite3;
	public GameObject sprite2;
	public GameObject sprite1;
	public GameObject spriteGo;
	public GameObject spriteGoFootball;
	/// <summary>
	/// Style timer; ShowStyleGuiForGoal sets it to 4 and the match loop counts it down by
	/// deltaTime.
	/// </summary>
	private float lastGoalScore;
	internal bool started;
	internal bool goCounterDone;
	internal bool isGameOver;
	internal CarMain carMain;
	public UIAnchor rankObject;
	public UIAnchor rankObject2;
	public RelayGUIInput rInput;
	public GameObject mainCamera;
	public ReplayCamera replayCamera;
	internal GameObject GoalSound;
	public Transform MinObj;
	public Transform MaxObj;
	internal string current_body_model;
	internal FootballTeam lastGoal;
	internal FootballTeam lastGoalerTeam;
	/// <summary>
	/// Accumulated boost seconds in Multiplayer; NosOff checks it against achievement thresholds.
	/// </summary>
	public float TotalNosTime;
	private float nosOnTime;
	private bool nosOn;
	internal int GoalPoints;
	internal int WinPoints;
	internal int LosePoints;
	internal int DrawPoints;
	internal int HighScorePoints;
	internal int HattrickPoints;
	internal int SaveGoalPoints;
	internal int ShameGoalPoints;
	internal int PoolShotPoints;
	internal int OvertimeGoalPoints;
	internal int LongGoalPoints;

	/// <summary>
	/// Match seconds remaining. The match loop decrements it about once per second, and ResetTimer
	/// overwrites it with DefaultTime truncated to an integer.
	/// </summary>
	private float timeLeft = 30f;
	public float TimeLeft
	{
		get { return timeLeft; }
		set { timeLeft = value; }
	}

	/// <summary>
	/// With 6000 seconds the clock starts at 100:0, and half time fires when TimeLeft reaches 3000.
	/// </summary>
	public float DefaultTime = 6000f;

	/// <summary>
	/// Pools of detached nodes for per-step car and ball states, filled up to these capacities in
	/// Start. The recorders take from the end of a pool and allocate a new node when it is empty,
	/// so the capacity is a prefill size, not a limit.
	/// </summary>
	private List<LinkedListNode<GameAction>> freeCarActions = new List<LinkedListNode<GameAction>>(7200);
	private List<LinkedListNode<GameAction>> freeBallActions = new List<LinkedListNode<GameAction>>(1200);

	/// <summary>
	/// Starts at -10 so the clock runs from the first second: with replayTimeBeforeGoal 0 and
	/// replayTimeAfterGoal 2, the freeze window is 3 seconds, and timeSinceLevelLoad + 10 is
	/// already past it.
	/// </summary>
	internal float lastGoalTime = -10;
	public float disableGoalEffectAfter = 10.0f;
	public float replayTimeBeforeGoalMin = 4.0f;
	public float replayTimeBeforeGoalMax = 10.0f;
	public float replayTimeAfterGoal = 2.0f;
	public float timeScale=1.0f;
	/// <summary>
	/// Strength and upward share of the push that GotFootballGoal applies to cars near the
	/// scored-on goal.
	/// </summary>
	public float explosionPushForce = 1;
	public float explosionPushUpAmount =0.2f;
	
	public float jumpPushUpAmount = 25000;
	public float jumpWait = 0.25f;
	public float jumpPushDownAmount = 25000;
	public float jumpPushLeftAmount = 25000;
	public Vector3 jumpForceVector=new Vector3(0.0f,0.0f, 0.0f);
	public Vector3 jumpTorqueVector=new Vector3(0.0f, 0.0f, 0.0f);

	public Vector3 rocketTorque = new Vector3(0, 0, 0);
	public Vector3 rocketForce = new Vector3(0, -28000, 90000);
	public ForceMode rocketForceMode = ForceMode.Impulse;
	
	//slow down
	public float torque=-500f;
	/// <summary>
	/// Goal slow motion starts this many seconds after the goal through Invoke, and slowMotion then
	/// sets slowFor to goalSlowPeriod.
	/// </summary>
	public float goalSlowStartAfter=0.5f;
	public float goalSlowPeriod=0.75f;
	/// <summary>
	/// Remaining slow-motion time; Update lowers Time.timeScale while it is positive and raises it
	/// again afterwards. A value of -1 means no slow motion is pending.
	/// </summary>
	internal float slowFor=-1;

	internal Airborne airTime;
	internal WheelieTime wheelieTime;
	internal DetectDonut detectDonut;
	internal WallWalk wallWalk;

	internal AxleSupport axleSupport;
	internal PoliceSiren policeSiren;
	internal SkidChange skidChange;
	
	public float airGravity = 20;
	public float angularDrag = 2;
	public float drag=0.2f;

	/// <summary>
	/// Replay copies take their scene references from FillMembers instead of registering as
	/// Instance. The live path needs the scene to contain objects named MinObj and MaxObj, because
	/// the bounds checks read them.
	/// </summary>
	void Awake()
	{
		// Captured before anything scales it. Update multiplies this value by Time.timeScale, and
		// the replay and goal paths restore it afterwards.
		_originalFixedTime = Time.fixedDeltaTime;
		
		if (IsReplay)
		{
			FillMembers();
		}
		else
		{
			Instance = this;
			photonView = GetComponent<PhotonView>();
			this.carMain = (CarMain)GetComponent("CarMain");
			MinObj = GameObject.Find("MinObj").transform;
			MaxObj = GameObject.Find("MaxObj").transform;
			
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. The goal sound loads asynchronously, and the pools are filled only
	/// after that. Any state recorded in earlier physics steps gets newly allocated nodes, which is
	/// why the recorders accept an empty pool.
	/// </summary>
	IEnumerator Start()
	{	
		if(!IsReplay)
		{
			ResourceRequest req = Resources.LoadAsync("GoalSound");
			yield return req;
			GoalSound = (GameObject) GameObject.Instantiate(req.asset);
			GoalSound.SetActive(false);
			
				// The mode-driven match setup runs alongside this coroutine and waits on its own
				// until mode is set.
				StartCoroutine(startLogic());
			
			
			for (int i = 0; i < freeBallActions.Capacity; i++)
			{
				BallStateAction act = new BallStateAction();
				LinkedListNode<GameAction> node = new LinkedListNode<GameAction>(act);
				freeBallActions.Add(node);
			}
			
			for (int i = 0; i < freeCarActions.Capacity; i++)
			{
				CarStateAction act = new CarStateAction();
				LinkedListNode<GameAction> node = new LinkedListNode<GameAction>(act);
				freeCarActions.Add(node);
			}
		}
		
	}
	/// <summary>
	/// The ball id comes from this client's own counter, not from the sender.
	/// </summary>
	[PunRPC]
	public void InstantiateBallRpc(PhotonPlayer owner, int viewID)
	{
		Instance.LastCreatedBallId += 1;
		Instance.CreateBall(owner,Instance.LastCreatedBallId, false, viewID);
	}

	/// <summary>
	/// Coroutine RPC. It creates the car, refreshes the team boards, and then waits until the
	/// action has produced its rigidbody.
	/// </summary>
	[PunRPC]
	public IEnumerator InstantiateRpc(PhotonPlayer owner, string name, string country, int viewID, string prefabName, Vector3 pos, Quaternion rot, string np_area, string np_code, string np_number, string flag_t, string selectedCar, string playerImage, string customization)
	{
		Instance.LastCreatedCarId += 1;
		CreateCarAction act = Instance.CreateCar(owner,Instance.LastCreatedCarId,false, name, country, viewID, prefabName, pos, rot, np_area, np_code, np_number, flag_t, selectedCar, playerImage, customization);
		updateTeamRank();
		while (act.CreatedCarRigid == null)
			yield return null;
		
		// A car that arrives while a replay plays would otherwise show over the replay, since
		// Replay hid only the cars that existed when it started. It is kept hidden until the
		// replay ends.
		if (isReplayPlaying)
		{
			act.CreatedCarRigid.setVisible(false);

			while (isReplayPlaying)
				yield return null;
			

			act.CreatedCarRigid.setVisible(true);
		}
	}
	


	[PunRPC]
	public void ExecuteAction(byte[] actionBytes)
	{
		GameAction action = ReadAction(actionBytes);
		DoReplay(action);
	}

	/// <summary>
	/// Builds the replay copy from the ReplaySession prefab in three passes over this session's
	/// log. First it copies the non-creation actions inside [startTime, endTime] and notes which
	/// car ids have states there. Next it applies this player's first own ball creation. Last it
	/// picks one creation action for each noted car. The order matters: the copy's CurrentTime must
	/// be set before its cars are created, and replay and replayGui are assigned only at the end,
	/// after Replay's yield has resumed.
	/// </summary>
	IEnumerator GetReplay(float startTime, float endTime)
	{
		// Cleared first so nothing reads the previous copy while this one is being built.
		this.replay = null;
		this.replayGui = null;
		GameObject prefab = Resources.Load<GameObject>("ReplaySession");
		GameObject sessionObj = (GameObject)Instantiate(prefab);
		GameSession session = sessionObj.GetComponent<GameSession>();
		// The copy keeps its GUI disabled; playback is driven from this session's Replay.
		session.enableGUI = false;
		HashSet<int> currentCarsId = new HashSet<int>();

		LinkedListNode<GameAction> iter = actions.First;
		while (iter != null)
		{
			GameAction act = iter.Value;
			// Actions before the window are skipped. The break at the first action after endTime
			// relies on the log being ordered by Time.
			if (act.Time < startTime)
				iter = iter.Next;
			else if (act.Time > endTime)
				break;
			else
			{
				CreateCarAction createCarAct = act as CreateCarAction;
				if (createCarAct != null)
					iter = iter.Next;
				else
				{
					CreateBallAction createBallAct = act as CreateBallAction;
					if (createBallAct != null)
						iter=iter.Next;
					else
					{
						// The same action objects are shared, not cloned. State nodes trimmed
						// while a replay plays are not returned to the pools, so live recording
						// does not reuse them.
						session.actions.AddLast(act);
					
						// Only cars with at least one recorded state in the window are recreated,
						// so cars that were absent or idle-free in it do not appear.
						CarStateAction carState = act as CarStateAction;
						if (carState != null)
						{
							if (!currentCarsId.Contains(carState.CarId))
								currentCarsId.Add(carState.CarId);
						}
						iter = iter.Next;
					}
				}
			}
		}

		// Creation actions are never trimmed from the log, so the ball and car creations from
		// match start can still be found here.
		iter = actions.First;
		CreateBallAction createBall = null;
		while (iter != null)
		{
			GameAction act = iter.Value;
			createBall = act as CreateBallAction;
			// Only the first ball created as this client's own is replayed; the loop stops there.
			if (createBall != null && createBall.Mine)
			{
				session.DoCachedReplay(createBall);
				session.executedActions.Add(createBall);
				break;
			}
			iter = iter.Next;
		}

		iter = actions.First;
		List<CreateCarAction> creates = new List<CreateCarAction>();
		while (iter != null)
		{
			GameAction act = iter.Value;
			CreateCarAction createCarAct = act as CreateCarAction;
			// Removing the id after the first match means each car is created once, from its
			// earliest creation action in the log.
			if (createCarAct != null && currentCarsId.Contains(createCarAct.CarId))
			{
				creates.Add(createCarAct);
				currentCarsId.Remove(createCarAct.CarId);
			}
			iter = iter.Next;
		}

		// The clock starts at the later of the window start and the first copied action. For
		// example, a window from 100.0 with its first state at 100.03 starts the copy at 100.03,
		// so the first frame already applies an action.
		session.CurrentTime = startTime;
		if (session.actions.First != null)
			session.CurrentTime = Mathf.Max(startTime, session.actions.First.Value.Time);



		// Cars are applied through CachedApply instead of Apply and recorded in executedActions,
		// so Write can put them ahead of the pending actions.
		for (int i = 0; i < creates.Count; i++)
		{
			CreateCarAction createCarAct = creates[i];
			session.DoCachedReplay(createCarAct);
			session.executedActions.Add(createCarAct);
		}




		// Assigned last, because the caller reads replay and replayGui right after this coroutine
		// finishes.
		this.replay = session;
		this.replayGui = session.GetComponent<ReplayGUI>();
		yield break;
	}

	/// <summary>
	/// True from the start of a replay until its cleanup; also held for the replay length on
	/// clients without a local car. The match clock and the live slow-motion code pause while it is
	/// set.
	/// </summary>
	private bool isReplayPlaying;
	[SerializeField]
	public Mode mode = Mode.None;
	public bool IsReplayPlaying { get { return isReplayPlaying; } private set { isReplayPlaying = value; } }
	/// <summary>
	/// Cleared while a goal sequence runs and set again when it finishes; the low-time warning
	/// starts only while it is true.
	/// </summary>
	public bool carIsReady;



	/// <summary>
	/// time is the sender's PhotonNetwork.TimeInMilliSeconds. The skip lands about one second after
	/// the sender pressed it, minus the transit time, and never sooner than 10 ms from now. For
	/// example, a message sent at 50000 and received at 50300 gives timeDiff 0.3 and extra 0.7, so
	/// skipReplayTime becomes 51000 and all clients skip at roughly the same network time.
	/// </summary>
	[PunRPC]
	void skipReplayRPC(int time)
	{
		float timeDiff = (PhotonNetwork.TimeInMilliSeconds - time) *0.001f;
		float extra = Mathf.Clamp((1.0f-timeDiff),0.01f,1.0f);
		if(replayGui!=null)
		{
			replayGui.skipButton.SetActive(false);
			replayGui.skipReplayTime = PhotonNetwork.TimeInMilliSeconds+(int)(extra*1000f);
		}
		
	}

	bool doSlow = false;

	/// <summary>
	/// Unscaled frame time measured with realtimeSinceStartup, so the time-scale ramps move at the
	/// same real speed even while the game runs slowed.
	/// </summary>
	float realTimeDelta;

	/// <summary>
	/// Plays a goal replay from the live log. It refuses to run after game over or while another
	/// replay plays, and calls OnReplayEnded so the GUI still leaves replay mode. It hides the live
	/// cars and ball, builds the copy with GetReplay, and points the replay camera at the scorer.
	/// It then waits until the copy is gone or the skip time has passed, and restores visibility,
	/// goals, input and the fixed timestep.
	/// </summary>
	public IEnumerator Replay(float startTime, float endTime, float ballHitTime, int byCar)
	{

		if (isGameOver)
		{
			Debug.LogError("Can not replay because game is over");
			GUIManager.instance.OnReplayEnded();
			yield break;
		}
		
		
		if (isReplayPlaying)
		{
			Debug.LogError("Already playing replay");
			GUIManager.instance.OnReplayEnded();
			yield break;
		}
		

		// Set before any yield, so a second goal or replay request in the meantime is refused.
		isReplayPlaying = true;
		// The boost is switched off during the replay. If the player still has boost left, the
		// boost tank is marked full and the button is re-enabled for when play resumes.
		if(RelayGUIInput.instance!=null)
		{
			RelayGUIInput.instance.NosOff();
			int nosLeft = RelayGUIInput.instance.availableNos - RelayGUIInput.instance.consumedNos;
			if(nosLeft>0)
			{
				RelayGUIInput.instance.readyTimeNos = RelayGUIInput.instance.nosTankMax;
				RelayGUIInput.instance.nosButton.MakeEnabled();
			}
		}
		NetworkRigidbody car;
		for (int i = 0; i < cars.Count; i++)
		{
			car = cars[i]; 
			if(car==null){
				Debug.LogError("car not found ");
				continue;
			}
			car.setVisible(false);
		}
		myBall.SetVisible(false);
		// Runs GetReplay to completion before going on, so replay and replayGui point at the new
		// copy.
		yield return StartCoroutine(GetReplay(startTime, endTime));
		// Gives the copy the hit time that drives its slow motion near the decisive touch, plus
		// the goal teams that Write would serialize.
		replay.lastBallHit = new BallHitAction();
		replay.lastBallHit.CarId = byCar;
		replay.lastBallHit.Time = ballHitTime;
		replay.lastGoal = lastGoal;
		replay.lastGoalerTeam = lastGoalerTeam;

		car = null;

		if (replay.lastBallHit != null)
			car = replay.cars.Find(x =>x.sessionId ==replay.lastBallHit.CarId);
		// The scorer's car exists in the copy only if it had states in the window; otherwise the
		// camera follows the copy's ball instead.
		if(car == null)
		{
			Debug.LogError("???");
			replayCamera.target = replay.myBall.transform;
		}
		else{
			replayCamera.target = car.transform;
		}
		
		// The skip button is offered to the single player in SingleAI, and in other modes only to
		// the player whose car scored.
		if (mode == Mode.SingleAI)
		{
			replayGui.skipButton.SetActive(true);
		}
		else 
		{
			if(rigidPlayer!=null && rigidPlayer.sessionId == byCar)
			 replayGui.skipButton.SetActive(true);
		}
		// The copy normally ends by destroying itself in its Update when its log is empty.
		// skipReplayTime, compared with the network clock, ends it earlier.
		while (replay != null)
		{
			if(replayGui.skipReplayTime<=PhotonNetwork.TimeInMilliSeconds)
			{
				GameObject.Destroy(replay.gameObject);
				break;
			}
			yield return null;
			
		}
		
		// Cleanup order: cameras and sound first, then the live cars and the goals are reset, and
		// finally isReplayPlaying is cleared.
		mainCamera.camera.enabled = true;
		if (GoalSound)
		{
			GoalSound.SetActive(false);
		}
		
		for (int i = 0; i < cars.Count; i++)
		{
			car = cars[i];
			
			if(car)
				car.setVisible(true);
		}

		if (mode == Mode.Multiplayer)
		{
			myBall.SetVisible(true);
		}
		
		replayCamera.camera.enabled=false;
		FootballGoal.RedGoal.disableEffect();
		FootballGoal.RedGoal.doNormalAnimation();
		FootballGoal.BlueGoal.disableEffect();
		FootballGoal.BlueGoal.doNormalAnimation();
		rInput.ResetInputVariables();
		rInput.doResetSteering();
		GUIManager.instance.OnReplayEnded();
		isReplayPlaying = false;
		// The copy's Update scaled fixedDeltaTime along with its slow motion, so the normal
		// physics step is restored here.
		Time.fixedDeltaTime = originalFixedTime;
	}

	/// <summary>
	/// Plays a prepared session, for example one filled by Read, instead of building one from the
	/// log. It shows the shutter and waits until the replay camera is enabled. It hides the live
	/// objects and then waits until replaySession is destroyed.
	/// </summary>
	public IEnumerator Replay(GameSession replaySession)
	{
		if (isReplayPlaying)
		{
			Debug.LogError("Already playing replay");
			yield break;
		}

		isReplayPlaying = true;
		// If the shutter prefab fails to load, playback starts at once without waiting for the
		// camera.
		ResourceRequest shutterReg = Resources.LoadAsync<GameObject>("prefs/UI Root (2D) (Shutter_Replay)");
		yield return shutterReg;
		if (shutterReg.asset)
		{
			GameObject shutterObj = (GameObject)Instantiate(shutterReg.asset);
			ReplayShutterAnimationEvent replayShutter = shutterObj.GetComponent<ReplayShutterAnimationEvent>();
			replayShutter.Init(replaySession.lastGoal == FootballTeam.Red ? FootballGoal.RedGoal : FootballGoal.BlueGoal, replaySession.lastGoalerTeam);
			while (!replayCamera.camera.enabled)
				yield return null;
		}

		GUIManager.instance.OnReplayStarted();

		if(RelayGUIInput.instance!=null)
		{
			RelayGUIInput.instance.NosOff();
			int nosLeft = RelayGUIInput.instance.availableNos - RelayGUIInput.instance.consumedNos;
			if(nosLeft>0)
			{
				RelayGUIInput.instance.readyTimeNos = RelayGUIInput.instance.nosTankMax;
				RelayGUIInput.instance.nosButton.MakeEnabled();
			}
		}

		for (int i = 0; i < cars.Count; i++)
		{
			NetworkRigidbody car = cars[i];
			if (car == null) continue;
			car.setVisible(false);
		}
		
		myBall.SetVisible(false);
		replay = replaySession;
		// The copy destroys itself when its actions run out or when the game ends, which ends this
		// loop.
		while(replay!=null)
		{
			yield return null;
		}
		
		mainCamera.camera.enabled = true;
		if (GoalSound)
		{
			GoalSound.SetActive(false);
		}
		
		for (int i = 0; i < cars.Count; i++)
		{
			NetworkRigidbody car = cars[i];
			if (car == null) continue;
			car.setVisible(true);
		}

		myBall.SetVisible(true);

		replayCamera.camera.enabled=false;
		FootballGoal.RedGoal.disableEffect();
		FootballGoal.RedGoal.doNormalAnimation();
		FootballGoal.BlueGoal.disableEffect();
		FootballGoal.BlueGoal.doNormalAnimation();
		rInput.ResetInputVariables();
		rInput.doResetSteering();
		// In Multiplayer the end of the replay is reported only when the local player has a team;
		// every other mode always reports it.
		if (mode == Mode.Multiplayer && PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
		{
			GUIManager.instance.OnReplayEnded();
		}
		if (mode != Mode.Multiplayer)
		{
			GUIManager.instance.OnReplayEnded();
		}
		
		isReplayPlaying = false;
		Time.fixedDeltaTime = originalFixedTime;
	}
	

	public void setupRplayCamera()
	{
		try
		{
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
		
		
	}
	
	
	/// <summary>
	/// Starts the action's Apply coroutine on this session. Exceptions raised while creating or
	/// starting it are logged instead of reaching the caller, so the playback loop in Update keeps
	/// applying later actions.
	/// </summary>
	public void DoReplay(GameAction action)
	{
		try
		{
			StartCoroutine(action.Apply(this));
		}
		catch (System.Exception exc)
		{
			Debug.LogException(exc);
		}
		
	}
	
	/// <summary>
	/// Same as DoReplay, but runs the action's CachedApply; GetReplay uses it for the creation
	/// actions applied before playback.
	/// </summary>
	public void DoCachedReplay(GameAction action)
	{
		try
		{
			StartCoroutine(action.CachedApply(this));
		}
		catch (System.Exception exc)
		{
			Debug.LogException(exc);
		}
		
	}
	/// <summary>
	/// Runs on destroy for both kinds of session and destroys at once every car and ball object
	/// this session lists. For a replay copy, that removes its recreated objects together with it.
	/// </summary>
	private void closeReplay()
	{
		for (int i = 0; i < cars.Count; i++)
		{
			if(cars[i] == null)continue;
			DestroyImmediate(cars[i].gameObject);
		}
		
		for (int i = 0; i < allBalls.Count; i++)
		{
			if(allBalls[i] == null)continue;
			DestroyImmediate(allBalls[i].gameObject);
		}
	}
	/// <summary>
	/// Fixed timestep captured in Awake; the value every slow-motion path scales from and restores
	/// to.
	/// </summary>
	private float _originalFixedTime;
	public float originalFixedTime
	{
		get { return _originalFixedTime; }
	}
	float lastRealTimeUpdate = -1;
	private void Update()
	{
		//time
		if (lastRealTimeUpdate == -1)
			lastRealTimeUpdate = Time.realtimeSinceStartup;
		// lastRealTimeUpdate starts at -1, so the first frame measures a delta of 0 instead of the
		// whole time since startup.
		realTimeDelta = Time.realtimeSinceStartup - lastRealTimeUpdate;
		lastRealTimeUpdate = Time.realtimeSinceStartup;
				
		// A replay copy plays its log back here. The live session instead drives goal slow motion
		// and trims old state entries.
		if (IsReplay)
		{
			bool defaultSkip = carMain != null && carMain.gamePaused;
			
			// Playback slow motion is skipped while CarMain reports a pause, except in
			// Multiplayer, where it always runs.
			if(!defaultSkip || mode == Mode.Multiplayer)
			{
				// Within 0.25 s either side of the hit time, the time scale falls by 5 per real
				// second down to 0.1; outside that span it climbs back towards 1. At 60 frames per
				// second, each frame moves it by about 0.083, so it reaches 0.1 in about 11
				// frames. Scaling fixedDeltaTime with it keeps the number of physics steps per
				// game second the same.
				float myTimeMin = 0.1f;
				float myTimeMax = 1.0f;
				// double slowMotion here
				if(lastBallHit!=null && CurrentTime>(lastBallHit.Time-0.25f) && CurrentTime<(lastBallHit.Time+0.25)){
					Time.timeScale=Mathf.Clamp(Time.timeScale-(realTimeDelta*5), myTimeMin, myTimeMax);
					Time.fixedDeltaTime = originalFixedTime*Time.timeScale;
					
				}
				else {
					Time.timeScale=Mathf.Clamp(Time.timeScale+(realTimeDelta*5), myTimeMin, myTimeMax);
					Time.fixedDeltaTime = originalFixedTime*Time.timeScale;
				}
				
			}
			
			// Advancing by scaled deltaTime makes playback itself run slower during slow motion.
			CurrentTime += Time.deltaTime;
			LinkedListNode<GameAction> cur = actions.First;
			// A copy with no actions left, or one that sees the live game ended, destroys itself;
			// that is the signal the Replay loops wait for.
			if (CurrentTime > 0 && cur == null)
				GameObject.Destroy(this.gameObject);
			if(Instance.isGameOver) // just for safty
				GameObject.Destroy(this.gameObject);
			// Applies every action whose time has come, removing each as it goes, and stops at the
			// first future action, which relies on the log being ordered by Time.
			while (cur != null)
			{
				if (cur.Value.Time <= CurrentTime)
				{
					DoReplay(cur.Value);
					LinkedListNode<GameAction> next = cur.Next;
					
					actions.Remove(cur);
					cur = next;
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			// Live slow motion is driven only when no replay is running, because a replay copy's
			// Update sets the global time scale itself.
			if(!isReplayPlaying)
			{
				float myTimeMin = 0.1f;
				float myTimeMax = 1.0f;
				
				bool defaultSkip = this.carMain != null && this.carMain.gamePaused;
				
				if(!defaultSkip || mode == Mode.Multiplayer)
				{
					// While slowFor is positive, the time scale drops by 2 per real second towards
					// 0.1, and afterwards rises back. Both results are multiplied by
					// Settings.DirectorTimeScale. slowFor shrinks by scaled time, so 0.75 game
					// seconds last longer in real time.
					if(slowFor>0)
					{
						slowFor-=Time.deltaTime;
						Time.timeScale=Mathf.Clamp(Time.timeScale-(realTimeDelta*2), myTimeMin, myTimeMax)*Settings.DirectorTimeScale;
						
					}
					else if(Time.timeScale<1){
						Time.timeScale=Mathf.Clamp(Time.timeScale+(realTimeDelta*2), myTimeMin, myTimeMax)*Settings.DirectorTimeScale;
					}
					
				}
			}
			CurrentTime = Time.timeSinceLevelLoad;
			LinkedListNode<GameAction> cur = actions.First;
			// Trims car and ball states older than 20 seconds from the front of the log. Other
			// action types are passed over and stay, so creation events remain available to
			// GetReplay. The scan stops at the first entry newer than the cut-off.
			while (cur != null && cur.Value.Time <= CurrentTime-20.0f)
			{
				LinkedListNode<GameAction> next = cur.Next;
				BallStateAction bsa = cur.Value as BallStateAction;
				if (bsa != null)
				{
					actions.Remove(cur);
					if (!isReplayPlaying)
						freeBallActions.Add(cur);
				}
				
				CarStateAction csa = cur.Value as CarStateAction;
				if (csa != null)
				{
					actions.Remove(cur);
					if (!isReplayPlaying)
						freeCarActions.Add(cur);
				}
				cur = next;
			}
			
		}
	}
	 internal bool enableGUI = true;
	/// <summary>
	/// Only the live session records. It takes one state per non-null car and one for the ball on
	/// every physics step, timestamped with timeSinceLevelLoad.
	/// </summary>
	void FixedUpdate()
	{
		if (IsReplay)
		{
			
		}
		else
		{
			
			for (int i = 0; i < cars.Count; i++)
			{
				NetworkRigidbody car = cars[i];
				if(car==null)continue;
				recordCarState(car);
			}
			
			if (myBall != null)
			{
				recordBallState(myBall);
			}
			
		}
		
		
	}
	
	
	/// <summary>
	/// Appends one car state to the log. It fetches the CarControl once and caches it, takes the
	/// last pooled node or allocates a fresh one, and overwrites every field, so a reused node
	/// carries nothing from its previous use. LinkedList.AddLast throws for a node that still
	/// belongs to a list, which is why the pool only ever receives nodes already removed in Update.
	/// </summary>
	private void recordCarState(NetworkRigidbody car)
	{
		
		if(car.carControl == null)
			car.carControl = car.GetComponent<CarControl>();
		LinkedListNode<GameAction> node = null;
		CarStateAction csa = null;
		if (freeCarActions.Count == 0)
		{
			csa = new CarStateAction();
			node = new LinkedListNode<GameAction>(csa);
			node.Value = csa;
		}
		else
		{
			// Taking from the end keeps RemoveAt cheap, since nothing has to shift.
			int iLast = freeCarActions.Count - 1;
			node = freeCarActions[iLast];
			csa = (CarStateAction)node.Value;
			freeCarActions.RemoveAt(iLast);
		}
		csa.Time = Time.timeSinceLevelLoad;
		csa.CarId = car.sessionId;
		csa.Position = car.rigidbody.position;
		csa.Rotation = car.rigidbody.rotation;
		csa.Velocity = car.rigidbody.velocity;
		csa.AngularVelocity = car.rigidbody.angularVelocity;
		csa.MotorInput = car.carControl.motorInput;
		csa.SteerInput = car.carControl.steerInput;
		csa.GearInput = car.carControl.gearInput;
		csa.BrakeInput = car.carControl.brakeInput;
		csa.HandbrakeInput = car.carControl.steerInput;
		csa.Flagout = car.carControl.flagOut;
		csa.Honkhorn = car.carControl.honkHorn;
		csa.LightOn = car.carControl.lightsOn;
		csa.HazardOn = car.carControl.hazardsOn;
		csa.SirenOn = car.carControl.sirenOn;
		csa.stop = false;
		actions.AddLast(node);
	}
	
	/// <summary>
	/// Same pooling scheme as recordCarState, for the ball. Position comes from the transform,
	/// while the velocities come from the rigidbody.
	/// </summary>
	private void recordBallState(NetworkBall ball)
	{
		LinkedListNode<GameAction> node = null;
		BallStateAction bsa = null;
		if (freeBallActions.Count == 0)
		{
			bsa = new BallStateAction();
			node = new LinkedListNode<GameAction>(bsa);
			node.Value = bsa;
		}
		else
		{
			int iLast = freeBallActions.Count - 1;
			node = freeBallActions[iLast];
			bsa = (BallStateAction)node.Value;
			freeBallActions.RemoveAt(iLast);
		}
		bsa.Time = Time.timeSinceLevelLoad;
		bsa.Position = ball.transform.position;
		bsa.Velocity = ball.rigidbody.velocity;
		bsa.AngularVelocity = ball.rigidbody.angularVelocity;
		bsa.WindActive = ball.Wind.activeSelf;
		bsa.stop = false;
		actions.AddLast(node);
	}
	
	/// <summary>
	/// The XP handler subscribed in startLogic is removed only by the live session, which is the
	/// only one that subscribes.
	/// </summary>
	private void OnDestroy()
	{
		closeReplay();
		
		if (!IsReplay)
		{
			GameData.Current.OnAddXP -= onXPAdded;
		}
	}
	
	internal GameObject playerCar;
	
	/// <summary>
	/// Assigning the player car marks its NetworkRigidbody as the player and caches its helper
	/// components. Airborne, WheelieTime, DetectDonut and WallWalk are added if missing, so later
	/// calls such as RegisterStats can use them; AxleSupport and PoliceSiren are only looked up and
	/// may stay null. The object must carry a NetworkRigidbody.
	/// </summary>
	public GameObject PlayerCar
	{
		get
		{
			return playerCar;
		}
		set
		{
			playerCar = value;
			rigidPlayer = playerCar.GetComponent<NetworkRigidbody>();
			rigidPlayer.IsPlayer = true;
			airTime = playerCar.GetComponent<Airborne>();
			if(airTime==null)
				airTime = playerCar.AddComponent<Airborne>();
			wheelieTime = playerCar.GetComponent<WheelieTime>();
			if(wheelieTime==null)
				wheelieTime = playerCar.AddComponent<WheelieTime>();
			detectDonut = playerCar.GetComponent<DetectDonut>();
			if(detectDonut==null)
				detectDonut = playerCar.AddComponent<DetectDonut>();
			if(axleSupport == null)
			axleSupport = playerCar.GetComponent<AxleSupport>();

			if(policeSiren == null)
				policeSiren = playerCar.GetComponent<PoliceSiren>();
			
			wallWalk = playerCar.GetComponent<WallWalk>();
			if(wallWalk==null)
				wallWalk = playerCar.AddComponent<WallWalk>();
		}

	}

	Room _room;
	/// <summary>
	/// Multiplayer uses the Photon room. Other modes get a local room created once, with both team
	/// scores set to 0, so the score code can read and write the same property keys in every mode.
	/// </summary>
	public Room room
	{
		get
		{
			if(mode == Mode.Multiplayer)
				return PhotonNetwork.room;
			else
			{
				if(_room == null)
				{
					_room = new Room("offlineRoom", new RoomOptions());
					_room.customProperties["BlueTeamScore"] = 0;
					_room.customProperties["RedTeamScore"] = 0;
				}
				return _room;
			}
		}
	}
		
	/// <summary>
	/// Gathers a replay copy's scene references. Since one try block wraps all of them, the first
	/// failed lookup is logged and the remaining fields stay unset.
	/// </summary>
	[ContextMenu("Fill Members")]
	private void FillMembers()
	{
		try{
			GUIManager manager = GameObject.FindObjectOfType<GUIManager>();
			camLookAt = GameObject.FindObjectOfType<CamSmoothLookAtFromPos>();
			PlayMakerProxy playmaker = GameObject.FindObjectOfType<PlayMakerProxy>();
			sprite3 = playmaker.sprite3;
			sprite2 = playmaker.sprite2;
			sprite1 = playmaker.sprite1;
			spriteGo = playmaker.spriteGo;
			spriteGoFootball = playmaker.spriteGoFootball;
			styleGui = utiles.findChildByName<TimedObject>(manager,"Style");
			 // Depends on the live session's Awake having run earlier and set Instance.
			 carMain = Instance.carMain;

			
			InitializeMultiplayerTimeTrialMode init = GameObject.FindObjectOfType<InitializeMultiplayerTimeTrialMode>() ;
			rankObject = init.rankObject;
			rankObject2 = init.rankObject2;
			rInput = GameObject.FindObjectOfType<RelayGUIInput>();
			mainCamera = GameObject.Find("MainCamera");
			replayCamera = GameObject.Find("ReplayCamera").GetComponent<ReplayCamera>();
		}catch(Exception exc)
		{
			Debug.LogException(exc);
		}
	}

	/// <summary>
	/// Editor menu helper. It creates the MinObj and MaxObj markers if the scene lacks them; these
	/// two points bound the box that Clamp and the IsInside checks use. It also copies the
	/// time-trial UI references.
	/// </summary>
	[ContextMenu("Fill Logic Members")]
	private void FillLogicMembers()
	{
		if(GameObject.Find ("MinObj")==null)
		{
			GameObject minObj = new GameObject("MinObj");
			minObj.transform.position =new Vector3( -107.56f, 0, -166.3f);
			MinObj = minObj.transform;
		}
		if(GameObject.Find ("MaxObj")==null){
			GameObject maxObj = new GameObject("MaxObj");
			maxObj.transform.position = new Vector3( 107.56f, 53, 166.3f);
			MaxObj = maxObj.transform;
		}
		InitializeMultiplayerTimeTrialMode init = GameObject.FindObjectOfType<InitializeMultiplayerTimeTrialMode>() ;
		gameOverWindow = init.gameOverWindow;
		timeLeftLabel = init.timeLeftLabel;
		timeIcon = init.timeIcon;
		restartButton  = init.restartButton;
		continueButton = init.continueButton;
		exitButton = init.exitButton;
		freeNosButton = init.freeNosButton;
		totalTimeLabel = init.totalTimeLabel;
		teamScoreObject = init.teamScoreObject;
	}
	
	/// <summary>
	/// Finds the spawn pose for the local player's car. It needs a FootballTeam property on the
	/// local player and returns false otherwise. Teammates are ranked by score (highest first),
	/// with ties broken by lower Photon ID, and the player's rank selects the spawn. For example, a
	/// red player ranked second uses RedTeamSpawn2.
	/// </summary>
	public bool GetFootballCarPos(out Vector3 pos, out Quaternion rot)
	{
		pos = Vector3.zero;
		rot = Quaternion.identity;
		if (!PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
		{
			Debug.LogError("============== No team setted ==================");
			GuiManager.ShowCustomLabelMesasge("No team is setted ", Color.red);
			return false;
		}
		
		FootballTeam myTeam = (FootballTeam)(int)PhotonNetwork.player.customProperties["FootballTeam"];
		List<PhotonPlayer> playerOnMyTeam = new List<PhotonPlayer>();
		for (int i = 0, c = PhotonNetwork.playerList.Length; i < c; i++)
		{
			PhotonPlayer photonPlayer = PhotonNetwork.playerList[i];
			if (photonPlayer.customProperties.ContainsKey("FootballTeam"))
			{
				FootballTeam team = (FootballTeam)(int)photonPlayer.customProperties["FootballTeam"];
				if (myTeam == team)
				{
					// Teammates without a score get 0 in their local property table, so the sort's
					// casts below always find a value.
					if (!photonPlayer.customProperties.ContainsKey("score"))
						photonPlayer.customProperties["score"] = 0;
					playerOnMyTeam.Add(photonPlayer);
				}
			}
		}
		
		playerOnMyTeam.Sort(delegate(PhotonPlayer x, PhotonPlayer y)
		                    {
			int xScore = (int)x.customProperties["score"];
			int yScore = (int)y.customProperties["score"];
			int compare = yScore.CompareTo(xScore);
			if (compare == 0)
				return x.ID.CompareTo(y.ID);
			
			return compare;
		});
		
		// The local player is in the list because it passed the team check above, so the index is
		// 0 or more.
		int teamIdx = playerOnMyTeam.IndexOf(PhotonNetwork.player);
		string spawnTeamName = string.Empty;
		if (myTeam == FootballTeam.Blue)
		{
			spawnTeamName = "BlueTeamSpawn" + (teamIdx + 1);
		}
		else
		{
			spawnTeamName = "RedTeamSpawn" + (teamIdx + 1);
		}
		
		GameObject spawn = GameObject.Find(spawnTeamName);
		if (spawn == null)
		{
			Debug.LogError(" spawn point is null");
			return false;
		}
		
		pos = spawn.transform.position;
		// If another car stands within 5 units, the position moves to a random point up to 10
		// units off the spawn in x and z, and the scan starts over.
		for (int i = 0; i < cars.Count; i++)
		{
			if (cars[i] == rigidPlayer)
				continue;

			if (cars[i] == null)
				continue;
			
			if ((pos - cars[i].transform.position).magnitude <= 5.0f)
			{
				pos = spawn.transform.position + new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), 0, UnityEngine.Random.Range(-10.0f, 10.0f));
				i = 0;
			}
		}
		rot = spawn.transform.rotation;
		updateTeamRank();
		return true;
	}
	
	/// <summary>
	/// Teleports every car to its team spawn for SingleAI kick-offs. Any car not on Blue is put in
	/// the red group. Only the red group is reordered (most cones collected first, then by
	/// sessionId); the blue group keeps the order of cars. Cars whose spawn object is missing are
	/// logged and skipped.
	/// </summary>
	public bool SpawnCars()
	{
		List<NetworkRigidbody> red = new List<NetworkRigidbody>();
		List<NetworkRigidbody> blue = new List<NetworkRigidbody>();
		for (int i = 0; i < cars.Count; i++)
		{
			NetworkRigidbody car = cars[i];
			FootballTeam myTeam = car.footballTeam;
			
			if (myTeam == FootballTeam.Blue)
			{
				blue.Add(car);
			}
			else
			{
				red.Add(car);
			}
		}
		
		red.Sort(delegate(NetworkRigidbody x, NetworkRigidbody y)
		                    {
			int xScore = x.ConeCollected;
			int yScore = y.ConeCollected;
			int compare = yScore.CompareTo(xScore);
			if (compare == 0)
				return x.sessionId.CompareTo(y.sessionId);
			
			return compare;
		});
		
		for (int i = 0; i < cars.Count; i++)
		{
			NetworkRigidbody car = cars[i];
			FootballTeam myTeam = car.footballTeam;
            
			int teamIdx = 0;
			if (myTeam == FootballTeam.Blue)
			{
				teamIdx = blue.IndexOf(car);
			}
			else
			{
				teamIdx = red.IndexOf(car);
			}
	

			if(car.ai!=null)
			{

			// In each team's order, the AI car at index 1 becomes the goalkeeper; all other AI
			// cars attack.
			if (teamIdx == 1)
			{


			car.ai.behavior=AICar.AIBehaviour.GoalSaver;
			car.ai.ReplaceAll("goalKeeper");
			}
			else
			{
			car.ai.behavior=AICar.AIBehaviour.Attacker;
			car.ai.ReplaceAll("followPath");
			}
			}
			
			
			
			string spawnTeamName = string.Empty;
			if (myTeam == FootballTeam.Blue)
			{
				spawnTeamName = "BlueTeamSpawn" + (teamIdx + 1);
			}
			else
			{
				spawnTeamName = "RedTeamSpawn" + (teamIdx + 1);
			}
			
			GameObject spawn = GameObject.Find(spawnTeamName);
			if (spawn == null)
			{
				Debug.LogError(" spawn point is null");
				continue;
			}
			
			Vector3 pos = spawn.transform.position;
			Quaternion rot = spawn.transform.rotation;
			
			
			
			
			car.Teleport(pos, rot);
		}
		updateTeamRank();
		return true;
	}

	/// <summary>
	/// Refreshes both team boards from the cars list in SingleAI. A board with no cars is hidden.
	/// While the game is paused, a board is still refreshed but not switched on.
	/// </summary>
	public void RefreshRankBoardsSingleAIMode(RankBoard rankBoardRed, RankBoard rankBoardBlue)
	{
		List<NetworkRigidbody> playerInRed = new List<NetworkRigidbody>();
		List<NetworkRigidbody> playerInBlue = new List<NetworkRigidbody>();
		List<NetworkRigidbody> playerNoTeam = new List<NetworkRigidbody>();
		foreach (NetworkRigidbody car in cars)
		{
			if (car)
			{
				if (car.footballTeam == FootballTeam.Blue)
					playerInBlue.Add(car);
				else if (car.footballTeam == FootballTeam.Red)
					playerInRed.Add(car);
				else
					playerNoTeam.Add(car);
			}
		}
		
		string redName = "Red Team";
		string blueName = "Blue Team";
		int blueScore = 0;
		int redScore = 0;
		if (room.customProperties.ContainsKey("BlueTeamScore"))
		{
			blueScore = (int)room.customProperties["BlueTeamScore"];
		}
		if (room.customProperties.ContainsKey("RedTeamScore"))
		{
			redScore = (int)room.customProperties["RedTeamScore"];
		}
		
		if (playerInRed != null && playerInRed.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankBoardRed.gameObject.SetActive(true);
			rankBoardRed.GetComponent<RankBoard>().RefreshBoardWithTeam(redName, playerInRed, redScore);
		}
		else
		{
			rankBoardRed.gameObject.SetActive(false);
		}
		
		if (playerInBlue != null && playerInBlue.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankBoardBlue.gameObject.SetActive(true);
			rankBoardBlue.GetComponent<RankBoard>().RefreshBoardWithTeam(blueName, playerInBlue, blueScore);
		}
		else
		{
			rankBoardBlue.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same board refresh as above, built from Photon players by their FootballTeam property
	/// instead of from cars.
	/// </summary>
	public void RefreshRankBoards(RankBoard rankBoardRed, RankBoard rankBoardBlue)
	{
		List<PhotonPlayer> playerInRed = new List<PhotonPlayer>();
		List<PhotonPlayer> playerInBlue = new List<PhotonPlayer>();
		List<PhotonPlayer> playerNoTeam = new List<PhotonPlayer>();
		bool svRL = false;
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.customProperties.ContainsKey("FootballTeam"))
			{
				
				FootballTeam team = (FootballTeam)(int)player.customProperties["FootballTeam"];
				if (team == FootballTeam.Red)
					playerInRed.Add(player);
				else if (team == FootballTeam.Blue)
					playerInBlue.Add(player);
				else
					playerNoTeam.Add(player);
			}
		}
		string redName = "Red Team";
		string blueName = "Blue Team";
		int blueScore = 0;
		int redScore = 0;
		if (room.customProperties.ContainsKey("BlueTeamScore"))
		{
			blueScore = (int)room.customProperties["BlueTeamScore"];
		}
		if (room.customProperties.ContainsKey("RedTeamScore"))
		{
			redScore = (int)room.customProperties["RedTeamScore"];
		}
		
		if (playerInRed != null && playerInRed.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankBoardRed.gameObject.SetActive(true);
			rankBoardRed.GetComponent<RankBoard>().RefreshBoardWithTeam(redName, playerInRed, redScore);
		}
		else
		{
			rankBoardRed.gameObject.SetActive(false);
		}
		
		if (playerInBlue != null && playerInBlue.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankBoardBlue.gameObject.SetActive(true);
			rankBoardBlue.GetComponent<RankBoard>().RefreshBoardWithTeam(blueName, playerInBlue, blueScore);
		}
		else
		{
			rankBoardBlue.gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Rebuilds team assignment and the scoreboards from Photon players; SingleAI uses the
	/// car-based version instead. Each player with a team must already have a car. If one is
	/// missing, the whole refresh is dropped and retried one second later through Invoke. Otherwise
	/// it sets each car's team and flag and points the local player's goal marker at the opposing
	/// goal. It then refreshes the red board (rankObject2), the blue board (rankObject), the score
	/// card and the score display.
	/// </summary>
	public void updateTeamRank()
	{

		if (mode == Mode.SingleAI)
		{
			updateAITeamRank();
			return;
		}

		List<PhotonPlayer> playerInRed = new List<PhotonPlayer>();
		List<PhotonPlayer> playerInBlue = new List<PhotonPlayer>();
		List<PhotonPlayer> playerNoTeam = new List<PhotonPlayer>();
		bool svRL = false;

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.customProperties.ContainsKey("FootballTeam"))
			{
				NetworkRigidbody car = NetworkRigidbody.Get(player);
				if (car == null) {
					if (!svRL) {
						// svRL only stops a second Invoke within this call, because the method
						// returns right after scheduling.
						Invoke ("updateTeamRank", 1);
						svRL = true;
					}
					return;
				}

				FootballTeam team = (FootballTeam)(int)player.customProperties["FootballTeam"];
				if (team == FootballTeam.Red) {
					playerInRed.Add (player);
					if (player.isLocal) {
						// set blue goal as goal to look at
						GoalMarker.instance.targetToLookAt = FootballGameController.Instance.blueGoal.transform;
						GoalMarker.instance.ShowRedMarker ();
					}
					car.footballTeam = FootballTeam.Red;
					GoalMarker.instance.targetToFollow = myBall.transform;

				} else if (team == FootballTeam.Blue) {
					playerInBlue.Add (player);
            
					if (player.isLocal) {
						GoalMarker.instance.targetToLookAt = FootballGameController.Instance.redGoal.transform;
						GoalMarker.instance.ShowBlueMarker ();
					}
					car.footballTeam = FootballTeam.Blue;
					GoalMarker.instance.targetToFollow = myBall.transform;
            
				} else {
					playerNoTeam.Add (player);
					if (player.isLocal) {
						GoalMarker.instance.targetToLookAt = null;
						GoalMarker.instance.targetToFollow = null;
						GoalMarker.instance.Hide ();
                  
					}
					car.footballTeam = FootballTeam.None;             
				}
				car.SetFlagOut ();
			}
		}
		
		string redName = "Red Team";
		string blueName = "Blue Team";
		int blueScore = 0;
		int redScore = 0;
		
		// Missing room or missing keys leave both scores at 0.
		if(room != null)
		{
			if(room.customProperties.ContainsKey("BlueTeamScore"))
			{
				blueScore = (int)room.customProperties["BlueTeamScore"];
			}
			if(room.customProperties.ContainsKey("RedTeamScore"))
			{
				redScore = (int)room.customProperties["RedTeamScore"];
			}
		}

		if (playerInRed != null && playerInRed.Count > 0)
		{

			
			if(carMain==null || !carMain.gamePaused)
				rankObject2.gameObject.SetActive(true);
			rankObject2.GetComponent<RankBoard>().RefreshBoardWithTeam(redName, playerInRed, redScore);
		}
		else
		{
			rankObject2.gameObject.SetActive(false);
		}
		
		if (playerInBlue != null && playerInBlue.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankObject.gameObject.SetActive(true);
			rankObject.GetComponent<RankBoard>().RefreshBoardWithTeam(blueName, playerInBlue, blueScore);
		}
		else
		{
			rankObject.gameObject.SetActive(false);
		}
		

		if (ScoreCard.Instance != null)
			ScoreCard.Instance.Refresh();

		FootballGameController.Instance.UpdateScoreBoard(blueScore, redScore);
	}

	/// <summary>
	/// Car-based version of updateTeamRank for SingleAI. Unlike it, a null car entry only schedules
	/// one retry a second later and the loop carries on with the remaining cars.
	/// </summary>
	public void updateAITeamRank()
	{
		List<NetworkRigidbody> playerInRed = new List<NetworkRigidbody>();
		List<NetworkRigidbody> playerInBlue = new List<NetworkRigidbody>();
		List<NetworkRigidbody> playerNoTeam = new List<NetworkRigidbody>();
		bool svRL = false;

		foreach (NetworkRigidbody car in cars)
		{
			NetworkRigidbody rigidbody = car;
			if (rigidbody == null)
			{
				if (!svRL)
				{
					Invoke("updateTeamRank", 1);
					svRL = true;
				}
				continue;
			}

			FootballTeam team = car.footballTeam;
			if (team == FootballTeam.Red)
			{
				playerInRed.Add(car);
				if (car == rigidPlayer)
				{
					// set blue goal as goal to look at
					GoalMarker.instance.targetToLookAt = FootballGameController.Instance.blueGoal.transform;
					GoalMarker.instance.ShowRedMarker();
				}
				rigidbody.footballTeam = FootballTeam.Red;
				GoalMarker.instance.targetToFollow = myBall.transform;
			}
			else if (team == FootballTeam.Blue)
			{
				playerInBlue.Add(car);
				if (car == rigidPlayer)
				{
					GoalMarker.instance.targetToLookAt = FootballGameController.Instance.redGoal.transform;
					GoalMarker.instance.ShowBlueMarker();
				}
				rigidbody.footballTeam = FootballTeam.Blue;
				GoalMarker.instance.targetToFollow = myBall.transform;
			}
			else
			{
				playerNoTeam.Add(car);
				if (car == rigidPlayer)
				{
					GoalMarker.instance.targetToLookAt = null;
					GoalMarker.instance.targetToFollow = null;
					GoalMarker.instance.Hide();
				}
				rigidbody.footballTeam = FootballTeam.None;
			}
			rigidbody.SetFlagOut();
		}
		
		string redName = "Red Team";
		string blueName = "Blue Team";
		int blueScore = 0;
		int redScore = 0;

		if (room.customProperties.ContainsKey("BlueTeamScore"))
		{
			blueScore = (int)room.customProperties["BlueTeamScore"];
		}
		if (room.customProperties.ContainsKey("RedTeamScore"))
		{
			redScore = (int)room.customProperties["RedTeamScore"];
		}
		

		
		if (playerInRed != null && playerInRed.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankObject2.gameObject.SetActive(true);
			rankObject2.GetComponent<RankBoard>().RefreshBoardWithTeam(redName, playerInRed, redScore);
		}
		else
		{
			rankObject2.gameObject.SetActive(false);
		}
		
		if (playerInBlue != null && playerInBlue.Count > 0)
		{
			if(carMain==null || !carMain.gamePaused)
				rankObject.gameObject.SetActive(true);
			rankObject.GetComponent<RankBoard>().RefreshBoardWithTeam(blueName, playerInBlue, blueScore);
		}
		else
		{
			rankObject.gameObject.SetActive(false);
		}
		
		
		
		if (ScoreCard.Instance != null)
			ScoreCard.Instance.Refresh();

		FootballGameController.Instance.UpdateScoreBoard(blueScore, redScore);
	}

	
	/// <summary>
	/// The timer set here is counted down by the match loop.
	/// </summary>
	public void ShowStyleGuiForGoal()
	{
		Debug.Log("ShowStyleGuiForGoal");
		lastGoalScore = 4;
	}
	
	/// <summary>
	/// Called by name through Invoke from the goal coroutine, goalSlowStartAfter seconds after the
	/// goal.
	/// </summary>
	void slowMotion()
	{
		slowFor=goalSlowPeriod;	
	}
	
	private bool _preventPauseBeforeReplay;
	/// <summary>
	/// True from the end of the post-goal wait until the goal sequence finishes, covering the
	/// replay.
	/// </summary>
	public bool preventPauseBeforeReplay
	{
		get { return _preventPauseBeforeReplay; }
		private set { _preventPauseBeforeReplay = value; }
	}
	
	/// <summary>
	/// Full sequence for one goal. It yields a frame, then refuses the goal after game over or
	/// during a replay. It stops the warning and pushes the cars near the goal away. It waits until
	/// the goal effect has run, counting from the sender's network time, then plays the replay and
	/// resets the field for the mode. Clients without a local car only mark a replay as playing for
	/// the same length.
	/// </summary>
	public IEnumerator GotFootballGoal(FootballGoal goal, PhotonPlayer byPlayer, bool showStyle, int serverTime, float lastBallHitTimeDiff, int extraTimeAdded)
	{
		yield return null;
		if (isGameOver)
		{
			Debug.LogError("Got goal after game is over!!!");
			yield break;
		}
		
		if (replay != null)
		{
			Debug.LogError("Got goal while playing replay !!!!");
			yield break;
		}
		
		// Outside Multiplayer, the Director object is closed and destroyed when a goal is scored.
		if (Director.instance != null && mode != Mode.Multiplayer)
		{
			
			Director.instance.Close();
			DestroyImmediate(Director.instance.gameObject);
		}

		StopWarning();
		carIsReady = false;

		// SingleBFG gives extra clock time for each goal.
		if (mode == Mode.SingleBFG)
		{
			TimeLeft += BFGManager.Instance.AddTime;
					yield return null;
			BFGManager.Instance.HideGUI();
		}
		
		// When the scorer has no car, the local player's car is used and the team stays None.
		NetworkRigidbody byPlayerCar = NetworkRigidbody.Get(byPlayer);
		FootballTeam byTeam = FootballTeam.None;
		bool selfGoal = false;
		if (byPlayerCar == null)
		{
			byPlayerCar = rigidPlayer;
		}
		else if (byPlayer.customProperties.ContainsKey("FootballTeam"))
		{
			byTeam = (FootballTeam)(int)byPlayer.customProperties["FootballTeam"];
		}
		lastGoalTime = Time.timeSinceLevelLoad;
		// goal.Team is the team whose goal was entered, so equality means the scorer hit their own
		// goal.
		selfGoal = byTeam == goal.Team;
		Invoke("slowMotion", goalSlowStartAfter);

		StartCoroutine(goal.checkGoalStates(byPlayerCar, selfGoal, extraTimeAdded));
		
		// Cars closer to the goal than the centre spawn are pushed towards the centre, and harder
		// the closer they are. For example, with the centre 60 units away and a car at 20, the
		// change is 40 × (direction + up × 0.2) × explosionPushForce: about 40 along the direction
		// and 8 upwards for force 1. VelocityChange ignores mass, so every car gets the same
		// change at the same distance.
		Vector3 p1 = FootballGameController.Instance.CenterSpawn.transform.position - goal.transform.position;
		Vector3 dir = p1.normalized;
		float p1_length = p1.magnitude;
		for (int i = 0; i < cars.Count; i++)
		{
			if (cars[i] == null)
			{
				continue;
			}
			cars[i].pauseTransformStreamingFor = 3.0f;
			Vector3 p2 = cars[i].transform.position - goal.transform.position;
			float p2_length = p2.magnitude;
			if (p2_length < p1_length)
			{
				cars[i].rigidbody.AddForceAtPosition(((p1_length) - p2_length) * (dir + Vector3.up * explosionPushUpAmount) * explosionPushForce, cars[i].transform.position - dir, ForceMode.VelocityChange);
			}
		}
		
		// Subtracts the network delay since the sender's timestamp from the effect time. For
		// example, 10 seconds minus 0.4 gives a 9.6-second wait. The result is clamped between
		// 0.01 and the full effect time.
		float delay = (PhotonNetwork.TimeInMilliSeconds - serverTime) * 0.001f;
		float spawnAfter = Mathf.Clamp(goal.disableGoalEffectAfter - delay, 0.01f, goal.disableGoalEffectAfter);
		
		yield return new WaitForSeconds(spawnAfter);
	
		preventPauseBeforeReplay = true;
		if(SetGameMode.instance.IsGamePaused())
		{
			GuiManager.ClearGui();
			GUIManager.instance.Resume();
		}
		
		GUIManager.instance.OnReplayStarted();
		
		// Only a client with its own car plays the replay; the else branch covers the rest.
		if (rigidPlayer != null)
		{
			float loadingTime = Time.timeSinceLevelLoad;
			ResourceRequest shutterReg = Resources.LoadAsync<GameObject>("prefs/UI Root (2D) (Shutter_Replay)");
			yield return shutterReg;
			if (shutterReg.asset)
			{				
				GameObject shutterObj = (GameObject) GameObject.Instantiate(shutterReg.asset);
				ReplayShutterAnimationEvent replayShutter = shutterObj.GetComponent<ReplayShutterAnimationEvent>();
				replayShutter.Init(goal, byTeam);
				while(!replayCamera.camera.enabled)
					yield return null;
			}
			
			// Time spent loading the shutter is measured because the replay window is counted back
			// from now.
			loadingTime = Time.timeSinceLevelLoad - loadingTime;
			// Adds 2 seconds to the time between the last touch and the goal, within 4 to 10
			// seconds. A hit 1.5 s before the goal gives 4, and a hit 7 s before gives 9.
			replayTimeBeforeGoal = Mathf.Clamp(lastBallHitTimeDiff + 2.0f, replayTimeBeforeGoalMin, replayTimeBeforeGoalMax);

			// The goal happened spawnAfter + loadingTime ago. For example, now 120, spawnAfter
			// 9.6, loading 0.2, before 4 and after 2 put the goal at 110.2 and the window at 106.2
			// to 112.2. That window is still inside the 20 seconds of states the log keeps.
			float startTime = Time.timeSinceLevelLoad - spawnAfter - loadingTime - replayTimeBeforeGoal;
			float endTime = Time.timeSinceLevelLoad - spawnAfter - loadingTime + replayTimeAfterGoal;
			float hitTime = Time.timeSinceLevelLoad - spawnAfter - loadingTime - lastBallHitTimeDiff;
			
			// byPlayerCar cannot be null here because it fell back to rigidPlayer, and this branch
			// requires rigidPlayer to exist.
			yield return StartCoroutine(Replay(startTime, endTime, hitTime, byPlayerCar.sessionId));

			// After the replay, SingleBFG recentres the ball and the player car; SingleAI frees
			// the ball and respawns every car; other modes only free the ball.
			if (mode == Mode.SingleBFG)
			{
				myBall.transform.position = FootballGameController.Instance.CenterSpawn.position;
				myBall.rigidbody.velocity = Vector3.zero;
				myBall.rigidbody.angularVelocity = Vector3.zero;

				Vector3 pos;
				Quaternion rot;
				if (GetFootballCarPos(out pos, out rot))
				{
					rigidPlayer.Teleport(pos, rot);
				}
				goal._ShowGo();
				BFGManager.Instance.FireGuns();
			}
			else if (mode == Mode.SingleAI)
			{
	
				if(BFGManager.Instance)
						BFGManager.Instance.HideGUI();
				
				goal.unfreez_ball();
				SpawnCars();
			}
			else
			{
						if(BFGManager.Instance)
						BFGManager.Instance.HideGUI();

				goal.unfreez_ball();
				
			}
			if (showStyle)
			{
				ShowStyleGuiForGoal();
			}
			// Re-enables the low-time warning and clears the ball hits recorded for this goal.
			carIsReady = true;
			NetworkBall.ClearHits();
			
		}
		else
		{
			// The clock and the slow-motion code pause on this flag, so these clients still sit
			// out the replay time.
			isReplayPlaying = true;
			yield return new WaitForSeconds(replayTimeBeforeGoal + replayTimeAfterGoal);
			isReplayPlaying = false;
			Time.fixedDeltaTime = originalFixedTime;
			
		}
		preventPauseBeforeReplay = false;
	}
	
	public void OnShutterAnimationEvent()
	{
	}
	
	
	/// <summary>
	/// In Multiplayer the master client writes its own team directly. The RPC goes to everyone
	/// else, and there the master writes the sender's team, so a non-master's choice is applied by
	/// the master. Other modes write it locally.
	/// </summary>
	public void SetMyTeam(FootballTeam team){

		if (mode == Mode.Multiplayer)
		{

			if (PhotonNetwork.isMasterClient)
			{
				setTeam(PhotonNetwork.player, team);
			}

			photonView.RPC("setPlayerTeamForOthersRPC", PhotonTargets.Others,PhotonNetwork.player, (int)team );

		}
		else
		{
			setTeam(PhotonNetwork.player, team);
		}
	}

	[PunRPC]
	void setPlayerTeamForOthersRPC(PhotonPlayer player, int _team){

		// Only the master writes team properties, which keeps the three-per-team check in one
		// place.
		if(PhotonNetwork.isMasterClient)
		{
			setTeam (player, (FootballTeam)_team);
		}

		NetworkRigidbody rigid = NetworkRigidbody.Get(player);
		if(rigid)
		{
			UITextureDynamic playerTeam = utiles.findChildByName<UITextureDynamic> (rigid.transform,"ppteam",false);
			if(playerTeam!=null)
			{
				// A team value of 1 selects the red texture; any other value selects the blue one.
				string carTeam = (_team==1)?"Red_team":"Blue_team";
				playerTeam.File = "TurboBall/" + carTeam;
				CarLOD carLod =gameObject.GetComponent<CarLOD>();
				if(carLod!=null)
				{
					carLod.playerTeam = playerTeam;
					
				}
			}
		}
	}

	
	/// <summary>
	/// Counts players by their FootballTeam property. Players tagged with any other team are logged
	/// and not counted.
	/// </summary>
	public void GetTeamCount(out int blueCount, out int redCount)
	{
		blueCount = 0;
		redCount = 0;
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			PhotonPlayer photonPlayer = PhotonNetwork.playerList[i];
			if (photonPlayer.customProperties.ContainsKey("FootballTeam"))
			{
				FootballTeam team = (FootballTeam)(int)photonPlayer.customProperties["FootballTeam"];
				if (team == FootballTeam.Blue)
					blueCount++;
				else if (team == FootballTeam.Red)
					redCount++;
				else
					Debug.LogError("??????");
			}
		}
	}
	
	/// <summary>
	/// Gives a player a team and resets their score to 0 unless that team already has 3 members.
	/// For example, with Blue at 3 the call is logged and the player's properties stay as they
	/// were.
	/// </summary>
	private void setTeam(PhotonPlayer player, FootballTeam team)
	{
		FootballTeam nextTeam = FootballTeam.None;
		int blueCount, redCount;
		GetTeamCount(out blueCount, out redCount);
		int curTeamCount = team == FootballTeam.Blue ? blueCount : redCount;
		
		if (curTeamCount >= 3)
		{
			Debug.LogError("Ca not join team " + team + " it is full " + curTeamCount);
			return;
		}
		
		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
		int index = PhotonNetwork.playerList.Length;
		hash["FootballTeam"] = team;
		hash["score"] = 0;
		player.SetCustomProperties(hash, null, false);
		Debug.Log("Player " + player + " joined " + team);
	}
	
	/// <summary>
	/// Reads both scores from the room, then reports 0 for any team that currently has no players.
	/// </summary>
	public void calculateTeamScores(out int redScore, out int blueScore)
	{
		blueScore = 0;
		redScore = 0;
		if (room == null)
		{
			Debug.LogError("Room is null");
			return;
		}
		
		if (room.customProperties.ContainsKey("BlueTeamScore"))
		{
			blueScore = (int)room.customProperties["BlueTeamScore"];
		}
		if (room.customProperties.ContainsKey("RedTeamScore"))
		{
			redScore = (int)room.customProperties["RedTeamScore"];
		}
		
		bool foundBlue = false;
		bool foundRed = false;
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			PhotonPlayer photonPlayer = PhotonNetwork.playerList[i];
			if (photonPlayer.customProperties.ContainsKey("FootballTeam"))
			{
				FootballTeam team = (FootballTeam)(int)photonPlayer.customProperties["FootballTeam"];
				if (team == FootballTeam.Blue)
					foundBlue = true;
				else if (team == FootballTeam.Red)
					foundRed = true;
			}
		}
		
		if (!foundBlue)
			blueScore = 0;
		if (!foundRed)
			redScore = 0;
	}
	
	/// <summary>
	/// The box runs from MinObj to MaxObj. Clamp keeps the boundary values, while the IsInside
	/// checks use strict comparisons, so a point exactly on a face counts as outside.
	/// </summary>
	public Vector3 Clamp(Vector3 pos)
	{
		Vector3 a = pos;
		a.x = Mathf.Clamp(a.x, MinObj.transform.position.x, MaxObj.transform.position.x);
		a.y = Mathf.Clamp(a.y, MinObj.transform.position.y, MaxObj.transform.position.y);
		a.z = Mathf.Clamp(a.z, MinObj.transform.position.z, MaxObj.transform.position.z);
		return a;
	}
	
	public bool IsInsideX(Vector3 p)
	{
		return p.x > MinObj.transform.position.x && p.x < MaxObj.transform.position.x;
	}
	
	public bool IsInsideY(Vector3 p)
	{
		return p.y > MinObj.transform.position.y && p.y < MaxObj.transform.position.y;
	}
	
	public bool IsInsideZ(Vector3 p)
	{
		return p.z > MinObj.transform.position.z && p.z < MaxObj.transform.position.z;
	}
	
	public bool IsInside(Vector3 p)
	{
		bool a = p.x > MinObj.transform.position.x && p.x < MaxObj.transform.position.x;
		bool b = p.y > MinObj.transform.position.y && p.y < MaxObj.transform.position.y;
		bool c = p.z > MinObj.transform.position.z && p.z < MaxObj.transform.position.z;
		return a && b && c;
	}

	private bool statsRegistered = false;

	/// <summary>
	/// Saves this match's boost, smoke and effect use to PlayerPrefs and finishes the session
	/// upload. It runs once per timer reset, only in SingleAI and only while the component is
	/// enabled.
	/// </summary>
	public void RegisterStats()
	{
		if (!base.enabled || statsRegistered) return;
		if (mode != Mode.SingleAI) return;
		Debug.Log ("================== stat registered =================== ");
		RelayGUIInput input = GetComponent<RelayGUIInput>();
		int NosInTank = PlayerPrefsWrapper.GetInt("NOS");
		int ConsumedNos = PlayerPrefsWrapper.GetInt("ConsumedNos");
		// Boost use is capped at the amount owned. With NOS 10, ConsumedNos 7 and 5 used this
		// match, the stored value becomes 10, not 12.
		int remainingNos = ConsumedNos + input.consumedNos;
		if (remainingNos <= NosInTank)
		{
			PlayerPrefsWrapper.SetInt("ConsumedNos", remainingNos);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("ConsumedNos", NosInTank);
		}
		// Smoke and effect totals are written only when they stay within the amount owned;
		// otherwise they are left unchanged.
		int SmokeInTank = PlayerPrefsWrapper.GetInt("SMOKE");
		int ConsumedSmoke = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
		int remainingSmoke = ConsumedSmoke + input.consumedSmoke;
		if (remainingSmoke <= SmokeInTank)
		{
			PlayerPrefsWrapper.SetInt("ConsumedSmoke", remainingSmoke);
		}

		int EffectInTank = PlayerPrefsWrapper.GetInt("EFFECT");
		int ConsumedEffect = PlayerPrefsWrapper.GetInt("ConsumedEffect");
		int remainingEffect = ConsumedEffect + input.consumedEffect;
		if (remainingEffect <= EffectInTank)
		{
			PlayerPrefsWrapper.SetInt("ConsumedEffect", remainingEffect);
		}
		int donutScore = detectDonut.getFinalScore();
		float wheeliee = wheelieTime.getFinalScore();
		float airTimee = airTime.getFinalScore();
		statsRegistered = true;
		GameData.SessionFinished ();
		GameData.Upload(null, null);
	}
	
	private string[] ai_names = new string[]{"Falcon X89", "Wingman", "Turbo Guy", "Pixel Baller", "Crazy Striker", "Predator"};
	internal string lastGoalerName=string.Empty;
	internal string lastGoalerId=string.Empty;
	internal string lastRedGoalerName=string.Empty;
	internal string lastBlueGoalerName=string.Empty;

	/// <summary>
	/// Picks AI names without repeats. Once the list is empty, Random.Range(0, 0) returns 0,
	/// indexing the empty list throws, and the catch leaves the name as "AI".
	/// </summary>
	string getRandomName()
	{
		string ai_name = "AI";
		try
		{
			if (ai_names_list == null)
			{
				ai_names_list = new List<string>(ai_names);
			}

			int index = UnityEngine.Random.Range(0, ai_names_list.Count);
			ai_name = ai_names_list[index];
			ai_names_list.Remove(ai_name);
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}

		
		return ai_name;
	}

	/// <summary>
	/// Waits until mode is set. Only SingleAI gets set up here: player car and ball, controls,
	/// three AI cars, kick-off spawns, and then the one-second match clock.
	/// </summary>
	IEnumerator startLogic()
	{
		while(mode==Mode.None)
		{
			yield return null;
		}
		
		if(mode==Mode.SingleAI)
		{
			ChatManager.showChat=false;
			ChatManager.enableChat=false;
			
			// Resets any time scale left by a previous scene or slow motion before play begins.
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = originalFixedTime;
			if (spawnPosition == null)
			{
				GameObject go = GameObject.Find("carSpawnPoint");
				if (go)
				{
					spawnPosition = go.transform;
				}
			}
			
			InitCar();
			CarMain carMain = (CarMain) GetComponent("CarMain");
			// Waits until the car creation has assigned playerCar, since the rest of the setup
			// uses it.
			while (playerCar == null)
				yield return null;
			CarControl currentCarControl = playerCar.GetComponent<CarControl>();
			// CarMain must already have a slot 0 to receive the new car.
			carMain.Cars[0] = currentCarControl;
			
	
			carMain.DisableCar(carMain.Cars[0]);
			carMain.SelectCar(carMain.Cars[0]);
			
			if(rInput==null){
				rInput=	GetComponent<RelayGUIInput>();
			}
			rInput.callStart();
			
			// The axle and siren buttons are shown only when the player car has the matching
			// component.
			if(axleSupport==null)
			axleSupport = playerCar.GetComponent<AxleSupport>();
			if(axleSupport!=null)
			{
				if(RelayGUIInput.instance!=null)
				{
					RelayGUIInput.instance.axleButton.SetActive(true);
						RelayGUIInput.instance.ToggleAxle();
				}
				
			}
			else
			{
				if(RelayGUIInput.instance!=null)
				{
					RelayGUIInput.instance.axleButton.SetActive(false);
				}
			}

			if(policeSiren== null)
				policeSiren = playerCar.GetComponent<PoliceSiren>();

			if(policeSiren!=null)
			{
				if(RelayGUIInput.instance!=null)
					RelayGUIInput.instance.sirenButton.SetActive(true);
			}else
			{
				if(RelayGUIInput.instance!=null)
					RelayGUIInput.instance.sirenButton.SetActive(false);
			}

			string levelScoreString = Application.loadedLevelName + "_Score";
			float prevScore = PlayerPrefsWrapper.GetFloat(levelScoreString, 0);

			// A camera with LookAtTheTarget runs the fly-by; otherwise AI mode starts at once.
			LookAtTheTarget smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
			if (smLookAt != null)
			{
				InitCameraFlyBy();
			}
			else
			{
				StartCoroutine(StartAIMode());
			}

			GameData.SessionStarted(this.mode, SessionV0.GameDifficulty.None, null);
			// Unsubscribed again in OnDestroy.
			GameData.Current.OnAddXP += onXPAdded;

			rInput.effectsButton.gameObject.SetActive(false);
			if(GoalMarker.instance != null)
				GoalMarker.instance.Hide();
			string[] aiCars = new string[] { "Jetfire", "Lunchbox", "SpeedBack" };

			string ai_name = getRandomName();
			string aiCar = aiCars[UnityEngine.Random.Range(0, aiCars.Length)];
			string customization = TextureProjectorSnapshot.LoadRandom(aiCar);
			LastCreatedCarId++;

			// Local-only players with fixed ids separate from the human player's 100. Two AI cars
			// join Blue and one joins Red, so with the human on Red the sides are two against two.
			PhotonPlayer ai1 = new PhotonPlayer(true, 101, ai_name);
			ai1.customProperties["score"] = 0;
			ai1.customProperties["stats_score"] = 0;
			ai1.customProperties["FootballTeam"] = FootballTeam.Blue;
			CreateCar(ai1, LastCreatedCarId, false, ai_name, "UAE", 0, "AIcars/" + aiCar, Vector3.forward * 15, Quaternion.identity,string.Empty,string.Empty, string.Empty,"Blue",string.Empty,string.Empty, customization);
			LastCreatedCarId++;

			ai_name = getRandomName();
		    aiCar = aiCars[UnityEngine.Random.Range(0, aiCars.Length)];
			customization = TextureProjectorSnapshot.LoadRandom(aiCar);
			PhotonPlayer ai2 = new PhotonPlayer(true, 102, ai_name);
			ai2.customProperties["score"] = 0;
			ai2.customProperties["stats_score"] = 0;
			ai2.customProperties["FootballTeam"] = FootballTeam.Blue;
			CreateCar(ai2, LastCreatedCarId, false, ai_name, "UAE", 0, "AIcars/" + aiCar, -Vector3.forward * 15, Quaternion.identity,string.Empty,string.Empty, string.Empty ,"Blue",string.Empty,string.Empty, customization);

			ai_name = getRandomName();
			LastCreatedCarId++;
			aiCar = aiCars[UnityEngine.Random.Range(0, aiCars.Length)];
			customization = TextureProjectorSnapshot.LoadRandom(aiCar);
			PhotonPlayer ai3 = new PhotonPlayer(true, 104, ai_name);
			ai3.customProperties["score"] = 0;
			ai3.customProperties["stats_score"] = 0;
			ai3.customProperties["FootballTeam"] = FootballTeam.Red;
			CreateCar(ai3, LastCreatedCarId, false, ai_name, "UAE", 0, "AIcars/" + aiCar,-Vector3.forward * 15, Quaternion.identity,string.Empty,string.Empty, string.Empty,"Red",string.Empty,string.Empty, customization);

			// Waits for the human car plus the three AI cars before placing them.
			while (cars.Count < 4)
			{
				yield return null;
			}

			SpawnCars();

			// Set elsewhere once the match is allowed to start.
			while (!started)
			{
				yield return null;
			}
		   	while (true)
			{
				

				if (!goCounterDone)
				{
					yield return null;
				}
				
				// A tick fires when at least one second has passed since lastTime. Each tick sets
				// lastTime to the current time, so there is about one tick per second.
				float currentTime = Time.time;
				float elapsedTime = currentTime - lastTime;
				
				this.totalTime = Time.time - startTime;
				if (elapsedTime >= 1)
				{
					// The clock pauses during a replay and until offTime after the last goal. For
					// example, with 4 seconds before and 2 after, it resumes 7 seconds after the
					// goal.
					float offTime = this.replayTimeBeforeGoal + this.replayTimeAfterGoal + 1;
					if (!IsReplayPlaying && Time.timeSinceLevelLoad - lastGoalTime > offTime)
					{
						this.TimeLeft--;
					}

					// Reaching zero ends the match and this coroutine.
					if (this.TimeLeft <= 0)
					{
						showGameOver();
						yield break;
					}

					// For example, 75 seconds shows as 1:15; the label text turns red at 15
					// seconds or less.
					int minutes = (int)TimeLeft / 60;
					int seconds = (int)TimeLeft % 60;
					int fraction = (int)(TimeLeft * 100) % 100;
					
					string colorCode = "[FFFFFF]";
					if (TimeLeft <= 15)
						colorCode = "[FF0000]";
					
					timeLeftLabel.text = colorCode + minutes + ":" + seconds;
					lastTime = Time.time;
					
					if (TimeLeft <= 15 && !warningStarted && carIsReady)
					{
						StartWarning();
					}

					// Half time fires once per timer reset; ResetTimer clears halfTime.
					if (TimeLeft <= DefaultTime / 2 && !halfTime)
					{
						halfTime = true;
						if(!SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.GameHalfTime))
							SoundManager.Instance.AddToQueue(SoundManager.Instance.GameHalfTime); 
					}
				}
				
				// Counted down every frame, not once per tick.
				if (lastGoalScore > 0)
				{
					lastGoalScore -= Time.deltaTime;
				}
				
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Creates the human player's ball and car for SingleAI. The ball is created first, as this
	/// client's own.
	/// </summary>
	private void InitCar()
	{
		string playerName = PlayerPrefsWrapper.GetString("playerName", "Player");
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
		string car_body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
		string meshes = PlayerPrefsWrapper.GetString (car_body_model+"_projector");
	
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		// Putting the local player on Red first lets GetFootballCarPos pick a red spawn. If that
		// fails, spawnPosition, taken from carSpawnPoint, must be set.
		PhotonNetwork.player.customProperties["FootballTeam"] = FootballTeam.Red;
		if (!GetFootballCarPos(out pos, out rot))
		{
			pos = spawnPosition.position;
			rot = spawnPosition.rotation;
		}
		
		PhotonPlayer player = new PhotonPlayer(true, 100, playerName);
		player.customProperties["score"] = 0;
		player.customProperties["stats_score"] = 0;
		player.customProperties["FootballTeam"] = FootballTeam.Red;

		LastCreatedBallId++;
		CreateBall(player,LastCreatedBallId, true, 2);
		
		LastCreatedCarId++;
		CreateCar(player, LastCreatedCarId, true, playerName,string.Empty, 0, current_body_model, pos, rot, string.Empty, string.Empty, string.Empty ,"Red",string.Empty,string.Empty, meshes);
	}

	/// <summary>
	/// Hands the player car to the scene's fly-by driver. Without one it returns silently, and
	/// startLogic does not then start StartAIMode.
	/// </summary>
	private void InitCameraFlyBy()
	{
		PlayMakerProxy playMakerProxy = GameObject.FindObjectOfType<PlayMakerProxy>();
		
		if (playMakerProxy == null) return;

		playMakerProxy.isFreemode = true;
		playMakerProxy.storePlayerCar = playerCar;
		CarAnimations ca = playerCar.GetComponentInChildren<CarAnimations>();
		if (ca != null)
		{
			playMakerProxy.AnimationObject = ca.gameObject;
		}
		playMakerProxy.StartFlyBy();
		
		
	}
	/// <summary>
	/// Shows the team score panel in its multi layout, waits for the player's car, and then starts
	/// the clock with ResetTimer.
	/// </summary>
	public IEnumerator StartAIMode()
	{

		if (teamScoreObject) {
			teamScoreObject.gameObject.SetActive (true);
			utiles.enableChildrenByName (teamScoreObject.transform, true, "Panel-multi");
			utiles.enableChildrenByName (teamScoreObject.transform, false, "Panel-solo");
		}

		while (rigidPlayer == null)
			yield return null;
		
		
		ResetTimer();
	}
	
	
	public TimedObject styleGui;
	
	/// <summary>
	/// data must be a boxed int. Restarting the hide coroutine by name means repeated XP gains keep
	/// the animation up until 1.5 seconds after the last one.
	/// </summary>
	void onXPAdded(object sender,object data)
	{
		Debug.Log("========================= add xp "+((int)data));
		GUIManager gm = GameObject.FindObjectOfType<GUIManager>();
		if(gm==null){
			Debug.LogError("GUIManager is null");
			return;
		}
		if(gm.xpAnimation == null){
			Debug.LogError("XpAnimation is null");
			return;
		}
		gm.xpAnimation.SetActive(true);
		StopCoroutine("disableXpAnimation");
		StartCoroutine("disableXpAnimation",gm);
		
		UILabel xplbl = utiles.findChildByName<UILabel> (gm.xpAnimation,"Xpcount",false);
		if (xplbl!=null)
		{
			xplbl.text = ((int)data).ToString()+"XP";
		}
		
	}
	
	IEnumerator disableXpAnimation(GUIManager gm)
	{
		yield return new WaitForSeconds(1.5f);
		gm.xpAnimation.SetActive(false);
	}


	
	/// <summary>
	/// Restores the match to its start state: full clock, hidden game-over controls, cleared
	/// warning and half-time flags, stats not yet registered, and isGameOver false, which is also
	/// passed to the input handler.
	/// </summary>
	public void ResetTimer()
	{
		if (!base.enabled) return;
		TimeLeft = (int)DefaultTime;
		gameOverWindow.SetActiveRecursively(false);

		statsRegistered = false;
		int minutes = (int)TimeLeft / 60;
		int seconds = (int)TimeLeft % 60;
		int fraction = (int)(TimeLeft * 100) % 100;

		StopWarning();
		timeLeftLabel.transform.parent.animation.Stop();
		carIsReady = true;
		halfTime = false;
		string colorCode = "[FFFFFF]";
		if (TimeLeft <= 15)
			colorCode = "[FF0000]";
		timeLeftLabel.text = colorCode + minutes + ":" + seconds;
		timeLeftLabel.gameObject.SetActiveRecursively(true);
		timeIcon.SetActive(false);
		
		totalTime = 0;
		int totaltotalMinutes = (int)totalTime / 60;
		int totaltotalSeconds = (int)totalTime % 60;
		int totaltotalFraction = (int)(totalTime * 100) % 100;
		totalTimeLabel.text = totaltotalMinutes + ":" + totaltotalSeconds;
		totalTimeLabel.gameObject.SetActiveRecursively(false);
		continueButton.gameObject.SetActiveRecursively(false);
		if (restartButton)
			restartButton.gameObject.SetActiveRecursively(false);
		if (exitButton)
			exitButton.gameObject.SetActiveRecursively(false);
		if(freeNosButton)
			freeNosButton.gameObject.SetActiveRecursively(false);

		isGameOver = false;

		if(rInput==null){
			rInput=	GetComponent<RelayGUIInput>();
		}
		rInput.isGameOver=isGameOver;
	
	}
	
	/// <summary>
	/// Loops this object's audio, plays the clock animation, and starts the end-time sound unless
	/// it is already playing.
	/// </summary>
	public void StartWarning()
	{
		warningStarted = true;
		
		if (audio != null)
		{
			audio.loop = true;
			audio.Play();
			
		}
		timeLeftLabel.transform.parent.animation.Play();
		if (!SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.GameEndTime))
			SoundManager.Instance.Play(SoundManager.Instance.GameEndTime);
	}
	
	/// <summary>
	/// Uses this object's AudioSource without a null check, so the component must be present.
	/// </summary>
	public void StopWarning()
	{
		warningStarted = false;
		audio.Stop();
		timeLeftLabel.transform.parent.animation.Stop();
	}
	
	/// <summary>
	/// Only SingleFree and SingleBFG have a score label; other modes ignore the call.
	/// </summary>
	public void SetScore(int score)
	{
		if (mode == Mode.SingleFree)
		{
			InitializeFreeMode.instance.ScoreLabel.text = score.ToString();
		}
		else
			if (mode == Mode.SingleBFG)
			{
				InitializeTimeTrialMode.instance.ScoreLabel.text = score.ToString();
			}
		
	}
	
	
	/// <summary>
	/// Ends the match. Setting isGameOver also makes any replay copy destroy itself in its next
	/// Update. It hides the game GUI, shows the game-over window and buttons, registers stats for
	/// the local player's own car, stops any screen recording in progress, and hides and freezes
	/// the ball.
	/// </summary>
	private void showGameOver()
	{
		if (Director.instance != null)
		{
			Director.instance.Close();
			Destroy(Director.instance);
		}
		
		isGameOver = true;
		audio.Stop();
		timeLeftLabel.transform.parent.animation.Stop();
		if(rInput==null){
			rInput=	GetComponent<RelayGUIInput>();
		}
		rInput.isGameOver=isGameOver;
		GUIManager gm = GameObject.FindObjectOfType<GUIManager>();
		if(gm)
			gm.showGUI(false);
				
		PlayMakerProxy playmakerProxy = GameObject.FindObjectOfType<PlayMakerProxy>();
		if (playmakerProxy != null)
		{
			playmakerProxy.enabled = false;
		}
		
		if (gameOverWindow != null)
		{
			gameOverWindow.SetActiveRecursively(true);
		}
		
		GameObject go = GameObject.Find("ScoreCardButton");
		if (go)
			go.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		timeIcon.SetActive(false);

		if (FootballGameController.Instance != null)
		{
			int redScore, blueScore;
			calculateTeamScores(out redScore, out blueScore);

			FootballTeam team = FootballTeam.None;

			if (PhotonNetwork.player.customProperties.ContainsKey ("FootballTeam")) {
				team = (FootballTeam)(int)PhotonNetwork.player.customProperties ["FootballTeam"];
			}
		}

		if (rigidPlayer != null && rigidPlayer.IsPlayer && rigidPlayer.IsMine){
			RegisterStats();
		}
		if (restartButton)
			restartButton.gameObject.SetActiveRecursively(true);
		if (exitButton)
			exitButton.gameObject.SetActiveRecursively(true);
		if(freeNosButton)
			freeNosButton.gameObject.SetActiveRecursively(true);
		
		{
			int score = 0;
			if (PhotonNetwork.player.customProperties.ContainsKey("score"))
				score = (int)PhotonNetwork.player.customProperties["score"];

			int totalScore = PlayerPrefsWrapper.GetInt("ConeMultiCount", 0);
			totalScore += score;
		}
		Debug.Log("Game Over!");
		
		
		if (EveryplayManager.EnableEveryplay && Everyplay.IsRecording())
		{
			EveryplayManager.StopRecord();
		}
		if (EveryplayManager.Instance != null)
		{
			EveryplayManager.Instance.gameObject.SetActive(false);
		}


		if (myBall != null)
		{
			myBall.SetVisible(false);
			myBall.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}
	
	/// <summary>
	/// SingleAI only; reloads the current level from scratch.
	/// </summary>
	public void sendRestartGameRPC()
	{
		if (mode != Mode.SingleAI) return;
		
		
		ProgressLoadingLevel.loadLevel(Application.loadedLevelName, false);
	}
	#region Football
	
	/// <summary>
	/// Entry point when the ball enters a goal. It needs a recorded last ball hit, and in
	/// Multiplayer only the master client handles it. Scores are reloaded from the room first, so
	/// the master's count starts from the synchronized values; then the team opposite goal.Team
	/// gets the point. For example, a goal with Team Red adds one to Blue.
	/// </summary>
	public void GotFootballGoal(FootballGoal goal)
	{
		if (NetworkBall.lastBallHitted == null)
		{
			Debug.LogError("last hit ball is null");
			return;
		}
		
		if (mode == Mode.Multiplayer && !PhotonNetwork.isMasterClient)
		{
			return;
		}
		
		if (room.customProperties.ContainsKey("BlueTeamScore"))
			FootballGameController.Instance.blueTeamScore = (int)room.customProperties["BlueTeamScore"];
		if (room.customProperties.ContainsKey("RedTeamScore"))
			FootballGameController.Instance.redTeamScore = (int)room.customProperties["RedTeamScore"];
		
		if (goal.Team == FootballTeam.Red)
		{
			FootballGameController.Instance.blueTeamScore++;
		}
		else
			if (goal.Team == FootballTeam.Blue)
			{
				FootballGameController.Instance.redTeamScore++;
			}
		
		
		// Multiplayer writes the scores to the Photon room; other modes write them into the local
		// room object.
		if (mode == Mode.Multiplayer)
		{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash["BlueTeamScore"] = FootballGameController.Instance.blueTeamScore;
			hash["RedTeamScore"] = FootballGameController.Instance.redTeamScore;
			room.SetCustomProperties(hash, null, NetworkLobby.UseWebRooms);
		}
		else
		{
			room.customProperties["BlueTeamScore"] = FootballGameController.Instance.blueTeamScore;
			room.customProperties["RedTeamScore"] = FootballGameController.Instance.redTeamScore;
		}
		
		PhotonPlayer byPlayer = null;
		// In SingleAI the scorer is the owner of the last car that touched the ball; elsewhere it
		// is the owner of the last ball hit.
		if (mode == Mode.SingleAI)
		{
			NetworkRigidbody nrb = NetworkBall.lastCarHitBall.GetComponent<NetworkRigidbody>();
			byPlayer = nrb.owner;
		}
		else
			byPlayer = NetworkBall.lastBallHitted.Owner;
		
		int score = 0;
		if (byPlayer.customProperties.ContainsKey("score"))
			score = (int)byPlayer.customProperties["score"];
		
		FootballTeam team = FootballTeam.None;
		if (byPlayer.customProperties.ContainsKey("FootballTeam"))
			team = (FootballTeam)(int)byPlayer.customProperties["FootballTeam"];
		else
			Debug.LogError("no team assigned");
		
		if (mode == Mode.Multiplayer)
		{
			//scoring to self goal punishement
			if (goal.Team != team)
			{
				// In Multiplayer a player's score grows only for goals into the other team's goal.
				score++;
			}
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash["score"] = score;
			byPlayer.SetCustomProperties(hash, null, false);
			// Seconds since the last ball hit, or 0 without one. This becomes lastBallHitTimeDiff,
			// which sizes the replay window.
			float ballHitTime = 0;
			if (lastBallHit != null)
				ballHitTime = Time.timeSinceLevelLoad - lastBallHit.Time;
			
			// Sent to all clients, this one included, with the current network time so each client
			// can account for delay.
			InitializeMultiplayerTimeTrialMode.instance.photonView.RPC("gotFootballGoalV2", PhotonTargets.All, (int)goal.Team, byPlayer, score, PhotonNetwork.TimeInMilliSeconds, ballHitTime);
		}
		else
		{
			// Outside Multiplayer, the scorer's property always goes up by one, while the last car
			// to touch the ball gains only for a goal that was not its own team's.
			score = score+1;
			
			byPlayer.customProperties["score"] = score;
			NetworkRigidbody car = lastCarHitObj;
			if (car != null && goal.Team != car.footballTeam)
			{
				car.score++;
			}
			
			float ballHitTime = 0;
			if (lastBallHit != null)
				ballHitTime = Time.timeSinceLevelLoad - lastBallHit.Time;
			
			
			InitializeMultiplayerTimeTrialMode.instance.gotFootballGoalV2((int)goal.Team, byPlayer, score, PhotonNetwork.TimeInMilliSeconds, ballHitTime);
		}
	}
	
	#endregion
	
	GameAction ReadAction(byte[] actionBytes)
	{
		return null;
	}
	/// <summary>
	/// Reads one action: an int type tag, then the body through the matching class's Read. Tags run
	/// from 0 (plain GameAction) to 13. An unknown tag throws, which aborts the whole Read.
	/// </summary>
	GameAction ReadAction(BinaryReader r)
	{
		GameAction act = null;
		int type =r.ReadInt32();
		// type==0
		if (type == 0)
		{
			
			act = new GameAction();
			act.Read(r);
			return act;
		}
		//type==1
		if (type == 1)
		{
			
			act = new BallHitAction();
			act.Read(r);
			return act;
		}
		// type==2
		if (type == 2)
		{
			
			act = new BallStateAction();
			act.Read(r);
			return act;
		}
		//type==3
		if (type == 3)
		{
			
			act = new CarStateAction();
			act.Read(r);
			return act;
		}
		//type==4
		if (type == 4)
		{
			
			act = new CreateBallAction();
			act.Read(r);
			return act;
		}
		//type==5
		if (type == 5)
		{
			
			act = new CreateCarAction();
			act.Read(r);
			return act;
		}
		//type==6
		if (type == 6)
		{
			
			act = new DeleteBallAction();
			act.Read(r);
			return act;
		}
		//type==7
		if (type == 7)
		{
			
			act = new DeleteCarAction();
			act.Read(r);
			
			return act;
		}
		//type==8
		if (type == 8)
		{
			
			
			act = new GotGoalAction();
			act.Read(r);
			return act;
		}
		//type==9
		if (type == 9)
		{
			act = new NosAction();
			act.Read(r);
			return act;
		}
		
		//type==10
		if (type == 10)
		{
			act = new ShowCountAction();
			act.Read(r);
			return act;
		}
		//type==11
		if (type == 11)
		{
			act = new NosOffAction();
			act.Read(r);
			return act;
		}
		//type==12
		if (type == 12)
		{
			act = new DriftStartAction();
			act.Read(r);
			return act;
		}
		//type==13
		if (type == 13)
		{
			act = new DriftStopAction();
			act.Read(r);
			return act;
		}
		
		throw new Exception("not able to read type " + type);
	}

	



	/// <summary>
	/// Serializes the session. The header is six 4-byte values (format 0, last hit car id, last hit
	/// time, goal team, scorer team, record count), 24 bytes in all, with 0 and 0.0 written when
	/// there is no hit. The executedActions records follow, then the pending actions.
	/// </summary>
	byte[] Write()
	{
		MemoryStream to = new MemoryStream();
		
		BinaryWriter w = new BinaryWriter(to);
		int replay = 0;
		w.Write(replay);
		if (lastBallHit != null)
		{
			w.Write(lastBallHit.CarId);
			w.Write(lastBallHit.Time);
		}
		else
		{
			w.Write(0);
			w.Write((float)0);
		}
		w.Write((int)this.lastGoal);
		w.Write((int)this.lastGoalerTeam);
		// The count covers both lists, so Read gets every record back in one list.
		int count = executedActions.Count + actions.Count;
		w.Write(count);
		for (int i = 0; i < executedActions.Count; i++)
		{
			executedActions[i].Write(w);
		}
		LinkedListNode<GameAction> cur = actions.First;
		while (cur != null)
		{
			GameAction act = cur.Value;
			cur.Value.Write(w);
			cur = cur.Next;
		}
		
		return to.ToArray();
	}
	
	/// <summary>
	/// Loads a stream written by Write into this session's action list. The hit id and time are
	/// read but not kept, and executed and pending records all end up in actions.
	/// </summary>
	void Read(byte[] sessionData)
	{
		MemoryStream from = new MemoryStream(sessionData);
		BinaryReader r = new BinaryReader(from);
		int replay = r.ReadInt32();
		int id = r.ReadInt32();
		float time = r.ReadSingle();
		this.lastGoal = (FootballTeam)r.ReadInt32();
		this.lastGoalerTeam = (FootballTeam)r.ReadInt32();
		
		
		int c = r.ReadInt32();
		
		for (int i = 0; i < c; i++)
		{
			GameAction act = ReadAction(r);
			actions.AddLast(act);
		}
	}
	
	/// <summary>
	/// Pattern shared by the event methods below: stamp the action with timeSinceLevelLoad, apply
	/// it now, and append it so a replay window that includes this moment plays it too.
	/// </summary>
	public void GotGoal(FootballTeam team, int carId)
	{
		var act = new GotGoalAction() { Time = Time.timeSinceLevelLoad, CarId = carId, Team = team };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}
	
	/// <summary>
	/// Creates a ball through its action and logs it; creation actions stay in the log so GetReplay
	/// can find them later.
	/// </summary>
	public void CreateBall(PhotonPlayer owner, int userId, bool mine,int viewID)
	{
		CreateBallAction act = new CreateBallAction() { Time = Time.timeSinceLevelLoad, Owner = owner, BallId = userId, Mine = mine ,ViewId = viewID};
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
		act.Dump();
	}

	/// <summary>
	/// Returns the action so callers can wait for its CreatedCarRigid, as InstantiateRpc does.
	/// </summary>
	public CreateCarAction CreateCar(PhotonPlayer owner, int carId, bool mine, string name, string country, int viewID, string prefabName, Vector3 pos, Quaternion rot, string np_area, string np_code, string np_number, string flag_t, string selectedCar, string playerImage, string customization)
	{
		CreateCarAction act = new CreateCarAction() { Time = Time.timeSinceLevelLoad, Owner = owner, CarId = carId, Mine = mine, Name = name, Country = country, ViewId = viewID, PrefabName = prefabName, Position = pos, Rotation = rot,Plate_Area = np_area, Plate_Code = np_code, Plate_Number = np_number, Flag_Texture = flag_t, SelectedCar = selectedCar, PlayerImage = playerImage  , Customization = customization};
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
		act.Dump();
		return act;
	}
	
	public void DeleteBall(int ballId)
	{
		var act = new DeleteBallAction() { Time = Time.timeSinceLevelLoad, BallId = ballId };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}
	
	public void DeleteCar(int carId)
	{
		var act = new DeleteCarAction() { Time = Time.timeSinceLevelLoad, CarId = carId };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}
	
	/// <summary>
	/// Logs a ball touch with the car and its velocity.
	/// </summary>
	public void BallHit(int carId, Vector3 vel)
	{
		BallHitAction act = new BallHitAction() { CarId = carId, Vel = vel, Time = Time.timeSinceLevelLoad };
		
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}


	/// <summary>
	/// Drift start and stop are logged as separate timestamped actions so replays show the same
	/// spans.
	/// </summary>
	public void _DriftOn(int CarId)
	{
		var act = new DriftStartAction()
		{
			Time = Time.timeSinceLevelLoad,
			CarId = CarId
		};
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}

	public void _DriftOff(int CarId)
	{
		var act = new DriftStopAction()
		{
			Time = Time.timeSinceLevelLoad,
			CarId = CarId
		};
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}



	List<GameAction> toApplyOnFixedUpdate = new List<GameAction>();
	
	internal bool warningStarted = false;

	/// <summary>
	/// Logs a jump with the force and torque vectors the caller passes in.
	/// </summary>
	public void Jump(int CarId, Vector3 jumpVector, Vector3 torqueVector)
	{
		var act = new JumpAction()
		{
			Time = Time.timeSinceLevelLoad,
			CarId = CarId,
			JumpVector = jumpVector,
			TorqueVector = torqueVector
		};
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}

	/// <summary>
	/// Logs the boost start. If the boosting car is the local player's, it also starts timing the
	/// boost for the achievement totals in NosOff.
	/// </summary>
	public void Nos(int CarId)
	{
		
		var act = new NosAction() { Time=Time.timeSinceLevelLoad, CarId = CarId };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
		var nosCar = cars.Find(x => x.sessionId == CarId);
			if (playerCar != null && nosCar != null && playerCar == nosCar.gameObject)
			{
				nosOnTime = Time.time;
				nosOn = true;
			}
	}

	/// <summary>
	/// Ends boost timing only if Nos started it. In Multiplayer the time is added to TotalNosTime;
	/// the achievements trigger at half-totals of 10 and 50, that is 20 and 100 seconds, each
	/// granting 500 XP once. The off action is logged in every case.
	/// </summary>
	public void NosOff(int CarId)
	{
		
		if (nosOn == true)
		{
			nosOn = false;
			var nosTime = (Time.time - nosOnTime);

			if (mode == Mode.Multiplayer)
			{
			TotalNosTime += nosTime;
			Debug.Log (string.Format("<Color=blue>TotalNosTimePerSession {0}</color>",TotalNosTime));
			if (GameData.Current != null && !GameData.Current.NitroHungry && ((TotalNosTime/2) >= 10.0f))
			{
				GameData.Current.NitroHungry = true;
				GameData.Current.addXP(500);
				AchievementsHandler.Unlock(AchievementsHandler.Achievements.NitroHungry);
			}
			if (GameData.Current != null && !GameData.Current.RocketRage && ((TotalNosTime/2) >= 50.0f))
			{
				GameData.Current.RocketRage = true;
				GameData.Current.addXP(500);
				AchievementsHandler.Unlock(AchievementsHandler.Achievements.RocketRage);
			}

			}
		}
		var act = new NosOffAction() { Time=Time.timeSinceLevelLoad, CarId = CarId };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}

	

	/// <summary>
	/// Fallback spawn point for the human car in SingleAI, looked up by name in startLogic.
	/// </summary>
	internal Transform spawnPosition;

	public GameObject gameOverWindow;
	public UILabel timeLeftLabel;

	public GameObject timeIcon;
	public GameObject coneIcone;
	public UIImageButton continueButton;
	public UIImageButton restartButton;
	public UIImageButton exitButton;
	public UIImageButton freeNosButton;
	public UILabel gameOverLabel;
	public UILabel totalTimeLabel;
	internal float totalTime;
	public UIAnchor teamScoreObject;
	internal float lastTime;
	internal float startTime;
	private bool halfTime;

	private List<string> ai_names_list = null;

	/// <summary>
	/// Logs the count display action with its number so replays show it at the same moment.
	/// </summary>
	public void ShowCount(int count)
	{
		var act = new ShowCountAction() { Time=Time.timeSinceLevelLoad, count = count };
		StartCoroutine(act.Apply(this));
		actions.AddLast(act);
	}
}
