/*
 * Holds a selectable level's lock state and track data. Awake runs the OnEnable logic once and
 * then disables the component. That logic reads or writes the lock flag under the level's name
 * plus "_locked_status" and shows or hides a lock label. A click stores the track name and the
 * player limit.
 */
using UnityEngine;

public class LevelInformation : MonoBehaviour {

	public string name;
	public int maxPlayers;
	public bool unlockAtStart;
	[HideInInspector]
	public bool isLocked = true;
	public GameObject isLockedLabelObject;
	public bool clearPrefsOnStart;
	public bool checkForUnlockFromPref = true;

	public int trackIndex;
	public string key = "gameTrack";
	[HideInInspector]
	public TrackData data;
	public float time = 60f;

	public void loadLevelInfoData() {  
		TrackListData trackList = TrackListData.Instance; 
		if (trackIndex >= trackList.tracks.Length) {
			Debug.LogWarning("cars index is worng ");  
		}
		data = trackList.tracks [trackIndex]; 
	}

	/// <summary>
	/// Applies the OnEnable logic once, then disables right after waking.
	/// </summary>
	void Awake(){
		Debug.LogError ("prepare to delete. should i keep this ");
		OnEnable();
		this.enabled = false;
	}
	void Start () {
		Debug.LogError ("prepare to delete. should i keep this ");
		this.enabled = false;
	}

	void OnEnable() {
		if(checkForUnlockFromPref)
		{
			doUnlocking();
		}
	}

	void doUnlocking() {
		string key = name+"_locked_status";
		if(unlockAtStart)
		{
			isLocked = false;
			PlayerPrefsWrapper.SetString(key, "false");
		}
		else
		{
			string status = PlayerPrefsWrapper.GetString(key, "true");
			// Any stored value other than exactly "true" counts as unlocked.
			if(status == "true")
			{
				isLocked = true;
			}
			else
			{
				isLocked = false;
			}
		}
		
		// A child named LockLabel replaces the label object assigned in the inspector.
		Transform lockLabel = transform.FindChild("LockLabel");
		if(lockLabel)
		{
			isLockedLabelObject = lockLabel.gameObject;
		}
		if(isLockedLabelObject)
		{
			isLockedLabelObject.SetActiveRecursively(isLocked);
		}
	}

	void OnClick(){
		// Track data is loaded on the first click, while its name is still empty.
		if(data.name== string.Empty) {
			loadLevelInfoData(); 
		}
		PlayerPrefsWrapper.SetString (key, data.name); 
		PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", data.maxPlayers);
	}
	
	void OnSelectItem(){
		
	}
	void OnUnSelectItem(){

	}
}
