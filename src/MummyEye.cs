using UnityEngine;

public class MummyEye : MonoBehaviour {
	
	private readonly string telvabexCameraName = "MainCamera";
	private Transform targetCamera;
	public float speed = 1;
	private Vector3 pos; // store the current eye position;
	private float deltaTime; // the time since last frame;
	private float oldTime; // the time since the begining  -- the time since last frame;
	
	// Use this for initialization
	void Start () {
		if( targetCamera == null){
			GameObject g = GameObject.Find(telvabexCameraName);
			if(g){
				targetCamera = g.transform;
				pos = targetCamera.transform.position;
			}
		}
		// Outside these three menu scenes the eye animation is turned off.
		if (Application.loadedLevelName != "MainMenuBurjAlArab" && Application.loadedLevelName != "MainmenuGarage" && Application.loadedLevelName != "MainmenuAirplane")
		{
			Animation a = GetComponent<Animation>();
			if(a != null)
			{
				a.enabled = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Uses real time so the eye still follows the camera when Time.timeScale is zero.
		deltaTime = Time.realtimeSinceStartup - oldTime;
		oldTime = Time.realtimeSinceStartup;
		
		if( targetCamera){
			// Moves the look point a fraction of the gap each frame; with speed 1 and 0.1 s it
			// closes 10% of the distance.
			pos += speed * (targetCamera.position - pos) * (deltaTime);
			transform.LookAt (pos);
		}
	
	}
	
	void OnBecameVisible () {
		
		enabled = true;
		// Resets the clock on becoming visible so the first delta is not the whole time spent
		// hidden.
		oldTime =  Time.realtimeSinceStartup;
		if( targetCamera){
			pos = transform.position;
		}
	}  
	void OnBecameInvisible () {
			
			// Stops Update while off screen; OnBecameVisible turns it back on.
			enabled = false;
	}
}
