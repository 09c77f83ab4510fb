/*
 * Enables one helper at a time for each view: CamSmoothLookAtFromPos for view 1, CamFixTo for
 * views 2 and 3. Views 0 and 4 are moved by this component's own follow in LateUpdate. The target
 * defaults to the session's player car, and the fixed views attach to a named child of that
 * target. DisableCamera turns every view off, and EnableLastCamera returns to the view that was in
 * use.
 */
using UnityEngine;

// Camera views: 0 follow, 1 look at the cone or ball, 2 dash, 3 fixed, 4 drift.
public class CameraControl : MonoBehaviour
{
	public const int CameraCount = 5;

	public Transform Target;
	public int m_currCamera;
	public float followDistance = 6f;
	public float followHeight = 2f;
	public float damping = 5f;
	public string dashPosName = "DashCam";
	public string fixedPosName = "FixedCam";

	private int lastCamera;
	private bool cameraDisabled;
	private CamSmoothLookAtFromPos lookAt;
	private CamFixTo fixTo;

	void Start()
	{
		ApplyCamera();
	}

	public void UpdateTarget()
	{
		if (lookAt == null)
			lookAt = GetComponentInChildren<CamSmoothLookAtFromPos>(true);
		if (fixTo == null)
			fixTo = GetComponentInChildren<CamFixTo>(true);
		if (Target == null && GameSession.Instance != null && GameSession.Instance.PlayerCar != null)
			Target = GameSession.Instance.PlayerCar.transform;
		if (lookAt != null)
			lookAt.pos = Target;
		if (fixTo != null && Target != null)
		{
			// Only view 2 uses the dash child; every other view, 3 included, uses the fixed child.
			// If the child isn't found, the camera sits at the target itself.
			string posName = m_currCamera == 2 ? dashPosName : fixedPosName;
			Transform p = utiles.findChildByName<Transform>(Target, posName, false);
			fixTo.Pos = p != null ? p : Target;
		}
	}

	public void Next()
	{
		SetCamera((m_currCamera + 1) % CameraCount);
	}

	public void SetCamera(int index)
	{
		m_currCamera = index;
		ApplyCamera();
	}

	public void SwitchToDefaultCam()
	{
		SetCamera(0);
	}

	public void SwitchToPathLook2()
	{
		SetCamera(1);
	}

	public void SwitchToDashCam()
	{
		SetCamera(2);
	}

	public void SwitchToEndCam(GameObject car)
	{
		if (car != null)
			Target = car.transform;
		SetCamera(0);
	}

	public void DisableCamera()
	{
		// DisableCamera leaves m_currCamera unchanged, so calling it twice still records the same
		// view to return to.
		lastCamera = m_currCamera;
		cameraDisabled = true;
		if (lookAt != null) lookAt.enabled = false;
		if (fixTo != null) fixTo.enabled = false;
	}

	public void EnableLastCamera()
	{
		cameraDisabled = false;
		SetCamera(lastCamera);
	}

	private void ApplyCamera()
	{
		UpdateTarget();
		if (lookAt != null) lookAt.enabled = !cameraDisabled && m_currCamera == 1;
		if (fixTo != null) fixTo.enabled = !cameraDisabled && (m_currCamera == 2 || m_currCamera == 3);
	}

	void LateUpdate()
	{
		// The target is retried every frame while null, so a player car created after Start is
		// still picked up.
		if (Target == null)
			UpdateTarget();
		// Views 1 to 3 are moved by their helpers, so this follow runs only for views 0 and 4,
		// which therefore behave identically here.
		if (cameraDisabled || Target == null || (m_currCamera != 0 && m_currCamera != 4))
			return;
		Vector3 wanted = Target.position - Target.forward * followDistance + Vector3.up * followHeight;
		transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(damping * Time.deltaTime));
		transform.LookAt(Target.position);
	}
}
