/*
 * Replay camera that trails a target with a smoothed aim point in real time. It drifts its
 * position horizontally toward that point while staying more than MinDistance from the goal nearer
 * the target. Each move is passed through LimitPosition with two scene objects found by name at
 * Start. Prepare restores the start position before a replay.
 */
using UnityEngine;

public class ReplayCamera : MonoBehaviour
{
	private Vector3 currentTargetPos;
	public Transform target;		// The target car.
    
    private float deltaTime;
    private float lastRealtime;
    public float moveSpeed = 3.0f;
	Transform minObj, maxObj;
	Vector3 startPos;
	public float MinDistance = 25;
	
	void Start()
	{
		startPos = transform.position;

		if (target == null)
		{
			currentTargetPos = transform.position + transform.forward;
		}
		else
		{
			currentTargetPos = target.transform.position;
		}
		lastRealtime = Time.realtimeSinceStartup;
        // Overrides any inspector value of moveSpeed.
        moveSpeed = 3;
		
		minObj = GameObject.Find("MinObj_Replay").transform;
		maxObj = GameObject.Find("MaxObj_Replay").transform;
	}
	
	public void Prepare()
	{
		transform.position = startPos;
		currentTargetPos = target.transform.position;
	}
	
	private float getRealDeltaTime()
	{
		var delta = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		return delta;
	}
	
	// Update is called once per frame
	void Update ()
	{
		var realDeltaTime = getRealDeltaTime();
		if (realDeltaTime > 0.5f)
		{
			return;
		}
		if (target == null)
			return;
		
		var targetPos = target.transform.position;
		var dif = targetPos - currentTargetPos;
		currentTargetPos += dif * realDeltaTime * moveSpeed;
		
		var zoomDir = currentTargetPos - transform.position;
		// Flattened so the zoom step itself never changes the camera's height.
		zoomDir.y = 0;
		
		var redGoalDir = targetPos - FootballGoal.RedGoal.transform.position;
		redGoalDir.y = 0;
		var blueGoalDir = targetPos - FootballGoal.BlueGoal.transform.position;
		blueGoalDir.y = 0;
		
		var redGoalMag = redGoalDir.magnitude;
		var blueGoalMag = blueGoalDir.magnitude;
		//Zoom In
		{
			// Picks the goal closer to the target by flat distance, and stops approaching once the
			// camera is within MinDistance of that goal.
			if (redGoalMag < blueGoalMag)
			{
				var dis = (FootballGoal.RedGoal.transform.position - transform.position).magnitude;
				if (dis > MinDistance)
				{
					// The step grows with the square of the gap: a flat gap of 10 over 0.1 s moves
					// 10 × 0.025 × 0.1 × 10 = 0.25 units.
					transform.position += (zoomDir * 0.025f * realDeltaTime * zoomDir.magnitude);
					LimitPosition();
				}
			}
			else
			{
				var dis = (FootballGoal.BlueGoal.transform.position - transform.position).magnitude;
				if (dis > MinDistance)
				{
					transform.position += (zoomDir * 0.025f * realDeltaTime * zoomDir.magnitude);
					LimitPosition();
				}
			}
		}
		
		transform.LookAt(currentTargetPos);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
        Gizmos.DrawSphere(currentTargetPos, 1); // Mark the target.
	}
	
	void LimitPosition()
	{
		transform.position = mathUtiles.Clamp(transform.position, minObj.position, maxObj.position);
	}
}
