/*
 * On click, opens the garage or in-game drift king board for the current scene, skips it if one
 * exists, and pauses camera rotation.
 */
using Assets.Scripts.Achievement;
using UnityEngine;

public class MultiplayerLeaderboard2 : MonoBehaviour {

    private void OnClick()
    {
        string guiName = string.Empty;
        if (NetworkChecker.IsGarage(Application.loadedLevelName))
        {
            // in garage
            guiName = "DriftKingBoard";
        }
        else
        {
            // in game
            guiName = "DriftKingBoard_ingame";
        }
        if (GameObject.Find(guiName) != null)
            return;
        GuiManager.SetGui(guiName, string.Empty);
        if (CameraRotate.instance)
        {
            CameraRotate.instance.DisableRotating = 1000;
        }
	}
}
