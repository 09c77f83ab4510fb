/*
 * Opens the multiplayer menu on click. It clears the GUI, records "multiplayer" as the game type,
 * pauses camera rotation and then drives the scene's MultiplayerJoinButton with OnPress(true) and
 * an "Activate" message. That button's pingAndGo shows a loading label while it pings
 * ConfigFile.PingHost for up to about five seconds. It then hides the label and, on success,
 * stores the game type again. Destroying the button hides both loading labels it may leave.
 * MultiplayerInit separately moves the scene's NetworkLobby to "InitState" on start.
 */
using UnityEngine;
using System.Collections;

public class MultiplayerGameButton : MonoBehaviour
{

    string game_menu = "multiplayer_physicalServers";

    private void Start()
    {}

    private void OnClick()
    {
        CameraRotate cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
        if (cameraRotate != null)
        {
            cameraRotate.DisableGUI();
        }
        GuiManager.ClearGui();

        PlayerPrefsWrapper.SetString("gameType", "multiplayer");

        GuiManager.SetGui("multiplayer_menu", string.Empty);

        if (CameraRotate.instance != null)
        {
            // Same value MultiplayerLeaderboard2 uses when it opens its board.
            CameraRotate.instance.DisableRotating = 1000;
        }

        MultiplayerJoinButton multiplayerJoinButton = FindObjectOfType(typeof(MultiplayerJoinButton)) as MultiplayerJoinButton;
        // OnPress(true) starts the pingAndGo coroutine on that button.
        multiplayerJoinButton.OnPress(true);
        multiplayerJoinButton.SendMessage("Activate");
    }
    void OnLogInSucceed(string name)
    {
    }
}



public class MultiplayerInit : MonoBehaviour
{

    void Start()
    {
        Debug.LogError("Is this used?!!");
        NetworkLobby bl = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        if (bl)
        {
            bl.NextState("InitState");
        }
    }
}



public class MultiplayerJoinButton : MonoBehaviour
{

    Manager m;
    GuiManager gui;
    bool pressed;

    void Start()
    {
        Debug.LogError("Is this used?!!!");
    }

    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            pressed = true;
            gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
            StartCoroutine("pingAndGo");
        }
    }



    IEnumerator pingAndGo()
    {
        Manager m = FindObjectOfType(typeof(Manager)) as Manager;
        if (m)
        {
            m.ShowLoading("ping master server", false);
        }
        NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;

        // Unity's Ping takes an IP address string.
        Ping tester = new Ping(ConfigFile.PingHost);

        float oldTime = Time.realtimeSinceStartup;
        // Polls every 0.2 s and leaves after more than 5 s of real time, which timeScale does not
        // affect, even if the ping is still running.
        while (tester.isDone == false)
        {
            float t2 = Time.realtimeSinceStartup;
            if (t2 - oldTime > 5)
            {
                break;
            }
            yield return new WaitForSeconds(0.2f);
        }
        if (m)
        {
            m.HideLoading("ping master server");
        }
        float t3 = Time.realtimeSinceStartup;
        if (!tester.isDone)
        {
            Debug.LogError("ping failed");
            GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        }
        else
        {
            PlayerPrefsWrapper.SetString("gameType", "multiplayer");
            Debug.LogError("Is this used?");
            yield break;
        }
    }



    /// <summary>
    /// Hides both labels so a destroyed button leaves no loading display behind.
    /// </summary>
    void OnDestroy()
    {
        if (Manager.Instance)
        {
            Manager.Instance.HideLoading("Testing MasterServer");
            Manager.Instance.HideLoading("ping master server");
        }
    }

    private void DeActivate()
    {
        if (Manager.Instance)
        {
            Manager.Instance.HideLoading("Testing MasterServer");
            Manager.Instance.HideLoading("ping master server");
        }
    }
}
