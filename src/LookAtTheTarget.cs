/*
 * Points this object at a smoothed aim point that trails the target, using real time rather than
 * scaled game time. Each frame the aim point moves by the remaining gap times the elapsed seconds
 * times moveSpeed.
 */
using UnityEngine;

public class LookAtTheTarget : MonoBehaviour
{
	 // The target marker.
	
    private Vector3 currentTargetPos;
	public Transform target;
    
    private float deltaTime;
    private float lastRealtime;
    public float moveSpeed = 1.0f;

    void OnAwake()
    {
        lastRealtime = Time.realtimeSinceStartup;
    }

	// Use this for initialization
	void Start ()
	{
        if (target == null)
        {
            currentTargetPos = transform.position + transform.forward;
        }
        else
        {
            currentTargetPos = target.transform.position;
        }
        lastRealtime = Time.realtimeSinceStartup;
    }

    private float getRealDeltaTime()
    {
        var delta = Time.realtimeSinceStartup - lastRealtime;
        lastRealtime = Time.realtimeSinceStartup;
        return delta;
    }

	// Update is called once per frame
	void Update () {
        var realDeltaTime = getRealDeltaTime();
        // Skips any frame after a gap of over half a second so the aim point doesn't jump; the
        // timestamp has already been refreshed by then.
        if (realDeltaTime > 0.5f)
        {
            return;
        }
		if (target == null)
			return;

		var targetPos = target.transform.position;
		var dif = targetPos - currentTargetPos;
        currentTargetPos += dif * realDeltaTime * moveSpeed;
        transform.LookAt(currentTargetPos);
	}
}
