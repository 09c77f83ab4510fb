/*
 * Track-selection tile. Start titles it from TrackListData at its index and hides it when no track
 * is there. A first click selects the tile. A second click in multiplayer saves the track, its
 * player limit and a game time of 420, then asks PhotonCreateRoomButton to create a room. On
 * success the players screen is pushed.
 */
using UnityEngine;

public class PhotonTrackButton : MonoBehaviour {
	public PhotonTrackButton Left;
	public PhotonTrackButton Right;
	public int index;
	public int guiIndex;
	UIGridSelected uiGridSelected;
	// Use this for initialization
	void Start () {
		var data = TrackListData.GetDataAt(index);
		if(index == 0){
			var  track = PlayerPrefsWrapper.GetString("gameTrack",string.Empty);
			if(track == string.Empty)
				track = data.name;
		}
		var pageInfo = this.gameObject.GetComponent<PageInfo>();
		if(pageInfo == null)
			pageInfo = this.gameObject.AddComponent<PageInfo>();
		// The tile is deactivated when its index has no track, after PageInfo has been ensured.
		if(data == null){
			this.gameObject.SetActive(false);
			return;
		}
		pageInfo.Title = data.readableName;
		
		UIDragCamera dragCam = GetComponent<UIDragCamera>();
		uiGridSelected = dragCam.draggableCamera.GetComponent<UIGridSelected>();
	}
	
	void OnClick(){
		// Two-step click: an unselected tile only becomes selected.
		if(uiGridSelected.Selected != this.gameObject){
			uiGridSelected.Selected = this.gameObject;
			return;
		}
		var  data = TrackListData.GetDataAt(index);
		if(data !=null){
			string  currentGameType = PlayerPrefsWrapper.GetString("gameType",string.Empty);
			if(currentGameType == "multiplayer"){
				CarVisuals.tyreBurstable = false;
				PlayerPrefsWrapper.SetString("gameTrack",data.name);
				PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers",data.maxPlayers);
				PlayerPrefsWrapper.Save();
				var mode = PlayerPrefsWrapper.GetString("gameDifficulty",string.Empty);
				PlayerPrefsWrapper.SetInt("gameTime",420);
				// Passes this object and the names of its success and failure handlers below.
				PhotonCreateRoomButton.Create(this.gameObject,"createMultiplayerSucceed","createMultiplayerFailed");
			}
			else if(currentGameType == "single player"){
				PlayerPrefsWrapper.SetString("gameTrack",data.name);
				PlayerPrefsWrapper.Save();
				Debug.LogError("Is this used?");
			}
		}
		else{
			Debug.LogError("ModeButton wrong mode data");
		}
		
	}
	
	void createMultiplayerSucceed(){
		GuiManager.PushGui("photon_multiplayer_players","photon_multiplayer_menu");				
	}
	
	void createMultiplayerFailed(){
	}
	
	void OnSelectItem() {
		
	}
	
	void OnUnSelectItem() {
		
	}
}
