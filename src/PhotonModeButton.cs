/*
 * Mode-selection tile. Start titles it from ModeListData at its index and finds the grid selector
 * through the drag camera. The first click on a tile selects it and a second click confirms it.
 * Confirming stores the mode and an empty RoomType in prefs, and in multiplayer it opens the
 * Photon track-selection screen.
 */
using UnityEngine;

public class PhotonModeButton : MonoBehaviour {
	public int index;
	UIGridSelected uiGridSelected;
	// Use this for initialization
	void Start () {
		var data = ModeListData.GetDataAt(index);
		if(index == 0){
			var  mode = PlayerPrefsWrapper.GetString("gameMode",string.Empty);
			if(mode == string.Empty)
				mode = data.name;
		}
		var pageInfo = this.gameObject.GetComponent<PageInfo>();
		if(pageInfo == null)
			pageInfo = this.gameObject.AddComponent<PageInfo>();
		pageInfo.Title = data.readableName;
		
		UIDragCamera dragCam = GetComponent<UIDragCamera>();
		uiGridSelected = dragCam.draggableCamera.GetComponent<UIGridSelected>();
		// In multiplayer the first tile clicks itself and then turns off every camera under the
		// root.
		if(index == 0){
			string currentGameType = PlayerPrefsWrapper.GetString("gameType",string.Empty);
			if(currentGameType == "multiplayer"){
				OnClick();
				Camera[] allCameras = gameObject.transform.root.gameObject.GetComponentsInChildren<Camera>();
				foreach(Camera cam in allCameras)
					cam.enabled = false;
			}
		}
	}
	
	void OnClick(){
		// Two-step click: a tile that is not yet selected only becomes selected.
		if(uiGridSelected.Selected != this.gameObject){
			uiGridSelected.Selected = this.gameObject;
			return;
		}
		var  data = ModeListData.GetDataAt(index);
		CarVisuals.tyreBurstable = false;

		if(data !=null){
			string  currentGameType = PlayerPrefsWrapper.GetString("gameType",string.Empty);
			if(currentGameType == "multiplayer"){
				PlayerPrefsWrapper.SetString("gameMode",data.name);
				PlayerPrefsWrapper.SetString("RoomType",string.Empty);
				PlayerPrefsWrapper.Save();

				GuiManager.SetGui("photon_select_track_gui","photon_multiplayer_menu");
				CameraRotate.instance.DisableRotating = 1000;
				
				GameObject obj = GameObject.Find("photon_select_track_gui");
				UIGridPaging paging = obj.GetComponentInChildren<UIGridPaging>();
				// Stops the track screen's paging from creating its own icons.
				paging.createIcons = false;
			}
			else if(currentGameType == "single player"){
				
				PlayerPrefsWrapper.SetString("gameMode",data.name);
				PlayerPrefsWrapper.SetString("RoomType",string.Empty);
				PlayerPrefsWrapper.Save();

				Debug.LogError("Is this used?");



				// In single player, mode index 2 makes tyres burstable and stores logic "free";
				// any other index stores "time".
				CarVisuals.tyreBurstable = (index == 2);
				PlayerPrefsWrapper.SetString("gameLogicType",CarVisuals.tyreBurstable? "free" :"time");
			}
		}
		else{
			Debug.LogError("ModeButton wrong mode data");
		}
		
	}
	
	void OnSelectItem() {
		
	}
	
	void OnUnSelectItem() {
		
	}
}
