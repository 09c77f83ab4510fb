/*
 * Target prefers the assigned object, then the enabled time-trial mode's next cone, then the
 * player's ball. SwitchToTarget hands that object to the session's look-at camera and selects view
 * 1; SwitchToNormal returns to view 0.
 */
using UnityEngine;

// The HUD button that swings the camera between the car and its goal (the cone or the ball).
public class ChangeTarget : MonoBehaviour
{
	public static ChangeTarget instance;

	public GameObject target;

	public GameObject Target
	{
		get
		{
			if (target != null)
				return target;
			InitializeTimeTrialMode tt = InitializeTimeTrialMode.instance;
			if (tt != null && tt.enabled && tt.nextCone != null)
				return tt.nextCone;
			GameSession s = GameSession.Instance;
			return s != null && s.myBall != null ? s.myBall.gameObject : null;
		}
	}
	public bool lookingAtTarget;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void OnClick()
	{
		if (lookingAtTarget)
			SwitchToNormal();
		else
			SwitchToTarget();
	}

	public void SwitchToTarget()
	{
		CameraControl cam = FindObjectOfType<CameraControl>();
		GameSession session = GameSession.Instance;
		// With no target found, the look-at camera keeps its old target, but view 1 is still
		// selected.
		if (session != null && session.camLookAt != null && Target != null)
			session.camLookAt.SetTarget(Target.transform);
		if (cam != null)
			cam.SwitchToPathLook2();
		lookingAtTarget = true;
	}

	public void SwitchToNormal()
	{
		CameraControl cam = FindObjectOfType<CameraControl>();
		// Switches back only if the camera is still on view 1, so a view picked in the meantime is
		// kept; the flag is cleared either way.
		if (cam != null && cam.m_currCamera == 1)
			cam.SwitchToDefaultCam();
		lookingAtTarget = false;
	}
}
