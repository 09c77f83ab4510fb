/*
 * Component with two private GameObject fields; Start, Activate and DeActivate all have empty
 * bodies.
 */
using UnityEngine;

public class Telvabex_multiplayerButton : MonoBehaviour {

    GameObject multiPlayerMain;
    GameObject serverScreen;

	// Use this for initialization
	void Start () {
	
	}
   
    void Activate() {       
    }
    void DeActivate()
    {
    }
}
