/*
 * Gates a menu command behind a signed-in player with a valid stored email. OnClick asks for
 * sign-in when needed, then either runs the command at once or opens an email dialog that is given
 * this object. OnOK validates the entry and reopens the dialog after a second if it is invalid;
 * otherwise it saves the email under "playerEmail" and switches the GUI to command.
 */
using UnityEngine;

public class EnterEmailChecker : MonoBehaviour {

    public string command;
    GuiManager gui;
    public string poolName = "MainMenuView";

    private string playerEmail = string.Empty;

    public EnterEmailChecker() { }

    public void OnClick() {
        // The sign-in prompt is skipped while ConfigFile.iOSUnderReview is set.
        if (Social.localUser.authenticated == false && ConfigFile.iOSUnderReview == false)
        {
            NetworkChecker.Instance.AskSignIn();
            return;
        }

        if (gui == null)
            gui = (GuiManager)GameObject.FindObjectOfType(typeof(GuiManager));

        playerEmail = PlayerPrefsWrapper.GetString("playerEmail", "");

        if (!RegexUtilities.IsValidEmail(playerEmail)) {
            CheckEmail();
        }
        else {
            this.enabled = false;
            OnEmailEntered();
        }


                
    }

    public void CheckEmail() {

        if (gui == null)
            gui = (GuiManager)GameObject.FindObjectOfType(typeof(GuiManager));

        

        GameObject messageBox = GuiManager.ShowEnterEmailMessage(this.gameObject, playerEmail);

        GuiManager.PushGui(messageBox, "Credit");
    }

    void OnOK(string Email) {

        playerEmail = Email;

        if (!RegexUtilities.IsValidEmail(Email)) {
            Invoke("CheckEmail", 1f);            
        }
        else {

            PlayerPrefsWrapper.SetString("playerEmail", Email);
            OnEmailEntered();
        }
    }

    void OnEmailEntered() {
        // An empty command does nothing. Otherwise the camera GUI is disabled, the GUI switches to
        // command, and CameraRotate.DisableRotating is set to 1000.
        if (command != "") {

            CameraRotate myCam = (CameraRotate)GameObject.FindObjectOfType(typeof(CameraRotate));
            if (myCam != null)
                myCam.DisableGUI();

            GuiManager.SetGui(command, "");

            if (CameraRotate.instance != null)
                CameraRotate.instance.DisableRotating = 1000f;
        }
    }

    void OnCancel(string Email) {
    }
}
