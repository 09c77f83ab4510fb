/*
 * Fills a label with diagnostic text. This is the signed-in user's id and name, followed by the
 * game version, multiplayer version, device model and OS.
 */
using UnityEngine;

public class ShowPlayerID : MonoBehaviour {

	public UILabel PlayerID;
	// Use this for initialization
	void Start () {
		PlayerID.text = string.Empty;
		string _debug = string.Empty;
		// The id and name lines are only added when the local user is authenticated. The version
		// and device lines are always added.
		if (Social.localUser.authenticated)
		{
			_debug += "Id : "+ConfigFile.UserId+"\n";
			_debug += "Name : "+ConfigFile.UserName+"\n"; 
		}
		_debug += "Version : "+GameConfig.bundleVersion+"\n";
		_debug += "Multiplayer Version : "+NetworkLobby.version+"\n";	
		_debug += "Device Model : "+SystemInfo.deviceModel+"\n";
		// The last line has no trailing newline.
		_debug += "Device OS : "+SystemInfo.operatingSystem;
		
		PlayerID.text = _debug;
	}
	
}
