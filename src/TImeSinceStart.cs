using UnityEngine;

public class TImeSinceStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}


    void OnGUI()
    {
        // Draws real seconds since startup from the screen centre.
        GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 200, 200), Time.realtimeSinceStartup.ToString());
    }

	// Update is called once per frame
	void Update () {
	
	}
}
