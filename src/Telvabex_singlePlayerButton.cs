/*
 * On Start, logs an error and disables itself. Activate and DeActivate have empty bodies, and both
 * GameObject fields are private.
 */
using UnityEngine;

public class Telvabex_singlePlayerButton : MonoBehaviour {

    GameObject singlePlayerArena;
    GameObject singlePlayer_buttons;

	// Use this for initialization
	void Start () {
        Debug.LogError("prepare to delete. should i keep this ");
        this.enabled = false;
	}
    void Activate()
    {
        

    }
    void DeActivate()
    {        

    }
}
