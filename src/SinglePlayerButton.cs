/*
 * Enters single-player from the menu. A click hides the CameraRotate GUI, clears the GUI, shows a
 * play ad and stores gameType. It then opens the mode-selection screen above single_player_gui,
 * stops the best-region search and disconnects from Photon. goTracksSelection opens track
 * selection in free mode instead. goSinglePlayer saves free mode with the SoccerDrift track and
 * loads that level directly.
 */
using UnityEngine;

public class SinglePlayerButton : MonoBehaviour
{
	void Start()
	{
	}

	void OnClick()
	{
		var r = CameraRotate.instance;
		if (r != null)
		{
			r.DisableGUI();
		}
		GuiManager.ClearGui();
		AdManager.ShowPlayGameAd();
		goModeSelection();
		NetworkLobby.FindingBestRegion = false;
		// StopCoroutine with a string stops only a FindBestRegion that was started by that name.
		NetworkLobby.Instance.StopCoroutine("FindBestRegion");
		PhotonNetwork.Disconnect();
	}

	void goModeSelection()
	{
		PlayerPrefsWrapper.SetString("gameType", "single player");
		GuiManager.SetGui("single_player_gui", string.Empty);
		GuiManager.PushGui("select_mode_gui", "single_player_gui");
		// The panel switches apply only if a SinglePlayerGUI instance already exists.
		if (SinglePlayerGUI.Instance != null)
		{
			SinglePlayerGUI.Instance.modeSelection.SetActive(true);
			SinglePlayerGUI.Instance.arenaSelection.SetActive(false);
		}

		if (CameraRotate.instance != null)
		{
			CameraRotate.instance.DisableRotating = 1000;
		}
	}

	void goTracksSelection()
	{
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		GuiManager.SetGui("single_player_gui", string.Empty);
		GuiManager.PushGui("select_track_gui", "single_player_gui");
	}

	void goSinglePlayer()
	{
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		PlayerPrefsWrapper.SetString("gameTrack", "SoccerDrift");
		PlayerPrefsWrapper.Save();
		base.enabled = false;
		string trackName = "SoccerDrift";
		ProgressLoadingLevel.loadLevel(trackName, false);
		Debug.Log("Go is called ");
	}
}
