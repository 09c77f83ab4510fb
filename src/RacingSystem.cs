/*
 * Runs a race between the player's car and AI cars. After a 3-second countdown it enables every
 * CarControl, and from 4 seconds on it adds up race time and off-road time. FixedUpdate stops AI
 * cars that have reached the required lap count and ranks the player by track percentage plus lap
 * number. It also computes speed in km/h and counts wrong-way episodes. At the finish it freezes
 * the final stats and score and sends "RaceIsFinished" to the racingHUD child. mainCarAi must be
 * set, through the Inspector, Awake or the CarObject setter, before FixedUpdate runs.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class RacingSystem : MonoBehaviour 
{
	public GameObject carObject ;

	/// <summary>
	/// Repeats the Awake and Start lookups for a car assigned at runtime. It disables that car's
	/// CarControl so the car waits for the countdown in Update.
	/// </summary>
	public GameObject CarObject
	{ set {carObject = value; 
		p = new ProRacingAI.InputParameters();
		AI4EdyVehiclePhysics ai = carObject.GetComponent<AI4EdyVehiclePhysics>();
		if (ai)
		{
			mainCarAi = ai.GetAI();
		}
		carControl = carObject.GetComponent<CarControl>();
		if (carControl == null)
		{
			Debug.Log("Car Control is null");
		}
		else
			carControl.enabled = false;
		checker = carObject.GetComponent<OutOfRoadChecking>();
	}
	}

	private CarControl carControl;

	[System.NonSerialized]
	public List<GameObject> aiCars;

	bool raceStarted = false;
	bool raceFinished = false;
	float elapsed = 0f;

	public AudioClip racingAudio;

	public string[] materialsName;
	

	void Awake()
	{
		aiCars = new List<GameObject>();
		aiCars.Clear();
		p = new ProRacingAI.InputParameters();
		if (carObject != null)
		{
			AI4EdyVehiclePhysics ai = carObject.GetComponent<AI4EdyVehiclePhysics>();
			if (ai)
			{
				mainCarAi = ai.GetAI();
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		carControl = carObject.GetComponent<CarControl>();

		// Replaced with four empty entries, overwriting any Inspector values; the debug view in
		// OnGUI reads exactly four.
		materialsName = new string[4];

		if (carControl == null)
		{
			Debug.Log("Car Control is null");
		}
		else
			carControl.enabled = false;

		foreach (GameObject car in aiCars)
		{
			CarControl aiCarControl = car.GetComponent<CarControl>();
			aiCarControl.enabled = false;
		}
		orderList = new List<float>();
		raceFinished = false;
		checker = carObject.GetComponent<OutOfRoadChecking>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		elapsed += Time.deltaTime;
		// elapsed starts counting from the first frame, so cars are released once it passes 3
		// seconds.
		if (!raceStarted && elapsed > 3)
		{
			raceStarted = true;
			if (carControl)
			{
				carControl.enabled = true;
			}
			foreach (GameObject car in aiCars)
			{
				CarControl carControl = car.GetComponent<CarControl>();
				carControl.enabled = true;
			}

			if (this.audio != null)
			{
				this.audio.clip = racingAudio;
				this.audio.Play();
			}
		}

		// Stats start at 4 seconds, so raceTime stays about 4 seconds behind elapsed.
		if (elapsed < 4f)
		{
			return;
		}

		if (checker != null)
		{
			// Without a checker, isOutOfRoad keeps whatever value it was last given, because it is
			// a public field.
			isOutOfRoad = checker.isOutOfRoad;
		}

		if (isOutOfRoad )
			totalOutOfRoadTime += Time.deltaTime;

		raceTime += Time.deltaTime;
	}

	public bool debug = false;

	public GUIStyle MessageStyle;

    OutOfRoadChecking checker;
	
	public bool isOutOfRoad;
	public int outOfRoadFinesNumber = 0 ;

	float totalOutOfRoadTime;

	/// <summary>
	/// Counts discrete fines; the time spent off the road is accumulated separately in Update.
	/// </summary>
	void OnCarOutTheRoad()
	{
		outOfRoadFinesNumber++;
	}

	public bool isInWrongWay = false ;

	public float wrongWayTime = 0;

	public int wrongWayFinesNumber;

	float oldTrackPercentage = 0;

	[HideInInspector]
	public float trackPercentage = 0;

	[HideInInspector]
	public float carSpeed;

	[HideInInspector]
	public int lapNumber;

	public int requiredLapNumber;

	[HideInInspector]
	public int order;

	void FixedUpdate()
	{

		// Runs even after the race is finished, so AI cars keep being stopped as they complete
		// their laps.
		foreach (GameObject aiCarObject in aiCars)
		{

			AI4EdyVehiclePhysics runtimePhysics = aiCarObject.GetComponent<AI4EdyVehiclePhysics>();
			if (runtimePhysics != null)
			
			{
				ProRacingAI runtimeProRacing = runtimePhysics.GetAI();
				if (runtimeProRacing.lapNumber >= requiredLapNumber)
				{
					AI4EdyVehiclePhysics aiCarPhysics = aiCarObject.GetComponent<AI4EdyVehiclePhysics>();
					aiCarPhysics.enabled = false;
				}
			}
		}

		if (raceFinished)
			return;
		
		// Progress is lap number plus track percentage. For example, AI cars at 1.2 and 0.8 and
		// the player at 1.5 sort to [0.8, 1.2, 1.5]. The player is found at index 2, so order = 3
		// - 2 = 1. On a tie the first equal entry is matched, which gives the player the worse
		// place.
		trackPercentage = mainCarAi.trackPercentage;
		lapNumber = mainCarAi.lapNumber;

		orderList.Clear();
		for (int i = 0; i < aiCars.Count; i++)
		{
			AI4EdyVehiclePhysics aiAI = aiCars[i].GetComponent<AI4EdyVehiclePhysics>();
			ProRacingAI ai = aiAI.GetAI();
			orderList.Add((float)ai.trackPercentage + (float)ai.lapNumber);
		}
		orderList.Add(trackPercentage + lapNumber);
		orderList.Sort();

		for (int i = 0; i < orderList.Count; i++)
		{
			if (orderList[i] == trackPercentage + lapNumber)
			{
				order = orderList.Count - i;
				break;
			}
		}

        // Uses only the forward and sideways velocity components in the car's frame, then converts
        // m/s to km/h with the factor 3.6.
        float localSpeed = new Vector2(
            Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.forward),
            Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.right)).magnitude;

		carSpeed = localSpeed * 3.6f;

		// wrongWayTime counts FixedUpdate steps in which progress dropped, not seconds. Any
		// increase resets it and steps with no change leave it as is, so more than 5 drops without
		// an increase flag wrong-way driving.
		if (trackPercentage > oldTrackPercentage)
		{
			wrongWayTime = 0;
		}
		else
			if (trackPercentage < oldTrackPercentage)
			{
				wrongWayTime += 1;
			}
        var t = isInWrongWay;
		isInWrongWay = wrongWayTime > 5;

	    // A fine is added only when the flag switches on, not for every step spent going the wrong
	    // way.
	    if (!t && isInWrongWay)
	    {
	        wrongWayFinesNumber = wrongWayFinesNumber + 1;
	    }
		oldTrackPercentage = trackPercentage;


		// The race can finish only when the player's car has a CarControl.
		if (lapNumber >= requiredLapNumber && carControl != null)
		{
			foreach (var gameObject in disableAtFinish)
			{
				gameObject.SetActiveRecursively(false);
			}

			raceFinished = true;
			finalOrder = order;
			finalTime = raceTime;
			finalWrongWayCount = wrongWayFinesNumber;
			finalOutOfTrackCount = outOfRoadFinesNumber;
			finalSpeedFinesCount = carObject.GetComponent<CarSpeedFines>().fines.Count;
			// Worked example with 4 cars, order 1, 2 wrong-way fines, 3 off-road fines, 1 speed
			// fine and 95.5 s: 4*10000 - 200 - 30 - 100 - 955 = 38715.
			finalScore = (int)((float)((float)(orderList.Count - order + 1) * 10000 - finalWrongWayCount * 100 - finalOutOfTrackCount * 10 - finalSpeedFinesCount * 100) - finalTime * 10);

		    Debug.LogWarning("GameIs Finished");
			// Requires a child named "racingHUD"; FindChild returns null without one and
			// .gameObject then throws.
			GameObject racingHUD = transform.FindChild("racingHUD").gameObject;
			racingHUD.SendMessage("RaceIsFinished");
		    if (audio)
		    {
		        audio.Stop();
		    }
		}
	}



	void OnGUI()
	{
		if (carControl == null)
		{
			return;
		}

		Rect rect = new Rect(Screen.width * 0.1f, 0, Screen.width * 0.8f, Screen.height * 0.3f);
		if (!raceStarted)
		{
			// Shows the whole seconds elapsed, so the label counts up 0, 1, 2 before the start.
			int delayLabel = (int)elapsed;
			GUI.Label(rect, "Be ready " + delayLabel, MessageStyle);
		}
		else
		{
			if (debug)
			{

				GUILayout.BeginArea(new Rect(Screen.width * 0.25f, 0, Screen.width * 0.5f, Screen.height * 0.5f));

				for (int i = 0; i < 4; i++)
				{
					GUILayout.Label(materialsName[i]);
				}

				GUILayout.EndArea();
				
                GUI.Label(rect, "Out Of Road Fines is : " + outOfRoadFinesNumber, MessageStyle); rect.y += 20;

				GUI.Label(rect, "Total time in out is " + totalOutOfRoadTime, MessageStyle); rect.y += 20;


				GUI.Label(rect, "Track Percentage is : " + trackPercentage, MessageStyle); rect.y += 20;


				GUI.Label(rect, "Lap Number is : " + lapNumber + " / " + requiredLapNumber, MessageStyle); rect.y += 20;

				GUI.Label(rect, "Your Order is : " + order + " / " + (aiCars.Count + 1), MessageStyle); rect.y += 20;

				GUI.Label(rect, "Your Wrong way Fines number is : " + wrongWayFinesNumber, MessageStyle); rect.y += 20;

				GUI.Label(rect, "Your Speed is : " + carSpeed, MessageStyle);

				CarSpeedFines speedChecker = carObject.GetComponent<CarSpeedFines>();
				rect.y += 20;
				GUI.Label(rect, "Your Speed Fines is : " + speedChecker.fines.Count, MessageStyle);

				rect.y += 20;
				GUI.Label(rect, "����", MessageStyle);

			}
		}
	}

	

	[System.NonSerialized]
	public List<float> orderList;

	public float raceTime;

	void Exit()
	{
		Application.LoadLevel(exitLevelName);
	}
	
	void Restart()
	{
		Application.LoadLevel("track1");
	}

	public ProRacingAI mainCarAi;

	public string exitLevelName;

	protected ProRacingAI.InputParameters p;

	// Final car Stats

	public int finalOrder;

	public float finalTime;

	public int finalWrongWayCount;

	public int finalOutOfTrackCount;

	public int finalSpeedFinesCount;

	public float finalScore;

	// End final car Stats

	public GameObject[] disableAtFinish ;
}
