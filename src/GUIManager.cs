/*
 * Drives the in-game HUD around pausing, replays, watcher mode, chat panels and ad banners. Most
 * steps look up entries in restoreObjects by exact GameObject name, so renaming a scene object
 * turns its step into a no-op. Pausing records each listed object's own active flag in
 * restoreObjectList before hiding it, and unpausing writes those flags back. Several actions
 * simulate OnClick on the object named Pause Button instead of calling pause code directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour
{
    private static GUIManager _instance;
    public static GUIManager instance
    {
        // Finds the instance with a scene search on first access and caches it; if there is none,
        // it returns null and searches again on the next access.
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GUIManager>();
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Start()
    {
     

        // Must run before ShowHidePauseMenu(true), because saveInGameGUI calls Clear on this
        // dictionary.
        restoreObjectList = new Dictionary<GameObject, bool>();

        bool isGame = ChatRoom.Instance != null && ChatRoom.Instance.roomType == ChatRoom.RoomType.Game;

        UILabel teamButtonLabel = utiles.findChildByName<UILabel>(teamButton, "Label"); 
        // Outside multiplayer the team button label is greyed out; ShowTeamSelection also does
        // nothing in that case.
        if (GameSession.Instance.mode != GameSession.Mode.Multiplayer)
        {
            teamButtonLabel.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public void OnAdOpen()
    {
        // Sets each anchor's vertical relative offset to -0.1 while an ad shows; OnAdClose writes
        // 0 instead of restoring an earlier value.
        foreach (var w in widgetsToMoveForAd)
        {
            w.relativeOffset.y = -0.1f;
        }
    }

    public void OnAdClose()
    {
        foreach (var w in widgetsToMoveForAd)
        {
            w.relativeOffset.y = 0.0f;
        }
    }

    public void EnableChat()
    {
        // The proxy is searched for only when its static reference is unset. The race timer is
        // hidden first, so it ends up shown only in hangout mode.
        if (PlayMakerProxy.Instance == null)
        {
            
            PlayMakerProxy.Instance = GameObject.FindObjectOfType<PlayMakerProxy>();
        }
        raceTimerButton.SetActive(false);
      
        if (PlayMakerProxy.Instance == null)
        {
            return;
        }

        // Hangout wins: a proxy flagged as both hangout and watcher gets only the hangout chat.
        if (PlayMakerProxy.Instance.isHangout)
        {
            hangoutChat.SetActive(true);
            raceTimerButton.SetActive(true);

        }
        else if (PlayMakerProxy.Instance.isWatcher)
        {
            spectatorChat.SetActive(true);
        }

    }

    public void DisableChat()
    {
        
        hangoutChat.SetActive(false);
        spectatorChat.SetActive(false);
    }

    IEnumerator initChat(bool isGame)
    {
        // Polls once per second until the chat view exists, then shows either the game or the
        // global chat label according to isGame.
        while (ChatView.instance == null)
            yield return new WaitForSeconds(1);

        if (ChatView.instance.bigChatCollider != null)
            ChatView.instance.bigChatCollider.enabled = false;
        ChatView.instance.GlobalChatLabel.gameObject.SetActive(!isGame);
        ChatView.instance.GameChatLabel.gameObject.SetActive(isGame);

    }


    public void showGUI(bool isVisible)
    {
        GameObject tmp = null;
        // Array.Find returns the first entry whose name matches exactly, or null, so an object
        // that is not in the list is skipped.
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Bottom Left - CarControls");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Bottom Right - CarControls");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Speedometer");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - FPS");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Director");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }
    }

    //Watcher or Director used.
    public void showWatcherGUI(bool isVisible)
    {
        GameObject tmp = null;
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Speedometer");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - FPS");
        if (tmp != null)
        {
            tmp.SetActive(isVisible);
        }

        // The director and camera buttons are hidden for both values of isVisible.
        directorButton.SetActive(false);
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Camera Button");
        if (tmp != null)
        {
            tmp.SetActive(false);
        }

        if (isVisible)
        {
            // Each call with isVisible true creates a new WatcherGui instance from Resources.
            GameObject watcherGui = Resources.Load<GameObject>("WatcherGui");
            GameObject tmpObj = (GameObject)GameObject.Instantiate(watcherGui);

        }

    }

    public void ShowHidePauseMenu(bool pauseFlag)
    {
        pauseGame = pauseFlag;
        if (pauseGame)
        {

            // The snapshot is taken first. The leaderboard and chat changes that follow are
            // captured only if those objects are themselves in restoreObjects.
            saveInGameGUI();

            if (leaderboardMenuObject)
            {
                leaderboardMenuObject.SetActive(false);
            }

            // The resume branch below checks IsPaused, so any paused recording is resumed on
            // unpause.
            if (EveryplayManager.EnableEveryplay && Everyplay.IsRecording() == true)
            {
                //pause recording
                Everyplay.PauseRecording();
            }
            if (everyplaybutton != null)
                everyplaybutton.collider.enabled = false;
            DisableChat();
        }

        else
        {
            restoreInGameGUI();

            if (leaderboardMenuObject)
            {
                leaderboardMenuObject.SetActive(true);
            }

            // Closing the pause menu destroys any open settings panel root.
            var obj = GameObject.Find("SettingsRoot");
            if (obj != null)
            {
                Destroy(obj);
            }


            EnableChat();

            if (EveryplayManager.EnableEveryplay && Everyplay.IsPaused() == true)
            {
                //resume recording
                Everyplay.ResumeRecording();
            }
            if (everyplaybutton != null)
                everyplaybutton.collider.enabled = true;
        }
        // Runs on both pause and resume, so MAIN can reapply control settings either way.
        GameObject.Find("MAIN").SendMessage("UpdateControlSettings", SendMessageOptions.DontRequireReceiver);
    }

    public void ShowHideSettingMenu(string parameter)
    {
        switch (parameter)
        {
            case "hide":
                // Hiding settings simulates a pause-button click; "show" does nothing here.
                GameObject.Find("Pause Button").SendMessage("OnClick");
                break;
            case "show":

                break;
        }
    }

    void OnEscape()
    {
        GUIManager gUIManager = (GUIManager)FindObjectOfType(typeof(GUIManager));
        // When not paused, Escape clicks the pause button; when paused, it clicks the main menu
        // button. The flag comes from the first GUIManager found in the scene.
        if (!gUIManager.pauseGame)
        {
            GameObject exitButton = GameObject.Find("Pause Button");
            if (exitButton)
            {
                exitButton.SendMessage("OnClick");
            }
        }
        else
        {
            GameObject exitButton = GameObject.Find("Main Menu Button");
            if (exitButton)
            {
                exitButton.SendMessage("OnClick");


            }
        }
    }

    void ProModeClicked()
    {

        EncryptedPlayerPrefs.SetInt("ProModeCamera", 0);
        // Switching the button off and on again makes its components run OnDisable and OnEnable,
        // so they can re-read the saved value.
        proModeButton.SetActive(false);
        proModeButton.SetActive(true);

    }

    public GameObject settingsPrefab;
    public GameObject pauseMenuObject;
    public GameObject leaderboardMenuObject;
    public GameObject everyplaybutton;
    public GameObject chatbutton;
    public GameObject[] restoreObjects;
    private Dictionary<GameObject, bool> restoreObjectList;
    public bool pauseGame = false;
    public GameObject xpAnimation;

    public GameObject directorButton;
    public GameObject proModeButton;
    public GameObject raceTimerButton;
    public GameObject likesAnimation;
    public UILabel likeLabel;
    public UIAnchor[] widgetsToMoveForAd;

    public GameObject hangoutChat;
    public GameObject spectatorChat;

   
    public GameObject teamButton;     
    public ChangeTarget ChangeTargetButton;

    public void HideControls()
    {

        // Needs at least two entries in restoreObjects, taken by position, and acts on the
        // singleton instead of this component.
        GUIManager.instance.restoreObjects[0].SetActive(false);
        GUIManager.instance.restoreObjects[1].SetActive(false);
    }

    public void ShowControls()
    {

        GUIManager.instance.restoreObjects[0].SetActive(true);
        GUIManager.instance.restoreObjects[1].SetActive(true);
    }

    public void OnReplayStarted()
    {
        // Hides the controls, rank labels and camera button. The EveryPlay and inbox buttons are
        // hidden only in multiplayer, which matches the set OnReplayEnded shows again.
        HideControls();

        GameObject tmp = null;

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Ranklabel");
        if (tmp != null)
        {
            tmp.SetActive(false);
        }

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Ranklabel2");
        if (tmp != null)
        {
            tmp.SetActive(false);
        }

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Camera Button");
        if (tmp != null)
        {
            tmp.SetActive(false);
        }

        if (GameSession.Instance.mode == GameSession.Mode.Multiplayer)
        {
            tmp = System.Array.Find(this.restoreObjects, x => x.name == "EveryPlay Button");
            if (tmp != null)
            {
                tmp.SetActive(false);
            }
            tmp = System.Array.Find(this.restoreObjects, x => x.name == "inboxButton");
            if (tmp != null)
            {
                tmp.SetActive(false);
            }
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "pause");
        if (tmp != null)
        {
            // For the entry named pause, its parent is switched instead, which also affects that
            // parent's other children.
            tmp.transform.parent.gameObject.SetActive(false);

        }
        
    }

    public void OnReplayEnded()
    {
        GameObject tmp = null;

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Ranklabel");
        if (tmp != null)
        {
            tmp.SetActive(true);
        }

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Anchor - Ranklabel2");
        if (tmp != null)
        {
            tmp.SetActive(true);
        }

        tmp = System.Array.Find(this.restoreObjects, x => x.name == "Camera Button");
        if (tmp != null)
        {
            tmp.SetActive(true);
        }

        if (GameSession.Instance.mode == GameSession.Mode.Multiplayer)
        {
            tmp = System.Array.Find(this.restoreObjects, x => x.name == "EveryPlay Button");
            if (tmp != null)
            {
                tmp.SetActive(true);
            }
            tmp = System.Array.Find(this.restoreObjects, x => x.name == "inboxButton");
            if (tmp != null)
            {
                tmp.SetActive(true);
            }
        }
        tmp = System.Array.Find(this.restoreObjects, x => x.name == "pause");
        if (tmp != null)
        {
            tmp.transform.parent.gameObject.SetActive(true);

        }

        // The controls are switched on whatever their state was before the replay.
        ShowControls();
    }

    public void ShowSettings()
    {

        GuiManager.SetGui("Settings_ingame", string.Empty);

    }

    public void ShowTeamSelection()
    {
       

        if (GameSession.Instance.mode == GameSession.Mode.Multiplayer)
        {
            TeamSelection.Instance.gameObject.SetActive(true);
        }

    }

    public void Resume()
    {

        // Simulates a press and a click on the pause button to leave pause, then refreshes the
        // team rank.
        GameObject exitButton = GameObject.Find("Pause Button");
        if (exitButton)
        {
            exitButton.SendMessage("OnPress",true);
            exitButton.SendMessage("OnClick");
        }
        else
        {
            Debug.LogError(" can not find Pause Button");
        }

        GameSession.Instance.updateTeamRank();

    }

    private readonly Dictionary<GameObject, bool> replayObjectList = new Dictionary<GameObject, bool>();

    private void saveInGameGUI()
    {
        // Rebuilds the snapshot on each pause. An entry that was already inactive is recorded as
        // false, hidden, and set back to false on resume, so it stays hidden.
        restoreObjectList.Clear();
        restoreObjectList = new Dictionary<GameObject, bool>();
        foreach (GameObject guiObject in this.restoreObjects)
        {
            Traverse(guiObject);
        }

        foreach (KeyValuePair<GameObject, bool> pair in restoreObjectList)
        {
            pair.Key.SetActive(false);
        }
    }

    private void restoreInGameGUI()
    {

        // Before any pause the dictionary is empty, so this does nothing.
        foreach (KeyValuePair<GameObject, bool> pair in restoreObjectList)
        {
            pair.Key.SetActive(pair.Value);
        }
    }

    private void Traverse(GameObject obj)
    {
        // Records only the listed object, not its children. Null entries are logged and skipped,
        // and a duplicate keeps the state from its first occurrence.
        if (obj == null)
        {
            Debug.LogError(" obj is null check GUIManager");
            return;
        }
        if (!restoreObjectList.ContainsKey(obj))
        {
            restoreObjectList.Add(obj, obj.activeSelf);
        }

    }
}
