using UnityEngine;

// The arrow over the player's ball: it follows the ball, points at the goal to shoot at and shows that goal's colour.
public class GoalMarker : MonoBehaviour
{
	public static GoalMarker instance;
	public Transform targetToFollow;
	public Transform targetToLookAt;
	public GameObject redMarker;
	public GameObject blueMarker;
	public Vector3 offset = new Vector3(0f, 2f, 0f);

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public void ShowRedMarker()
	{
		Show(true);
	}

	public void ShowBlueMarker()
	{
		Show(false);
	}

	void Show(bool red)
	{
		if (redMarker != null) redMarker.SetActive(red);
		if (blueMarker != null) blueMarker.SetActive(!red);
	}

	public void Hide()
	{
		if (redMarker != null) redMarker.SetActive(false);
		if (blueMarker != null) blueMarker.SetActive(false);
	}

	void LateUpdate()
	{
		if (targetToFollow != null) transform.position = targetToFollow.position + offset;
		if (targetToLookAt != null)
		{
			Vector3 at = targetToLookAt.position;
			at.y = transform.position.y;
			transform.LookAt(at);
		}
	}
}
