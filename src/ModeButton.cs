// A game mode choice on the single-player screen: a tap saves the mode and opens the track screen inside the single-player screen.
using UnityEngine;

public class ModeButton : MonoBehaviour
{
	public string mode = "";
	public string nextGui = "select_track_gui";
	public string parentGui = "single_player_gui";

	void OnClick()
	{
		PlayerPrefsWrapper.SetString("gameMode", mode);
		PlayerPrefsWrapper.Save();
		GuiManager.PushGui(nextGui, parentGui);
	}
}
