/*
 * At start, shows the multiplayer_main panel under Camera/Anchor/Panel and hides five sibling
 * panels. Each path must exist, because a missing child makes Find return null and SetActive
 * throw.
 */
using UnityEngine;

public class MultiplayerMenu : MonoBehaviour {
	
	void Start(){
		transform.Find("Camera/Anchor/Panel/multiplayer_main").gameObject.SetActive(true);
		transform.Find("Camera/Anchor/Panel/customize").gameObject.SetActive(false);
		transform.Find("Camera/Anchor/Panel/multiplayer_connectionTesting").gameObject.SetActive(false);
		transform.Find("Camera/Anchor/Panel/serverScreen").gameObject.SetActive(false);
		transform.Find("Camera/Anchor/Panel/hostList").gameObject.SetActive(false);
		transform.Find("Camera/Anchor/Panel/name").gameObject.SetActive(false);
	}
}
