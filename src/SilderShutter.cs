using UnityEngine;

/// <summary>
/// A drag handle for the shutter. Dragging moves the clip by hand, and letting go past mid-screen
/// plays it.
/// </summary>
public class SilderShutter : MonoBehaviour 
{

	public GameObject dragObject;
	public GameObject particles;
	public Camera cam;
    public static SilderShutter Instance;

	public float openningDuration = 3f;

	ShutterClass sc;

	/// <summary>
	/// -1 means no finger is dragging.
	/// </summary>
	int dragFingerIndex = -1; // fingerIndex of the finger currently dragging the object

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;

	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
	}

	void FingerGestures_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		// Only a drag that starts on dragObject moves it.
		GameObject obj = PickObject( startPos );

		// Start dragging the object only if the press started on it
		if( obj == dragObject )
			dragFingerIndex = fingerIndex;
	}

	void FingerGestures_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		// Is this the right finger?
		if( fingerIndex == dragFingerIndex )
		{
			// Convert position from screen to world space, and update object position
			Vector3 pos = dragObject.transform.position;
			// Only x follows the finger; y and z stay as they were.
			pos.x = GetWorldPos( fingerPos ).x;
			dragObject.transform.position = pos;
		}
	}

	void FingerGestures_OnFingerDragEnd( int fingerIndex, Vector2 fingerPos )
	{
		// Was it the right finger?
		if( fingerIndex == dragFingerIndex )
			dragFingerIndex = -1; // We're not dragging anymore, child!
	}

	// Helper function, converts 2D coordinates (such as touch fingers position) into 3D world space
	Vector3 GetWorldPos( Vector2 screenPos )
	{
		Ray ray = cam.ScreenPointToRay( screenPos );
		float t = -ray.origin.z / ray.direction.z; // intersect ray with Z=0 plane
		return ray.GetPoint( t );
	}

	GameObject PickObject( Vector2 screenPos )
	{
		Ray ray = cam.ScreenPointToRay( screenPos );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit ) )
			return hit.collider.gameObject;
		return null;
	}

	// Use this for initialization
	void Start ()
	{
		if(dragObject == null) dragObject = this.gameObject;
		// Start needs a parent with a ParticleSystem child and a ShutterClass child.
		if(particles == null) particles = transform.parent.GetComponentInChildren<ParticleSystem>().gameObject;
		if(cam == null) cam = utiles.GetParent<Camera>(gameObject);

		sc = transform.parent.GetComponentInChildren<ShutterClass>();
		// The shutter is held at speed 0, so only dragging moves it.
		sc.isPaused = true;

	}

    public void open_now()
    {
        sc.Play();
        InstantiateCars.Instance.SelectNewCarAvailable();
        Destroy(gameObject);
    }
	// Update is called once per frame
	void Update ()
	{

		if(particles != null)
		{
			Vector2 screenPos = cam.WorldToScreenPoint(dragObject.transform.position);
			// Maps screen x across the full width to clip time 0 to 3. For example, x of 540 on a
			// 1080-wide screen gives 1.5.
			sc.position = screenPos.x / Screen.width * 3;
		}

		if(dragFingerIndex == -1)
		{
			Vector2 screenPos = cam.WorldToScreenPoint(dragObject.transform.position);

			// If the handle is let go right of the middle, the shutter plays and the handle is
			// removed.
			if(screenPos.x >  (Screen.width * 0.5f))
			{
				// we have to play the shutter animation now
				sc.Play();
				Destroy(gameObject);
			}
			else
			{
				if(screenPos.x > 0)
				{
					// Otherwise the handle slides back to the left edge at up to 1000 pixels per
					// second.
					screenPos.x = Mathf.MoveTowards(screenPos.x, 0, Time.deltaTime * 1000 );
					Vector3 pos = dragObject.transform.position;
					pos.x = cam.ScreenToWorldPoint(screenPos).x;
					dragObject.transform.position = pos;
				}
			}
		}
	}
}
