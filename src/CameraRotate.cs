/*
 * A horizontal drag turns the pivot about the world up axis, and a vertical drag raises or lowers
 * the camera within minHeight and maxHeight. Every frame with the button held restarts the idle
 * wait, so auto-rotation resumes only idleBeforeAutoRotate seconds after release. OpenScreen sets
 * DisableRotating very high, and only EnableGUI clears it, so the garage stays still until
 * EnableGUI is called.
 */
using UnityEngine;

// The garage camera: orbits its pivot (this transform) on drags, turns slowly by itself when left alone, and opens the
// garage's own screens (number plate editor, buy-NOS dialog). DisableRotating and DisableAutoRotate count down in seconds.
public class CameraRotate : MonoBehaviour
{
	public static CameraRotate instance;

	public GameObject cameraObject;
	public DrawFocuseArea focuserObject;
	public GameObject[] arrows = new GameObject[0];
	public GameObject[] garageGUI = new GameObject[0];
	public GameObject numberPlateGUI;
	public GameObject buyNosGUI;

	public float rotateSpeed = 0.3f;
	public float heightSpeed = 0.01f;
	public float autoRotateSpeed = 5f;
	public float idleBeforeAutoRotate = 3f;
	public float minHeight = 0.3f;
	public float maxHeight = 3f;

	public float DisableRotating;
	public float DisableAutoRotate;
	public bool inputEnabled = true;
	public bool rotatingCamera;
	public bool enableFingerUp = true;

	Vector3 lastMouse;
	bool dragging;

	void Awake()
	{
		instance = this;
		if (cameraObject == null)
		{
			Camera main = Camera.main;
			if (main != null) cameraObject = main.gameObject;
		}
		if (focuserObject == null) focuserObject = GetComponentInChildren<DrawFocuseArea>();
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		DisableRotating = Mathf.Max(0f, DisableRotating - dt);
		DisableAutoRotate = Mathf.Max(0f, DisableAutoRotate - dt);

		bool held = inputEnabled && Input.GetMouseButton(0);
		// dragging holds last frame's button state, so the first frame of a press only records
		// lastMouse. This keeps the view from jumping by the distance the mouse moved since the
		// previous press.
		if (held && dragging && DisableRotating <= 0f)
		{
			Vector3 delta = Input.mousePosition - lastMouse;
			if (delta.sqrMagnitude > 0f)
			{
				rotatingCamera = true;
				// For example, a 100 pixel drag to the right at rotateSpeed 0.3 turns the pivot 30
				// degrees.
				transform.Rotate(0f, delta.x * rotateSpeed, 0f, Space.World);
				if (cameraObject != null)
					MoveHeightTo(Mathf.Clamp(cameraObject.transform.position.y - delta.y * heightSpeed, minHeight, maxHeight));
			}
			DisableAutoRotate = idleBeforeAutoRotate;
		}
		else if (!held && rotatingCamera)
		{
			rotatingCamera = false;
		}
		dragging = held;
		lastMouse = Input.mousePosition;

		// Auto-rotation needs both timers run out and input enabled, so DisableGUI stops it too.
		if (!held && DisableAutoRotate <= 0f && DisableRotating <= 0f && inputEnabled)
			transform.Rotate(0f, autoRotateSpeed * dt, 0f, Space.World);
	}

	// Puts the camera at this world height on its orbit, still looking at the pivot.
	public void MoveHeightTo(float height)
	{
		if (cameraObject == null) return;
		Transform cam = cameraObject.transform;
		Vector3 p = cam.position;
		p.y = height;
		cam.position = p;
		// Only y changes, so the camera's distance to the pivot changes as well; LookAt keeps it
		// aimed at the pivot.
		cam.LookAt(transform);
	}

	public void ClampCurrentHeight()
	{
		if (cameraObject == null) return;
		float y = cameraObject.transform.position.y;
		float clamped = Mathf.Clamp(y, minHeight, maxHeight);
		// Moves the camera only when it lies outside the allowed range.
		if (clamped != y) MoveHeightTo(clamped);
	}

	public void ShowArrow() { SetAll(arrows, true); }
	public void HideArrow() { SetAll(arrows, false); }

	// Leaving the garage for another screen: no more drags, arrows or garage buttons.
	public void DisableGUI()
	{
		inputEnabled = false;
		rotatingCamera = false;
		HideArrow();
		SetAll(garageGUI, false);
	}

	public void EnableGUI()
	{
		inputEnabled = true;
		DisableRotating = 0f;
		ShowArrow();
		SetAll(garageGUI, true);
	}

	public void ShowNumberPlateGUI() { OpenScreen(numberPlateGUI); }
	public void ShowBuyNosGUI() { OpenScreen(buyNosGUI); }

	void OpenScreen(GameObject screen)
	{
		if (screen == null) return;
		DisableGUI();
		// 1000 seconds keeps the countdown from running out while the screen is open; EnableGUI
		// resets it to zero.
		DisableRotating = 1000f;
		screen.SetActive(true);
	}

	static void SetAll(GameObject[] list, bool active)
	{
		if (list == null) return;
		foreach (GameObject go in list)
			if (go != null) go.SetActive(active);
	}
}
