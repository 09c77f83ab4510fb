/*
 * Keeps a snapshot of one Photon player's name, ready flag, state and master status for a list
 * row, and passes itself to the row's kick control.
 */
using UnityEngine;
public class PhotonPlayerInformation : MonoBehaviour {
	public string name;
	public PhotonPlayer player;
	public GameObject playerObject;
	public bool readyToStart;
	public string state = string.Empty;
	public bool isServer;
	// Use this for initialization
	void Start () {
	
	}
	
	public void Set(PhotonPlayer info){
		name = info.name;
		player = info;
		// Defaults readyToStart to false so the cast below never unboxes null; "state" must
		// already be present.
		if(!info.customProperties.ContainsKey("readyToStart")){
			info.customProperties["readyToStart"] = false;
		}
		readyToStart = (bool)info.customProperties["readyToStart"];
		 state = (string)info.customProperties["state"];
		this.isServer = info.isMasterClient;

		var kickMe = utiles.GetComponentBy<PhotonCickPlayer>(transform);
		kickMe.Set(this);
	}
	void OnSelectItem() {
		
	}
	
	void OnUnSelectItem() {
		
	}
	
	void OnPress(bool pressed) {
		if(pressed){
		}
	}
}
