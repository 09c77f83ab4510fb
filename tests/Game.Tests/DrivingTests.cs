using UnityEngine;
using Xunit;

[Collection("engine")]
public class DrivingTests
{
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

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
		car.rigidbody.velocity = car.transform.forward * 25f + Vector3.up * 30f;
		cam.transform.GetChild(0).gameObject.SendMessage("OnTriggerEnter", collider);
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
		var collider = Child(Child(car, "body"), "carcolider").AddComponent<BoxCollider>();
		Host.Frame();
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
		Assert.False(fix.enabled || look.enabled);

		rig.SendMessage("Next");
		Assert.True(look.enabled);
		Assert.Same(car.transform, look.pos);
		rig.SendMessage("Next");
		Assert.Equal(2, control.m_currCamera);
		Assert.True(fix.enabled);
		Host.Frame();
		Assert.Equal(dash.transform.position, pivot.transform.position);

		rig.SendMessage("DisableCamera");
		Assert.False(fix.enabled);
		rig.SendMessage("EnableLastCamera");
		Assert.True(fix.enabled);
		for (int i = 0; i < 3; i++) rig.SendMessage("Next");
		Assert.Equal(0, control.m_currCamera);
	}

	[Fact]
	public void SlowMotionTogglesButNotWhilePaused()
	{
		Host.Reset();
		var main = new GameObject("MAIN").AddComponent<CarMain>();
		var (_, control) = Car();
		main.Cars[0] = control;
		main.DisableCar(main.Cars[0]);
		main.SelectCar(main.Cars[0]);
		Assert.Same(control, main.getSelectedCar());
		Assert.True(control.enabled);

		main._ToggleSlowMo();
		Assert.True(main.isSlowMo);
		Assert.Equal(main.slowMoScale, Time.timeScale);
		main._ToggleSlowMo();
		Assert.Equal(1f, Time.timeScale);

		main.gamePaused = true;
		Time.timeScale = 0;
		main._ToggleSlowMo();
		Assert.False(main.isSlowMo);
		Assert.Equal(0f, Time.timeScale);
		Time.timeScale = 1;
	}
}
