/*
 * Measures how long the car spends off the ground and on each kind of wheelie. Update adds frame
 * time to a running span while that state holds. When the span ends, it is added to the totals and
 * reported to GameData. Air time counts only while no wheel touches and the car is not
 * wall-walking, both read from the sibling CarControl, so that component's wheel flags drive
 * everything here. getFinalScore first closes a flight still in progress, so a car airborne at the
 * end has that flight counted.
 */
using UnityEngine;

public class Airborne : MonoBehaviour
{
	public float currentAirTime;
	public float totalAirTime;
	public float bestAirTime;

	private CarControl carControl;
	private WheelieTime wheelie;

	void Start()
	{
		carControl = GetComponent<CarControl>();
		wheelie = GetComponent<WheelieTime>();
	}

	void Update()
	{
		// CarControl is looked up only once, in Start, so without one nothing is ever measured.
		if (carControl == null)
			return;
		if (!carControl.grounded && !carControl.wallWalk)
			currentAirTime += Time.deltaTime;
		else if (currentAirTime > 0)
			Land();
		// WheelieTime is looked up again each frame until it is found, so one added after Start is
		// still picked up.
		if (wheelie == null)
			wheelie = GetComponent<WheelieTime>();
		if (wheelie != null)
			UpdateWheelies();
	}

	// Front off with the rear down is a front wheelie, the reverse a rear one, one side off a side wheelie.
	private void UpdateWheelies()
	{
		bool fl = carControl.wheelFlOnGround, fr = carControl.wheelFrOnGround;
		bool rl = carControl.wheelRlOnGround, rr = carControl.wheelRrOnGround;
		bool front = !fl && !fr && (rl || rr);
		bool rear = !rl && !rr && (fl || fr);
		// A side wheelie needs both wheels of one side off and both of the other side down, and
		// never counts while a front or rear wheelie holds. For example, FL and RL off with FR and
		// RR down counts.
		bool side = !front && !rear && ((!fl && !rl && fr && rr) || (!fr && !rr && fl && rl));
		float dt = Time.deltaTime;
		if (front) wheelie.currentFrontWheelieTime += dt;
		else if (wheelie.currentFrontWheelieTime > 0)
		{
			wheelie.totalFrontWheelieTime += wheelie.currentFrontWheelieTime;
			GameData.Wheelie_Front(wheelie.currentFrontWheelieTime);
			wheelie.currentFrontWheelieTime = 0;
		}
		if (rear) wheelie.currentRearWheelieTime += dt;
		else if (wheelie.currentRearWheelieTime > 0)
		{
			wheelie.totalRearWheelieTime += wheelie.currentRearWheelieTime;
			GameData.Wheelie_Rear(wheelie.currentRearWheelieTime);
			wheelie.currentRearWheelieTime = 0;
		}
		if (side) wheelie.currentSideWheelieTime += dt;
		else if (wheelie.currentSideWheelieTime > 0)
		{
			wheelie.totalSideWheelieTime += wheelie.currentSideWheelieTime;
			GameData.Wheelie_Side(wheelie.currentSideWheelieTime);
			wheelie.currentSideWheelieTime = 0;
		}
	}

	private void Land()
	{
		totalAirTime += currentAirTime;
		// bestAirTime keeps the single longest flight, while totalAirTime sums all of them.
		if (currentAirTime > bestAirTime)
			bestAirTime = currentAirTime;
		GameData.AirTime(currentAirTime);
		currentAirTime = 0;
	}

	public float getFinalScore()
	{
		if (currentAirTime > 0)
			Land();
		return totalAirTime;
	}
}
