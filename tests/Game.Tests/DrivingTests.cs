/*
 * Engine-level tests of driving play, each building a scene and stepping the engine. Most tests
 * call Track, which starts a local game server, signs a fresh test user in, writes player prefs
 * and loads the level. Track then assembles MAIN with its session, car, input and mode scripts,
 * and Fill wires their HUD fields by reflection. Tests wait for session.carIsReady, call Countdown
 * to unlock controls, then advance time with Host.Frame, Host.Run or Host.RunUntil and assert on
 * car state, prefs or what the server received. Smaller tests build only the objects one component
 * needs, after Host.Reset.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// xUnit runs the tests of one collection one after another, which matters here because Time,
/// Resources, PhotonNetwork and sign-in are static engine state shared by every test.
/// </summary>
[Collection("engine")]
public class DrivingTests : IDisposable
{
	/// <summary>
	/// Only Track assigns this, so tests that never call Track leave it null, and Dispose checks
	/// for that.
	/// </summary>
	GameServer.Server server;
	/// <summary>
	/// A new id per test instance: "d" plus the first 10 hex digits of a GUID. This keeps one
	/// test's uploads apart from another's; the free-mode test looks up server.Players[user].
	/// </summary>
	readonly string user = "d" + Guid.NewGuid().ToString("N").Substring(0, 10);
	/// <summary>
	/// session, carMain, input and rig are set by Track and read by the tests that follow it.
	/// </summary>
	GameSession session;
	RelayGUIInput input;
	CarMain carMain;
	GameObject rig;

	public void Dispose()
	{
		// Slow motion and the pause case change the static time scale, so it is put back to 1 for
		// the next test.
		Time.timeScale = 1;
		Resources.ClearProvided();
		PhotonNetwork.Reset();
		Social.SignOutForTest();
		if (server != null) server.Stop();
		// Cleared so a later test class does not reach the server stopped on the line before.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	/// <summary>
	/// The game's own UI types. Fill gives them a component even though they are outside UILabel's
	/// assembly, and then fills their own fields in turn.
	/// </summary>
	static readonly Type[] GameUi = { typeof(ProgressButton), typeof(progressBarGUI), typeof(TimedObject), typeof(UIJoystick), typeof(UISteering) };

	// What the scene gives a script: its HUD labels, buttons and objects, as children named after the fields.
	static void Fill(Component c, GameObject at)
	{
		// Only public instance fields are filled; private ones and fields of other types are left
		// as they are.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			// Fields that already hold a Unity object are kept, so values set in Awake or by hand
			// survive. Abstract types are skipped because AddComponent cannot create them, and
			// UIAnchor is skipped as well.
			if ((f.GetValue(c) as UnityEngine.Object) != null || t.IsAbstract || t == typeof(UIAnchor)) continue;
			if (t == typeof(GameObject)) f.SetValue(c, Child(at, f.Name));
			else if (t == typeof(Transform)) f.SetValue(c, Child(at, f.Name).transform);
			else if (typeof(Component).IsAssignableFrom(t) && (t.Assembly == typeof(UILabel).Assembly || typeof(UIWidget).IsAssignableFrom(t) || Array.IndexOf(GameUi, t) >= 0))
			{
				GameObject go = Child(at, f.Name);
				Component w = go.AddComponent(t);
				// The NOS test reads input.nosButton.collider.enabled, which needs a collider on
				// the button.
				if (t == typeof(ProgressButton)) go.AddComponent<BoxCollider>();
				// Recursion fills the new component's own fields on children of its object. An
				// example is the label behind input.nosButton.label, which the NOS tests read.
				if (Array.IndexOf(GameUi, t) >= 0) Fill(w, go);
				f.SetValue(c, w);
			}
		}
	}

	// A track scene as the game loads it: MAIN with the session, cars, input, mode scripts and HUD, the camera rig, spawn points.
	T Track<T>(string gameMode, string track, Action prefs = null) where T : MonoBehaviour
	{
		// Engine and network state is reset first, so objects and rooms from an earlier test do
		// not leak into this scene.
		Host.Reset();
		PhotonNetwork.Reset();
		// The server is kept in the field so Dispose can stop it. The environment variable then
		// points the game at its URL.
		server = new GameServer.Server().Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "driving-tests");
		Directory.CreateDirectory(Application.persistentDataPath);
		// Prefs are wiped and then written in order; the prefs callback runs last, so it can add
		// keys or overwrite these. All of this happens before LoadLevel, so the scene's scripts
		// find the values when they start.
		PlayerPrefs.DeleteAll();
		Social.SignInForTest("Driver", user);
		ConfigFile.UserId = user;
		PlayerPrefsWrapper.SetString("gameMode", gameMode);
		// "TestCar" matches the name under which the car prefab is provided at the end of this
		// method.
		PlayerPrefsWrapper.SetString("car_body_model", "TestCar");
		prefs?.Invoke();
		Application.LoadLevel(track);
		Host.Frame();
		Resources.Provide("GoalSound", new GameObject("GoalSound"));
		Resources.Provide("AirBlast", new GameObject("AirBlast"));
		new GameObject("MinObj");
		new GameObject("MaxObj");
		// The car spawn point is lifted one unit above the origin.
		new GameObject("carSpawnPoint").transform.position = new Vector3(0, 1, 0);
		new GameObject("coneSpawnPoint");
		new GameObject("pitch").AddComponent<FootballGameController>();
		// Camera rig as the tests reach it: "Main Camera" holds CameraControl, its child "pivot"
		// holds the look-at and fix scripts, and "MainCamera" below that holds the Camera.
		rig = new GameObject("Main Camera");
		rig.AddComponent<CameraControl>();
		GameObject pivot = Child(rig, "pivot");
		var look = pivot.AddComponent<CamSmoothLookAtFromPos>();
		pivot.AddComponent<CamFixTo>();
		GameObject cam = Child(pivot, "MainCamera");
		cam.AddComponent<Camera>();
		var main = new GameObject("MAIN");
		// MAIN stays inactive while its components are added and filled. Unity runs their Awake
		// only when MAIN is switched on, so no script starts with empty fields.
		main.SetActive(false);
		GameObject hud = Child(main, "HUD");
		hud.AddComponent<Animation>();
		main.AddComponent<AudioSource>();
		session = main.AddComponent<GameSession>();
		carMain = main.AddComponent<CarMain>();
		input = main.AddComponent<RelayGUIInput>();
		main.AddComponent<RelayMoga>();
		T mode = main.AddComponent<T>();
		// A disabled component still gets Awake when MAIN is activated, but not OnEnable or Start.
		mode.enabled = false;
		main.AddComponent<SetGameMode>();
		// Every MonoBehaviour on MAIN, the mode script included, gets its UI fields as children of
		// HUD.
		foreach (Component c in main.GetComponents<MonoBehaviour>()) Fill(c, hud);
		// These are set after Fill, so the session uses the rig's pivot and camera, replacing
		// anything Fill may have put there.
		session.camLookAt = look;
		session.mainCamera = cam;
		main.SetActive(true);
		// The ball and car prefabs are built after MAIN is active and are only provided to
		// Resources, to be loaded by name later.
		var ball = new GameObject("SoccerBall");
		ball.AddComponent<PhotonView>();
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		Fill(ball.AddComponent<NetworkBall>(), ball);
		Resources.Provide("SoccerBall", ball);
		var car = new GameObject("TestCar");
		car.AddComponent<Rigidbody>();
		car.AddComponent<ConstantForce>();
		car.AddComponent<CarControl>();
		car.AddComponent<CarSettings>();
		car.AddComponent<CarPhysicsController>();
		car.AddComponent<NetworkRigidbody>();
		Child(car, "carcolider").AddComponent<BoxCollider>();
		GameObject thruster = Child(car, "jumper");
		var jumper = thruster.AddComponent<Jumper>();
		// Jumper's emitter and heatwave are set by hand. The free-mode test watches heatwave
		// switch on during a jump and off after landing.
		jumper.emmitter = thruster.AddComponent<ParticleEmitter>();
		jumper.heatwave = Child(thruster, "heatwave");
		Resources.Provide("TestCar", car);
		return mode;
	}

	// The intro countdown's part (PlayMakerProxy): the race has started and Go was shown.
	void Countdown()
	{
		// Sets the session's private flags through reflection. If either field is renamed,
		// GetField returns null and SetValue throws, so the test fails here.
		foreach (string f in new[] { "started", "goCounterDone" })
			typeof(GameSession).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(session, true);
		input.enableControls = true;
	}

	[Fact]
	public void GravityPullHoldsTheCarOnAWallAndTheRunIsLogged()
	{
		// A roll of 90 degrees stands the car on its side, as on a wall. After 1.5 s wall walking
		// is on: pull gravity is 0 and the constant force's y equals the session's rocket force.
		Track<InitializeFreeMode>("free", "Desert");
		Assert.True(Host.RunUntil(() => session.carIsReady));
		Countdown();
		GameObject car = session.PlayerCar;
		var pull = car.GetComponent<GravityPull>();
		car.transform.localEulerAngles = new Vector3(0, 0, 90);
		car.rigidbody.velocity = car.transform.forward * 10;
		Host.Run(1.5f);
		Assert.True(car.GetComponent<CarControl>().wallWalk);
		Assert.Equal((0f, session.rocketForce.y), (pull.gravity, car.constantForce.relativeForce.y));
		float before = GameData.Current.WallWalkPeriod;
		car.transform.localEulerAngles = Vector3.zero;
		Host.Run(0.05f);
		// Turning the car upright ends the wall run, and the logged wall-walk time has grown by
		// about the 1.5 s spent, checked to one decimal.
		Assert.Equal(1.5f, GameData.Current.WallWalkPeriod - before, 1);
		Assert.Equal(Vector3.zero, car.constantForce.relativeForce);

		// With all four wheels off the ground the pull switches to the session's air gravity.
		SetWheels(car.GetComponent<CarControl>(), false, false, false, false);
		Host.Run(0.05f);
		Assert.Equal(session.airGravity, pull.gravity);
		SetWheels(car.GetComponent<CarControl>(), true, true, true, true);
		// Upside down at yaw 30, the car is flipped on accelerate: the yaw is kept, the roll is
		// cleared and the car is lifted one unit.
		car.transform.localEulerAngles = new Vector3(0, 30, 180);
		car.rigidbody.velocity = Vector3.zero;
		Vector3 at = car.transform.position;
		Host.Frame();
		input.doAccelerate(true);
		Assert.Equal(new Vector3(0, 30, 0), car.transform.localEulerAngles, new Near());
		Assert.Equal(at + Vector3.up, car.transform.position);
	}

	/// <summary>
	/// Compares vectors by distance under 1e-3. GetHashCode returns 0 for every vector, so Equals
	/// alone decides.
	/// </summary>
	class Near : System.Collections.Generic.IEqualityComparer<Vector3>
	{
		public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-3f; }
		public int GetHashCode(Vector3 a) { return 0; }
	}

	[Fact]
	public void ScreenshotHidesTheGuiFlashesAndSavesTheImage()
	{
		// Only the screenshot and camera scripts are needed, so no track or server is set up.
		Host.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "driving-tests");
		string file = Path.Combine(Application.persistentDataPath, "screenshot.jpg");
		// An earlier run's file is removed, so the wait below only ends on this run's save.
		File.Delete(file);
		var rotate = new GameObject("camera").AddComponent<CameraRotate>();
		var shot = new GameObject("shot").AddComponent<ScreenShot>();
		GameObject hud = Child(shot.gameObject, "hud"), frame = Child(shot.gameObject, "frame");
		frame.SetActive(false);
		shot.hideGui = new[] { hud };
		shot.showGui = new[] { frame };
		shot.screenShotAnimation = Child(shot.gameObject, "flash");
		shot.screenShotAnimation.SetActive(false);
		Host.Frame();
		// Preparing a screenshot stops camera rotation at once. About 0.6 s later the HUD is
		// hidden and the frame and flash are shown; the flash goes off once the image is written.
		shot.SendMessage("PrepareScreenShot");
		Assert.False(rotate.inputEnabled);
		Host.Run(0.6f);
		Assert.True(!hud.activeSelf && frame.activeSelf && shot.screenShotAnimation.activeSelf);
		Assert.True(Host.RunUntil(() => File.Exists(file)));
		Assert.False(shot.screenShotAnimation.activeSelf);
		shot.SendMessage("CloseScreenShot");
		Assert.True(hud.activeSelf && !frame.activeSelf && rotate.inputEnabled);
	}

	InitializeTimeTrialMode TimeTrial(Action prefs = null)
	{
		var trial = Track<InitializeTimeTrialMode>("time", "Desert", prefs);
		// Set after Track has loaded the level but before the car is ready.
		PlayerPrefsWrapper.SetString("gameLogicType", "time");
		var cone = new GameObject("ConeEasy");
		cone.AddComponent<BoxCollider>().isTrigger = true;
		// A trigger collider is needed for the cone to react to OnTriggerEnter from a car
		// collider.
		cone.AddComponent<pickableObject>().coneValue = 2;
		Resources.Provide("ConeEasy", cone);
		trial.conePrefab = new[] { cone };
		var sound = new GameObject("sound");
		sound.AddComponent<AudioSource>();
		SoundManager music = sound.AddComponent<SoundManager>();
		// One clip serves for start, half time and end.
		music.GameStart = music.GameHalfTime = music.GameEndTime = new AudioClip("tune", 1f);
		Assert.True(Host.RunUntil(() => session.carIsReady));
		return trial;
	}

	[Fact]
	public void NosSmokeAndEffectsSpendTheirCountsAndTheRoundSavesThem()
	{
		var trial = TimeTrial(() =>
		{
			// Two of each item are owned and one NOS is already used, so the NOS button starts at
			// "1" (2 − 1).
			foreach (string k in new[] { "NOS", "SMOKE", "EFFECT" }) PlayerPrefsWrapper.SetInt(k, 2);
			PlayerPrefsWrapper.SetInt("ConsumedNos", 1);
		});
		new GameObject("preloadedEffect");
		// The TNT effect is found as an inactive child of preloadedEffect. Using it places a clone
		// at the next cone, and collecting that cone clears effectToUse.
		Child(GameObject.Find("preloadedEffect"), "TNT").SetActive(false);
		Host.Frame();
		Countdown();
		var control = session.PlayerCar.GetComponent<CarControl>();
		Assert.Equal("1", input.nosButton.label.TextKey);

		input.NosOn();
		Assert.True(control.nosOn);
		// After 5.2 s the boost has ended, the count reads "0", and the button's collider is off
		// so it cannot be pressed again.
		Host.Run(5.2f);
		Assert.False(control.nosOn);
		Assert.Equal("0", input.nosButton.label.TextKey);
		Assert.False(input.nosButton.collider.enabled);

		input.SmokeOn();
		Assert.True(session.PlayerCar.GetComponent<CarSmoke>().isSmoking);
		Assert.Equal("1", input.smokeButton.label.TextKey);
		input.EffectOn();
		Assert.Equal("TNT", input.effectToUse);
		Assert.Equal(trial.nextCone.transform.position, GameObject.Find("TNT(Clone)").transform.position);
		trial.nextCone.SendMessage("OnTriggerEnter", session.PlayerCar.GetComponentInChildren<BoxCollider>());
		Assert.Equal("", input.effectToUse);

		Assert.True(Host.RunUntil(() => input.isGameOver, 20f, 0.1f));
		// At game over the round saves what was spent: one more NOS on top of the earlier 1, and
		// one each of smoke and effect.
		Assert.Equal((2, 1, 1), (PlayerPrefsWrapper.GetInt("ConsumedNos"), PlayerPrefsWrapper.GetInt("ConsumedSmoke"), PlayerPrefsWrapper.GetInt("ConsumedEffect")));
	}

	[Fact]
	public void ReleasingBoostAfterTheLastChargeRanOutSpendsItOnce()
	{
		// Only one charge is left (2 owned, 1 used).
		TimeTrial(() =>
		{
			PlayerPrefsWrapper.SetInt("NOS", 2);
			PlayerPrefsWrapper.SetInt("ConsumedNos", 1);
		});
		Countdown();
		input.NosOn();
		Host.Run(5.2f);
		// Releasing after the charge has run out must not spend again. With the count at 0, adding
		// 10 reads "10"; a second spend would show 9.
		input.NosRelease();
		input.AddNos(10);
		Host.Frame();
		Assert.Equal("10", input.nosButton.label.TextKey);
	}

	[Fact]
	public void AiCarsSpawnForTheDifficultyAndDriveAtTheCone()
	{
		// With Medium difficulty the spawner takes the second Levels entry, so the car it makes is
		// "Rival", not "Slow".
		var trial = TimeTrial(() => PlayerPrefsWrapper.SetString("gameDifficulty", "Medium"));
		var ai = new GameObject("Rival");
		ai.AddComponent<Rigidbody>();
		ai.AddComponent<CarControl>();
		ai.AddComponent<NetworkRigidbody>();
		ai.AddComponent<FollowCone>().aiName = "Rival";
		Child(ai, "body").AddComponent<BoxCollider>();
		Resources.Provide("AICars/Rival", ai);
		var spawner = new GameObject("ai");
		// The spawner stays inactive until Levels and its grid child are in place, so the spawner
		// sees them when it wakes.
		spawner.SetActive(false);
		spawner.AddComponent<InstantiateAI>().Levels = new[] { new InstantiateAI.CarsInluded { carNames = new[] { "Slow" } }, new InstantiateAI.CarsInluded { carNames = new[] { "Rival" } } };
		Child(spawner, "grid").transform.position = new Vector3(0, 0, -10);
		spawner.SetActive(true);
		Countdown();
		Host.Frame();
		FollowCone rival = UnityEngine.Object.FindObjectOfType<FollowCone>();
		Assert.True(rival.GetComponent<NetworkRigidbody>().IsAI);
		Assert.Equal(new Vector3(0, 0, -10), rival.transform.position);
		// A cone ahead and to the right should drive the AI to throttle above 0.4 and steer right
		// above 0.5.
		trial.nextCone.transform.position = new Vector3(20, 0, 10);
		Host.Frame();
		var control = rival.GetComponent<CarControl>();
		Assert.True(control.motorInput > 0.4f && control.steerInput > 0.5f);

		GameObject cone = trial.nextCone;
		cone.SendMessage("OnTriggerEnter", rival.GetComponentInChildren<BoxCollider>());
		// A rival's cone gives it a point but leaves the player's clock at 30 s, and a new cone
		// replaces the collected one.
		Assert.Equal((1, 30f), (rival.Score, session.TimeLeft));
		Assert.NotSame(cone, trial.nextCone);
		Assert.Equal(new[] { "Driver", "Rival" }, Array.ConvertAll(FollowCone.GetRanking("Driver", 0), r => r.name));
	}

	[Fact]
	public void ConeTimeTrialAddsTimeAndScoreUntilTheClockEndsItAndKeepsTheBest()
	{
		var trial = TimeTrial();
		Countdown();
		GameObject first = trial.nextCone;
		Assert.NotNull(first);
		Assert.Equal(30f, session.TimeLeft);

		first.SendMessage("OnTriggerEnter", session.PlayerCar.GetComponentInChildren<BoxCollider>());
		// One collected cone adds 3 s to the 30 s clock and counts for the player and the HUD
		// label.
		Assert.Equal(33f, session.TimeLeft);
		Assert.Equal(1, session.PlayerCar.GetComponent<NetworkRigidbody>().ConeCollected);
		Assert.Equal(": 1", trial.countLabel.text);
		Assert.NotSame(first, trial.nextCone);
		Assert.NotNull(trial.nextCone);

		Assert.True(Host.RunUntil(() => input.isGameOver, 20f, 0.1f));
		Host.Frame();
		// After game over and one more frame no cone is left. The score of 1 is saved as the best
		// under Desert_time_Easy, since this test sets no difficulty pref, and shown in the
		// high-score label.
		Assert.True(trial.nextCone == null);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Desert_time_Easy"));
		Assert.Equal("Highest Score: 1", trial.highScoreLabel.text);
		Assert.True(trial.highScoreLabel.gameObject.activeSelf);
	}

	[Fact]
	public void ConeTimeTrialOpensWithTheBestKeptByAnEarlierPlay()
	{
		// A best stored before the level loads is shown as soon as the car is ready.
		var trial = TimeTrial(() => PlayerPrefsWrapper.SetInt("Desert_time_Easy", 4));
		Assert.Equal("Highest Score: 4", trial.highScoreLabel.text);
	}

	[Fact]
	public void DriftWarStartsOnItsFiveMinuteClock()
	{
		var trial = Track<InitializeTimeTrialMode>("Drift War", "Desert");
		// Mode is forced before the car is ready, so the session's clock is set for it: 300 s,
		// five minutes.
		session.mode = GameSession.Mode.SingleBFG;
		trial.conePrefab = new[] { new GameObject("ConeEasy", typeof(BoxCollider), typeof(pickableObject)) };
		Assert.True(Host.RunUntil(() => session.carIsReady));
		Assert.Equal(300f, session.TimeLeft);
	}

	[Fact]
	public void TouchTiltAndSteeringWheelDriveTheCar()
	{
		Track<InitializeFreeMode>("free", "Desert");
		var wheel = new GameObject("wheel").AddComponent<WheelCtrl>();
		// With a factor of 1, accelerometer tilt turns into steering without extra scaling from
		// this setting.
		input.accToTurnFactor = 1;
		Assert.True(Host.RunUntil(() => session.carIsReady));
		Countdown();
		var control = session.PlayerCar.GetComponent<CarControl>();
		var cams = rig.GetComponent<CameraControl>();

		input.SetControlType("Joystick");
		UICamera.Drag(input.nguiStick.gameObject, new Vector2(60, 80));
		Host.Frame();
		// A joystick drag of (60, 80) reads as full throttle and 0.6 steering.
		Assert.Equal((1f, 0.6f), (control.motorInput, control.steerInput));

		input.SetControlType("Accelerometer");
		Input.SetAcceleration(new Vector3(-0.3f, 0, 0));
		Host.Frame();
		// A sideways tilt of −0.3 gives no throttle and −0.6 steering, compared within 1e-4.
		Assert.Equal((0f, -0.6f), (control.motorInput, control.steerInput), new Approx());
		// Tilt is zeroed so it does not steer the wheel part below.
		Input.SetAcceleration(Vector3.zero);

		wheel.connected = true;
		wheel.state.accelerator = 0.5f;
		wheel.state.steering = 0.25f;
		wheel.state.sp = wheel.state.r3 = true;
		// UpdateControlSettings makes MAIN take the connected wheel: accelerator and steering pass
		// straight through, and the pressed sp and r3 buttons sound the horn and move the camera
		// to view 1.
		GameObject.Find("MAIN").SendMessage("UpdateControlSettings");
		Host.Run(0.05f);
		Assert.Equal((0.5f, 0.25f, true), (control.motorInput, control.steerInput, control.honkHorn));
		Assert.Equal(1, cams.m_currCamera);
	}

	/// <summary>
	/// Compares pairs of floats, each part within 1e-4; GetHashCode is 0 for all, so Equals
	/// decides.
	/// </summary>
	class Approx : System.Collections.Generic.IEqualityComparer<(float, float)>
	{
		public bool Equals((float, float) a, (float, float) b) { return Mathf.Abs(a.Item1 - b.Item1) < 1e-4f && Mathf.Abs(a.Item2 - b.Item2) < 1e-4f; }
		public int GetHashCode((float, float) a) { return 0; }
	}

	/// <summary>
	/// Sets CarControl's four wheel-contact flags directly, letting tests put the car in the air or
	/// on two wheels without physics contact.
	/// </summary>
	static void SetWheels(CarControl c, bool fl, bool fr, bool rl, bool rr)
	{
		c.wheelFlOnGround = fl;
		c.wheelFrOnGround = fr;
		c.wheelRlOnGround = rl;
		c.wheelRrOnGround = rr;
	}

	[Fact]
	public void FreeModeScoresTricksEndsTheSessionAndUploadsIt()
	{
		Track<InitializeFreeMode>("free", "Desert");
		Assert.True(Host.RunUntil(() => session.carIsReady));
		GameObject car = session.PlayerCar;
		var control = car.GetComponent<CarControl>();
		Assert.Equal(GameSession.Mode.SingleFree, session.mode);
		Assert.Same(control, carMain.getSelectedCar());
		// The time label's text from index 8 on reads the 30 s clock as "0:30".
		Assert.Equal("0:30", input.GetComponent<InitializeFreeMode>().timeLeftLabel.text.Substring(8));
		Countdown();

		input.DriftOn();
		Assert.Equal(CarPhysicsController.CarPhysicsState.Drift, car.GetComponent<CarPhysicsController>().carPhysicsState);
		input.DriftOff();
		Assert.Equal(CarPhysicsController.CarPhysicsState.Normal, car.GetComponent<CarPhysicsController>().carPhysicsState);
		// Forty turns of 10 degrees is 400 degrees, more than one full spin, while the car slides
		// sideways. This is logged once as "_360_1".
		for (int i = 0; i < 40; i++)
		{
			car.transform.Rotate(0, 10, 0);
			car.rigidbody.velocity = car.transform.right * 5;
			Host.Frame();
		}
		car.rigidbody.velocity = Vector3.zero;
		// Front wheels off and rear on for 1.2 s is logged as one front wheelie. All wheels off
		// for 1.5 s then gives one air-time count.
		SetWheels(control, false, false, true, true);
		Host.Run(1.2f);
		SetWheels(control, false, false, false, false);
		Host.Run(1.5f);
		SetWheels(control, true, true, true, true);
		input.CarJump();
		Host.Run(0.15f);
		Assert.True(car.GetComponentInChildren<Jumper>().heatwave.activeSelf);
		SetWheels(control, false, false, false, false);
		Host.Run(0.5f);
		SetWheels(control, true, true, true, true);
		Host.Run(0.5f);
		Assert.False(car.GetComponentInChildren<Jumper>().heatwave.activeSelf);

		Assert.True(Host.RunUntil(() => input.isGameOver, 20f, 0.1f));
		Assert.True(carMain.isSlowMo);
		// Frames at about real pace, so the event log's writer thread keeps up as on a device.
		Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(10); return server.Players.ContainsKey(user) && server.Players[user].Uploads == 1; }));
		GameServer.Player p = server.Players[user];
		Assert.Equal((1, 1, 1), (p.Count("_360_1"), p.Count("wheelie_front"), p.Count("air_time_count")));
		// The server's XP for the player must match the XP the game kept locally.
		Assert.Equal(GameData.Current.MYXP, p.XP);
	}

	/// <summary>
	/// A bare car, a Rigidbody plus CarControl, for tests of single car components without a track.
	/// </summary>
	static (GameObject car, CarControl control) Car()
	{
		var car = new GameObject("car");
		car.AddComponent<Rigidbody>();
		return (car, car.AddComponent<CarControl>());
	}

	[Fact]
	public void CarLightsBrakeLightsHornAndSirenFollowTheCarsState()
	{
		Host.Reset();
		var (car, control) = Car();
		var lights = Child(car, "Startupobjects");
		var siren = Child(car, "Siren");
		var horn = Child(car, "Horn").AddComponent<AudioSource>();
		horn.clip = new AudioClip("horn", 1f);
		var body = Child(car, "Body").AddComponent<MeshRenderer>();
		Material off = new Material((Shader)null), on = new Material((Shader)null);
		body.sharedMaterials = new[] { off };
		car.AddComponent<Lights>();
		car.AddComponent<Horn>();
		car.AddComponent<PoliceSiren>();
		var brake = car.AddComponent<BrakeLight>();
		brake.carBody = body.gameObject;
		brake.brakeMaterials = new[] { off, on };
		// After the first frame the lights are on and the siren is off.
		Host.Frame();
		Assert.True(control.lightsOn);
		Assert.False(siren.activeSelf);

		control.lightsOn = false;
		control.sirenOn = true;
		control.honkHorn = true;
		control.brakeInput = 1;
		Host.Frame();
		Assert.False(lights.activeSelf);
		Assert.True(siren.activeSelf);
		Assert.True(horn.isPlaying);
		// Braking swaps the body's first material to the brake-on one, and releasing the brake
		// swaps it back.
		Assert.Same(on, body.sharedMaterials[0]);

		control.honkHorn = false;
		control.brakeInput = 0;
		Host.Frame();
		Assert.False(horn.isPlaying);
		Assert.Same(off, body.sharedMaterials[0]);
	}

	[Fact]
	public void SpeedCameraFinesOnlyAFastCarOnce()
	{
		Host.Reset();
		var cam = new GameObject("speedCamera");
		var sc = cam.AddComponent<SpeedCamera>();
		// Limit 80. At 20 m/s forward the reading is 72 (20 × 3.6), so no fine is made.
		sc.speed = 80;
		sc.light = cam.AddComponent<Light>();
		Child(cam, "trigger").AddComponent<SpeedCameraTrigger>();
		var (car, _) = Car();
		var fines = car.AddComponent<CarSpeedFines>();
		var collider = Child(car, "carcolider").AddComponent<BoxCollider>();
		Host.Frame();

		car.rigidbody.velocity = car.transform.forward * 20f;
		cam.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter", collider);
		Assert.Empty(fines.fines);

		Host.Run(0.5f);
		// 25 m/s forward reads 90 (25 × 3.6), as asserted. The 30 m/s upward part does not count,
		// since the full speed would read about 141.
		car.rigidbody.velocity = car.transform.forward * 25f + Vector3.up * 30f;
		cam.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter", collider);
		// A second pass through the trigger adds no second fine.
		cam.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter", collider);
		Assert.Single(fines.fines);
		Assert.Equal(90f, fines.fines[0].speed, 2);
		Assert.True(sc.light.enabled);
	}

	[Fact]
	public void OuterAreaPutsTheCarBackUprightAndBraked()
	{
		Host.Reset();
		var wall = new GameObject("outer").AddComponent<OuterAreaTrigger>();
		var (car, control) = Car();
		var collider = Child(car, "carcolider").AddComponent<BoxCollider>();
		car.transform.position = new Vector3(5, 1, 5);
		car.transform.localEulerAngles = new Vector3(0, 90, 170);
		car.rigidbody.velocity = new Vector3(30, 0, 0);
		control.motorInput = 1;
		// The wall lifts the car 2 units from (5, 1, 5), stops it, clears the 170-degree roll and
		// sets full brake with no throttle.
		wall.gameObject.SendMessage("OnCollisionEnter", new Collision(collider, Vector3.zero));
		Assert.Equal(new Vector3(5, 3, 5), car.transform.position);
		Assert.Equal(Vector3.zero, car.rigidbody.velocity);
		Assert.Equal(0f, car.transform.localEulerAngles.z, 3);
		Assert.Equal((1f, 0f), (control.brakeInput, control.motorInput));
	}

	[Fact]
	public void RoomsAndToggleTriggersShowWhileACarIsInside()
	{
		Host.Reset();
		var toggle = new GameObject("toggle");
		var shown = toggle.AddComponent<MeshRenderer>();
		toggle.AddComponent<ToggleObjectTrigger>();
		var room = new GameObject("room").AddComponent<MysteryRoom>();
		room.contents = Child(room.gameObject, "contents");
		var trigger = Child(room.gameObject, "door");
		trigger.AddComponent<RoomTrigger>();
		var (car, _) = Car();
		// The collider sits two levels below the car root, so the room trigger has to reach the
		// car from a nested child.
		var collider = Child(Child(car, "body"), "carcolider").AddComponent<BoxCollider>();
		Host.Frame();
		// Both start hidden after one frame, and each shows only between its enter and exit calls.
		Assert.False(shown.enabled);
		Assert.False(room.contents.activeSelf);

		toggle.SendMessage("OnTriggerEnter");
		trigger.SendMessage("OnTriggerEnter", collider);
		Assert.True(shown.enabled);
		Assert.True(room.contents.activeSelf);
		toggle.SendMessage("OnTriggerExit");
		trigger.SendMessage("OnTriggerExit", collider);
		Assert.False(shown.enabled);
		Assert.False(room.contents.activeSelf);
	}

	[Fact]
	public void CameraViewsCycleAndTheDirectorRestoresTheLastOne()
	{
		Host.Reset();
		var rig = new GameObject("CameraRig");
		var control = rig.AddComponent<CameraControl>();
		var pivot = Child(rig, "pivot");
		var fix = pivot.AddComponent<CamFixTo>();
		var look = pivot.AddComponent<CamSmoothLookAtFromPos>();
		Child(pivot, "MainCamera").AddComponent<Camera>();
		var (car, _) = Car();
		var dash = Child(car, "DashCam");
		dash.transform.localPosition = new Vector3(0, 1, 0.5f);
		control.Target = car.transform;
		rig.SendMessage("SwitchToDefaultCam");
		// The default view leaves both pivot scripts off.
		Assert.False(fix.enabled || look.enabled);

		rig.SendMessage("Next");
		// The next view makes the look-at script follow the car's transform.
		Assert.True(look.enabled);
		Assert.Same(car.transform, look.pos);
		rig.SendMessage("Next");
		Assert.Equal(2, control.m_currCamera);
		Assert.True(fix.enabled);
		Host.Frame();
		// View 2 pins the pivot to the car's DashCam child once a frame has run.
		Assert.Equal(dash.transform.position, pivot.transform.position);

		rig.SendMessage("DisableCamera");
		Assert.False(fix.enabled);
		// After DisableCamera, EnableLastCamera brings back the view that was active, so the fix
		// script is on again.
		rig.SendMessage("EnableLastCamera");
		Assert.True(fix.enabled);
		for (int i = 0; i < 3; i++) rig.SendMessage("Next");
		Assert.Equal(0, control.m_currCamera);
	}

	[Fact]
	public void CameraViewsFollowAndPinToThePlayersCarWhileDriving()
	{
		Track<InitializeFreeMode>("free", "Desert");
		Assert.True(Host.RunUntil(() => session.carIsReady));
		Countdown();
		Transform car = session.PlayerCar.transform, pivot = rig.transform.GetChild(0);
		for (int i = 0; i < 30; i++)
		{
			car.position += car.forward;
			Host.Frame();
		}
		Host.Run(2f);
		// After 30 units of driving and 2 s of settling, the rig trails 6 units behind and 2 above
		// the car.
		Assert.Equal(car.position - car.forward * 6 + Vector3.up * 2, rig.transform.position, new Near());
		rig.SendMessage("SwitchToDashCam");
		Host.Frame();
		Assert.Equal(car.position, pivot.position, new Near());
	}

	[Fact]
	public void SlowMotionTogglesButNotWhilePaused()
	{
		Host.Reset();
		var main = new GameObject("MAIN").AddComponent<CarMain>();
		var (_, control) = Car();
		// DisableCar then SelectCar: selecting turns the car back on and makes it the one
		// getSelectedCar returns.
		main.Cars[0] = control;
		main.DisableCar(main.Cars[0]);
		main.SelectCar(main.Cars[0]);
		Assert.Same(control, main.getSelectedCar());
		Assert.True(control.enabled);

		main._ToggleSlowMo();
		Assert.True(main.isSlowMo);
		// Slow motion sets the time scale to slowMoScale, and a second toggle puts it back to 1.
		Assert.Equal(main.slowMoScale, Time.timeScale);
		main._ToggleSlowMo();
		Assert.Equal(1f, Time.timeScale);

		main.gamePaused = true;
		Time.timeScale = 0;
		// While paused the toggle does nothing: slow motion stays off and the time scale stays 0.
		main._ToggleSlowMo();
		Assert.False(main.isSlowMo);
		Assert.Equal(0f, Time.timeScale);
		Time.timeScale = 1;
	}
}
