/*
 * On click, finds the scene's NetworkLobby and, if there is one, moves it to its "JointHostState"
 * state.
 */
using UnityEngine;

public class ButtonMultiplayerJoin : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}

    void OnClick()
    {
        NetworkLobby lobby = (NetworkLobby)GameObject.FindObjectOfType(typeof(NetworkLobby));
        if (lobby)
        {
            lobby.NextState("JointHostState");
        }
    }
	
}
