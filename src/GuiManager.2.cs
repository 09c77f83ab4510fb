/*
 * Keeps a tree of on-screen GUI objects and a large set of one-off dialogs built from Resources
 * prefabs. Root screens sit in gui_stack, and each element can hold a stack of child screens.
 * SetGui replaces either all roots or one parent's children, and PushGui stacks a new screen and
 * destroys the object of the one it covers while keeping its entry. OnEscape and Pop remove the
 * deepest element on the top chain, and handle_gui_escape rebuilds the newly exposed element by
 * loading its stored name as a Resources path. The static Show* helpers create dialogs, progress
 * indicators and labels, wire their buttons to a sender and an action name, and remember the last
 * of each kind so that showing a new one destroys the previous one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Most members are static and work on static fields. The MonoBehaviour instance supplies Update
/// and FixedUpdate, the message label and its parent transform, and a receiver GameObject for
/// button actions such as onQuitApplication.
/// </summary>
public class GuiManager : MonoBehaviour 
{
	/// <summary>
	/// Kinds of insertion an element can record in its addType field.
	/// </summary>
	public enum GuiAddType
	{
		None,
		ReplaceLast,
		ReplaceAll,
		AddStack,
	}
	/// <summary>
	/// Node of the GUI tree: one screen object plus a stack of child screens. peek_gui only ever
	/// follows the top child of each node, so lookups walk a single chain from the top root
	/// downward.
	/// </summary>
	public class GuiElement
	{
		/// <summary>
		/// Null for entries in gui_stack. handle_gui_escape uses this to choose between popping
		/// gui_stack and popping the parent's childs.
		/// </summary>
		public GuiElement parent;
		public GuiAddType addType;
		/// <summary>
		/// Copied from the GameObject's name. peek_gui matches on it, and when guiObj has been
		/// destroyed it is passed to createGui as the Resources path to rebuild the screen. It
		/// therefore only rebuilds correctly when the name equals a prefab path, as it does for
		/// objects made by SetGui(string) and PushGui(string).
		/// </summary>
		public string name;
		/// <summary>
		/// Can be null while another screen covers this one, because PushGui destroys the covered
		/// object but keeps the element.
		/// </summary>
		public GameObject guiObj;
		public Stack<GuiElement> childs = new Stack<GuiElement>();
		
		/// <summary>
		/// Pops each child and destroys it together with its whole subtree through the static
		/// clear. Afterwards childs is empty, while this element's own object is left alone.
		/// </summary>
		public void ClearChilds()
		{
			while(childs.Count > 0)
			{
				GuiElement ge = childs.Pop();
				clear(ge);
			}
		}
	}
	

    /// <summary>
    /// Update trims only destroyed (null) entries from the front of this list. It stops at the
    /// first live entry, so a null entry behind a live one stays in place.
    /// </summary>
    public static List<MonoBehaviour> KeyboardReceivers = new List<MonoBehaviour>();

	/// <summary>
	/// The top entry is the current root screen. Lower entries may have a null guiObj after PushGui
	/// and get rebuilt by name when they are uncovered.
	/// </summary>
	public static Stack<GuiElement> gui_stack = new Stack<GuiElement>();



	private static GuiManager _instance;
	/// <summary>
	/// Awake normally sets _instance directly. The scene search runs only while it is null,
	/// including after the object is destroyed, because Unity's overloaded null check treats a
	/// destroyed object as null.
	/// </summary>
	public static GuiManager instance 
	{
		get
		{ 
			if(_instance==null)
			{
				_instance=FindObjectOfType(typeof(GuiManager)) as GuiManager;
				
			}
			return _instance;
		}
		 
	}
	
	/// <summary>
	/// Shared label. FixedUpdate hides it when messageTime runs out, and its parent transform is
	/// where ShowLabelMesasge and ShowCustomLabelMesasge attach their labels.
	/// </summary>
	public UILabelDynamic message;
	/// <summary>
	/// Seconds left before the message label is hidden. It only counts down while the label is
	/// enabled.
	/// </summary>
	float messageTime;
	
	/// <summary>
	/// Registers the instance before any Start runs, so the static helpers that use
	/// instance.gameObject or instance.message see it without a scene search. The label starts
	/// hidden.
	/// </summary>
	void Awake()
	{
		_instance = this;
		if(message!=null)
		message.enabled = false;
	}
	void Start()
	{
		message.TextKey = "";
	}
	
    /// <summary>
    /// Counts down in fixed steps and hides the label on the first step that finds the time at or
    /// below zero. For example, with messageTime 1 and fixedDeltaTime 0.02, about 50 steps subtract
    /// the time and the following step calls HideMessage.
    /// </summary>
    void FixedUpdate() 
	{
        if (message == null) return;
		if(message.enabled)
			if(messageTime <= 0)
			{
				HideMessage();
			}
			else
			{
				messageTime -= Time.fixedDeltaTime;
			}
	}
		
    /// <summary>
    /// Destroys the element's object first, if it still exists, and then recurses into its children
    /// depth first. DestroyImmediate removes the objects at once, so callers can build replacements
    /// in the same frame without both being present.
    /// </summary>
    static void clear(GuiElement gui)
    {
        if (gui.guiObj)
        {
            DestroyImmediate(gui.guiObj);
        }

        while (gui.childs.Count > 0)
        {
            GuiElement g = gui.childs.Pop();
            clear(g);
        }
    }
    
	/// <summary>
	/// Pops roots from the top down and destroys each subtree. It also removes the progress
	/// indicator, re-enables camera rotation and its arrow when input is enabled, and closes a
	/// visible inbox. lastMsg and lastLabel are not touched here.
	/// </summary>
	public static void ClearGui()
	{
		while (gui_stack.Count > 0)
		{
			GuiElement g = gui_stack.Pop();
			clear(g);
		}

		DestroyLastProgress();

        if (CameraRotate.instance != null)
        {
            CameraRotate.instance.DisableRotating = 0;
            if (CameraRotate.instance.inputEnabled)
                CameraRotate.instance.ShowArrow();
        }

		if(InboxUIHandler.isVisible && InboxUIHandler.instance != null)
		{
			InboxUIHandler.instance.OnClose();
		}
	}
	
    /// <summary>
    /// Counts root screens only; children of a root are not included.
    /// </summary>
    public static int ElementsCount
    {
        get { return gui_stack.Count; }
    }

    /// <summary>
    /// Loads the prefab at the Resources path and instantiates it. The copy is named after the path
    /// unless prefabName is given: createGui("claim_reward") yields "claim_reward", while
    /// createGui("Messages/Connecting","Progress") yields "Progress". A missing prefab is logged
    /// and gives null, which ShowBuyGUI and ShowBuyWheelGUI check for.
    /// </summary>
    static GameObject createGui(string prefab,string prefabName="")
    {
        var original = Resources.Load<GameObject>(prefab);
        if (original == null)
        {
            Debug.LogError("Can not find prefab " + prefab);
            return null;
        }
        
        var go = (GameObject)GameObject.Instantiate(original);

        if (string.IsNullOrEmpty(prefabName))
        {
            go.name = prefab;
        }
        else
        {
            go.name = prefabName;
        }

        return go;
    }



    /// <summary>
    /// With no parent name, gui becomes the only root screen. With a parent name, that element is
    /// looked up on the current top chain through peek_gui, all its children are destroyed, and gui
    /// becomes its only child. The element name is copied from gui.name, so later rebuilds depend
    /// on that name being a prefab path.
    /// </summary>
    public static GameObject SetGui(GameObject gui, string parent="")
	{
		if(gui == null)
		{   
			Debug.LogError("gui is null");
			return null;
		}
		
		
		
		if(string.IsNullOrEmpty(parent))
		{
			// ClearGui runs first, so every existing screen, the progress indicator and the camera
			// rotation lock are reset before the new root is pushed.
			ClearGui();
			
			GuiElement ge = new GuiElement();
			ge.name = gui.name;
			ge.guiObj = gui;
			gui_stack.Push(ge);
			return ge.guiObj;
		}
		else
		{
            // The parent must be the top root or a top child somewhere down its chain; other
            // elements are not searched by peek_gui.
            GuiElement pge = peek_gui(parent);
            pge.ClearChilds();

            GuiElement ge = new GuiElement();
            ge.name = gui.name;
            ge.parent = pge;
            ge.guiObj = gui;

            pge.childs.Push(ge);
            return ge.guiObj;
		}
    }
	
	/// <summary>
	/// createGui names the object after the path, so the element's name is a path that
	/// handle_gui_escape can later reload.
	/// </summary>
	public static GameObject SetGui(string gui,string parent="")
	{
		return SetGui(createGui(gui,""),parent);
	}


	/// <summary>
	/// Stacks a screen without clearing the others. For a root, the current top's object is
	/// destroyed but its entry stays, so escaping back rebuilds it. For a child, the parent's top
	/// child object is destroyed, and that entry is popped only when its name equals the new
	/// object's name. For example, if childs holds [A], pushing B leaves [A(null), B], while
	/// pushing A again leaves just the new A.
	/// </summary>
	public static GameObject PushGui(GameObject guiObj, string parent="")
	{
		
		if(!string.IsNullOrEmpty(parent))
        {
			GuiElement ge_parent  = peek_gui(parent);
			GuiElement ge = new GuiElement();
			ge.parent = ge_parent;
			
            ge.name = guiObj.name;
            ge.guiObj = guiObj;
			
			// When the named parent is not on the top chain, the error is logged and the object is
			// still returned, but the new element is not added to any stack.
			if(ge_parent == null)
			{
				Debug.LogError("Can not find : " + parent);
			}
			else
			{
				if(ge_parent.childs.Count > 0)
				{
					GuiElement cge = ge_parent.childs.Peek();
					// The destroyed child keeps its entry unless it is replaced below, so an
					// escape from the new screen rebuilds it through createGui(name).
					GameObject.DestroyImmediate(cge.guiObj);
					
					if(cge.name == guiObj.name)
					{
						ge_parent.childs.Pop();
					}
					
					
				}
				ge_parent.childs.Push(ge);
			}
        }
        else
        {
            GuiElement ge = new GuiElement();
            ge.name = guiObj.name;
            ge.guiObj = guiObj;
            // The root branch has no name check, so pushing the same screen twice leaves two
            // entries, and the lower one is rebuilt when the upper one is escaped.
            if (gui_stack.Count > 0)
            {
                GuiElement ge1 = gui_stack.Peek();
				GameObject.DestroyImmediate(ge1.guiObj);
            }
            
            gui_stack.Push(ge);
        }
		return guiObj;
	}

    public static GameObject PushGui(string gui, string parent = "")
    {
		return PushGui(createGui(gui,""), parent);
    }

    /// <summary>
    /// Closes the deepest element on the top chain, the same single step OnEscape performs. It
    /// skips OnEscape's special cases, and it does nothing when that element's object has already
    /// been destroyed.
    /// </summary>
    public static void Pop()
    {
        GuiElement ge = peek_gui();
	    if(ge != null && ge.guiObj != null)
	    {
		   handle_gui_escape(ge);
	    }
    }

    /// <summary>
    /// Without a name, it returns the deepest element reached by following top children from the
    /// top root. With a name, it checks the top root and then each top child down that chain, and
    /// returns null if none matches. For example, with root "menu" whose childs top is "garage",
    /// which in turn holds "paint": peek_gui() gives paint, peek_gui("garage") gives garage, and a
    /// child lower in menu.childs gives null.
    /// </summary>
    static GuiElement peek_gui(string name="")
    {
		if(gui_stack.Count == 0)
			return null;
		
        if (string.IsNullOrEmpty(name))
        {
            GuiElement ge = gui_stack.Peek();
            while (ge.childs.Count > 0)
            {
                ge = ge.childs.Peek();
            }
            return ge;
        }
        else
        {
            GuiElement s = gui_stack.Peek();
            if (s.name == name)
            {
                return s;
            }

            while (s.childs.Count > 0)
            {
                s = s.childs.Peek();
                if (s.name == name)
                    return s;
            }
            return null;
        }
    }

    /// <summary>
    /// Escape is handled first and ends this frame's work. The Menu key is consumed without action.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OnEscape();
            return;
        }

        if(Input.GetKeyDown(KeyCode.Menu))
        {
            return;
        }

        // Drops destroyed receivers from the front of the list one at a time, and stops at the
        // first live one or when the list is empty.
        while(KeyboardReceivers.Count > 0)
        {
            if(KeyboardReceivers[0] == null)
            {
                KeyboardReceivers.RemoveAt(0);
                continue;
            }
            break;
        }
    }

	/// <summary>
	/// The last dialog, progress indicator and label shown. Each Show* helper of a kind destroys
	/// the stored object before creating the next one. Destroy is deferred to the end of the frame,
	/// and Unity's null check makes a second destroy of the same object a no-op.
	/// </summary>
	static GameObject lastMsg = null;
	static GameObject lastProgress = null;
	static GameObject lastLabel = null;
	
	
    /// <summary>
    /// Runs its checks in order. If the team selection panel is open and the local player already
    /// has a FootballTeam custom property, it only closes that panel. Otherwise it sends back to a
    /// visible inbox, then closes GUI elements. When no GUI element is left, it presses the pause
    /// button in scenes with RelayGUIInput, or shows a quit confirmation in the garage scene.
    /// </summary>
    public static void OnEscape()
    {
		if (TeamSelection.Instance != null && TeamSelection.Instance.gameObject.activeInHierarchy && PhotonNetwork.player != null && PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
		{
			TeamSelection.Instance.gameObject.SetActive(false);
		    Debug.Log("================ escape ");
			return;
		}


		// There is no return here, so the same key press also closes the top GUI element below.
		if(InboxUIHandler.isVisible)
		{
			InboxUIHandler.instance.OnBack();
		}

		GuiElement ge = peek_gui();

		// Elements whose objects were destroyed are escaped one by one, and each logs an error in
		// handle_gui_escape. The loop reaches either a live element or an empty chain.
		while(ge != null && ge.guiObj == null)
		{
			handle_gui_escape(ge);
			ge = peek_gui();
			}

		if(ge != null && ge.guiObj != null)
		{
			handle_gui_escape(ge);
		}
		else
		{
			// The pause button is found by GameObject name and sent OnPress(true) followed by
			// OnClick, which imitates a tap on it.
			if(RelayGUIInput.instance != null)
			{
				GameObject pauseButton = GameObject.Find("Pause Button");
				if(pauseButton != null)
				{
					pauseButton.SendMessage("OnPress", true);
					pauseButton.SendMessage("OnClick");
				}
				else
					Debug.LogError(" can not find Pause Button");
			}
            else if (NetworkChecker.IsGarage(Application.loadedLevelName))
			{
				// The manager is the sender, so the dialog's buttons target onQuitApplication and
				// ignoreQuitApplication on this object. SetGui then makes it the only root screen,
				// so a second escape closes it through handle_gui_escape.
				GameObject quit = ShowApplicationQuitConfirmation(instance.gameObject);

				SetGui(quit);
			}
            
		}


        // After all of this, once no root screen is left, camera rotation is unlocked.
        if (gui_stack.Count == 0 && CameraRotate.instance != null)
        {
            CameraRotate.instance.DisableRotating = 0;
        }
    }


    /// <summary>
    /// Action of the quit confirmation's first button; it closes the application.
    /// </summary>
    void onQuitApplication()
    {
		Application.Quit();
    }
    void ignoreQuitApplication()
    {

    }

    /// <summary>
    /// Destroys the element's object and removes the element from its own stack: gui_stack for
    /// roots, the parent's childs otherwise. If the element now on top of that stack lost its
    /// object while covered, it is rebuilt by loading its name through createGui. The root branch
    /// pops gui_stack's top without comparing it to gui, so callers pass the result of peek_gui.
    /// </summary>
    static void handle_gui_escape(GuiElement gui)
    {
        Debug.Log("handle_gui_escape : " + gui.name);
        if (gui.guiObj != null)
        {
            DestroyImmediate(gui.guiObj);
        }
        else
        {
            Debug.LogError("Can not find " + gui.name);
        }

        GuiElement ge = null;

        if (gui.parent == null)
        {
            gui_stack.Pop();

            if (gui_stack.Count > 0)
            {
                ge = gui_stack.Peek();
				if(ge.guiObj == null)
				{
					 ge.guiObj = createGui(ge.name);
				}
            }       
        }
        else
        {
			if(gui.parent.childs.Count > 0)
			{
				// The popped child is expected to be gui. When it isn't, the mismatch is logged,
				// but the popped element stays removed and the next child is still exposed.
				ge = gui.parent.childs.Pop();
				if(ge != gui)
				{
					Debug.LogError("Poped gui and last gui are not same ");
				}
				
				if(gui.parent.childs.Count > 0)
				{
					ge = gui.parent.childs.Peek();	
		            if(ge.guiObj == null)
		            {
		                ge.guiObj = createGui(ge.name);
		            }
				}
			}
        }


        // Closing this named screen also destroys all its siblings and then escapes its parent
        // recursively, so the parent closes along with it.
        if (gui.name == "select_mode_gui")
        {
            gui.parent.ClearChilds();
            handle_gui_escape(gui.parent);
        }

    }

	/// <summary>
	/// Both of these just destroy the last dialog shown.
	/// </summary>
	public static void DestroyOkMessage()
	{
		DestroyLastMessage();
	}
	public static void DestroyMessageTwoButtons()
	{
		DestroyLastMessage();
	}
	


    /// <summary>
    /// The camera that draws the label is three transform levels above it, and disabling that
    /// camera hides the whole message panel.
    /// </summary>
    void HideMessage()
    {
		if (message == null)
			return;
		
        message.transform.parent.parent.parent.camera.enabled = false;
        message.enabled = false;
    }


    void showProfileConflict()
    {
    }
    static void ShowProfileConflict(GameObject sender,string message,
        string button1Text,string button2Text,
        string button1Command,string button2Command,string extraInfo="")
    {

    }

    /// <summary>
    /// SetGui with a path replaces the whole GUI with the reward screen. debugIndex receives the
    /// reward count and is logged, so showing 3 rewards logs index 3.
    /// </summary>
    public static RewardClaimGui ShowRewardClaim(List<RewardsChecker.MergedReward> rewards)
    {
        GameObject rewardClaimGUI = SetGui("claim_reward");
        
        RewardClaimGui gui = rewardClaimGUI.GetComponent<RewardClaimGui>();
        
        gui.Rewards = rewards;
        gui.debugIndex = rewards.Count;

        Debug.Log("Show RewardClaimGui : index  " + gui.debugIndex);
        return gui;
    }


	/// <summary>
	/// Unity calls this after a scene loads; clearing the GUI resets the stacks, progress indicator
	/// and camera state for the new scene.
	/// </summary>
	void OnLevelWasLoaded()
	{
		ClearGui();
	}


	#region CreateGuiManager Messages
	/// <summary>
	/// Same load, instantiate and name sequence as createGui, but without the missing-prefab check,
	/// and the object is always named after the path.
	/// </summary>
	GameObject createMessage(string prefabName)
	{
		GameObject gobj = (GameObject)Resources.Load(prefabName, typeof(GameObject));
		GameObject go = (GameObject)GameObject.Instantiate(gobj);
		go.name = prefabName;
		return go;
	}
	#endregion
	public static void DestroyLastMessage()
	{
		if(lastMsg != null)
			Destroy(lastMsg);
	}

    /// <summary>
    /// Input change callback set up by ShowEnterNameMessage. It shows the OK button only when the
    /// text has something other than whitespace, so "  " hides it and " Bob " shows it.
    /// </summary>
    void onPlayerNameChanged(MessageInput input)
    {
        if(input.Text.Trim() == string.Empty)
        {
            input.Owner.Buttons[0].gameObject.SetActive(false);
        }
        else
        {
            input.Owner.Buttons[0].gameObject.SetActive(true);
        }
    }
	
    /// <summary>
    /// Routes the name input's change events to this manager's onPlayerNameChanged, and hides OK up
    /// front when no default name is given. This dialog is not stored in lastMsg, so later dialogs
    /// do not destroy it.
    /// </summary>
    public static GameObject ShowEnterNameMessage(GameObject sender, string defaultName)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/EnterName");
		Message msg = go.GetComponent<Message>();

        msg.Inputs[0].Receiver = instance.gameObject;
        msg.Inputs[0].Action = "onPlayerNameChanged";
        msg.Inputs[0].Text = defaultName;

        if(string.IsNullOrEmpty(defaultName))
        {
            msg.Buttons[0].gameObject.SetActive(false);
        }

		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "OnOK";

		return go;

    }
    /// <summary>
    /// Follows the usual dialog pattern: remove the progress indicator and the previous dialog,
    /// create the prefab, point each button's Receiver and Action at the sender, then store the new
    /// dialog in lastMsg. Button 0 carries the confirming action and button 1 the cancelling one.
    /// </summary>
    public static GameObject ShowEnterEmailMessage(GameObject sender, string defaultInput)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/EnterEmail");
        Message msg = go.GetComponent<Message>();
        msg.Inputs[0].Text = defaultInput;
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnOK";
        msg.Buttons[1].Receiver = sender;
        msg.Buttons[1].Action = "OnCancel";
        lastMsg = go;
        return go;

    }
    
    /// <summary>
    /// The captcha text goes into the second caption; caption indexes refer to the prefab's own
    /// Captions array.
    /// </summary>
    public static GameObject ShowCaptchaMessage(GameObject sender, string captchaString)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/Captcha");
        Message msg = go.GetComponent<Message>();
        msg.Captions[1].Text = captchaString;
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnOK";
        msg.Buttons[1].Receiver = sender;
        msg.Buttons[1].Action = "OnCancel";
        lastMsg = go;
        return go;

    }

	public static GameObject ShowEditPlayerName(GameObject sender, string defaultName)
	{

        DestroyLastProgress();
        DestroyLastMessage();
		GameObject go = createGui("Messages/EditPlayerName");
		Message msg = go.GetComponent<Message>();
		msg.Inputs[0].Text = defaultName;
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "OnOKEditPlayerName";
		msg.Buttons[1].Receiver = sender;
		msg.Buttons[1].Action = "OnCancelEditPlayerName";
		lastMsg = go;
		return go;
		
	}

    public static GameObject ShowEditEmail(GameObject sender, string defaultEmail)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/EditEmail");
        Message msg = go.GetComponent<Message>();
        msg.Inputs[0].Text = defaultEmail;
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnOKEditPlayerEmail";
        msg.Buttons[1].Receiver = sender;
        msg.Buttons[1].Action = "OnCancelEditPlayerEmail";
        lastMsg = go;
        return go;

    }

    public static GameObject ShowEnterPasswordMessage(GameObject sender)
    {

		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/EnterPassword");
        Message msg = go.GetComponent<Message>();
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnPasswordSubmit";
        msg.Buttons[1].Receiver = sender;
        msg.Buttons[1].Action = "OnPasswordCancel";
        lastMsg = go;
        return go;
		
    }
    
    public static GameObject ShowApplicationQuitConfirmation(GameObject sender)
    {

		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/ApplicationQuitConfirmation");
			Message msg = go.GetComponent<Message>();
			
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "onQuitApplication";
			msg.Buttons[1].Receiver = sender;
			msg.Buttons[1].Action = "ignoreQuitApplication";
			
			lastMsg = go;
        return go;
    }
	/// <summary>
	/// The second button gets an empty action name, so only the first button calls the sender.
	/// </summary>
	public static GameObject ShowInGameExitConfirmation(GameObject sender)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/InGameExit");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "OnExit";
		msg.Buttons[1].Receiver = sender;
		msg.Buttons[1].Action = "";

		lastMsg = go;
		return go;
	}
    public static GameObject ShowSaveConfirmation(GameObject sender)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/SaveConfirmation");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "OnMessageSave";
			msg.Buttons[1].Receiver = sender;
			msg.Buttons[1].Action = "OnMessageDiscard";
			lastMsg = go;
        return go;
    }
    /// <summary>
    /// Only button 0 is wired, to DoClear; any other button keeps whatever the prefab defines.
    /// </summary>
    public static GameObject ShowDeleteConfirmation(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/DeleteConfirmation");
        Message msg = go.GetComponent<Message>();
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "DoClear";
        lastMsg = go;
        return go;
    }
    public static GameObject ShowReportMessage(GameObject sender)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/ReportPlayer");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "_DoReportOK";
			lastMsg = go;
        return go;
    }

    /// <summary>
    /// Each call creates a new material with the "Unlit/Transparent Colored" shader and the given
    /// texture, and assigns it to the UITexture on the child named "image".
    /// </summary>
    public static GameObject ShowUploadImageMessage(GameObject sender, Texture2D image)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/UploadImage");
            Message msg = go.GetComponent<Message>();
            msg.Buttons[0].Receiver = sender;
            msg.Buttons[0].Action = "_DoUploadOK";
            msg.Buttons[1].Receiver = sender;
            msg.Buttons[1].Action = "_DoUploadCancel";

            var imageWidget = utiles.findChildByName(go, "image", false).GetComponent<UITexture>();
            var newMat = new Material(Shader.Find("Unlit/Transparent Colored"));
            newMat.mainTexture = image;
            imageWidget.material = newMat;

            lastMsg = go;
        return go;
    }
    /// <summary>
    /// The player's name fills caption 1. The same caption slot holds the player name in the
    /// friend, chat, invite and join dialogs below.
    /// </summary>
    public static GameObject ShowMuteMessage(GameObject sender,string playerName)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/MutePlayer");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "_DoMuteOK";
			msg.Captions[1].Text = playerName;
			
			
			lastMsg = go;
        return go;
    }
	public static GameObject ShowAddFriendMessage(GameObject sender,string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/AddFriend");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoAddFriendOK";
		msg.Captions[1].Text = playerName;
		
		lastMsg = go;
		return go;
	}
	
	public static GameObject ShowDeleteChatMessage(GameObject sender,string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/DeleteChat");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoDelete";
		msg.Captions[1].Text = playerName;
		
		
		lastMsg = go;
		return go;
	}
	public static GameObject ShowDeleteFriendMessage(GameObject sender,string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/DeleteFriend");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoDeleteFriendOk";
		msg.Captions[1].Text = playerName;
		
		lastMsg = go;
		return go;
	}
	public static GameObject ShowMuteFriendMessage(GameObject sender,string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/MuteFriend");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoMuteFriendOK";
		msg.Captions[1].Text = playerName;
		
		lastMsg = go;
		return go;
	}
	public static GameObject ShowBlockFriendMessage(GameObject sender,string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/BlockFriend");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoBlockFriendOK";
		msg.Captions[1].Text = playerName;
		
		lastMsg = go;
		return go;
	}

	/// <summary>
	/// The prefab name comes from the caller and is looked up under Messages/. Null is returned
	/// when it doesn't exist, before any component access.
	/// </summary>
	public static GameObject ShowBuyGUI(GameObject sender,string gui)
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/"+gui);
		if(go == null)
			return null;
		
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "DoBuy";
		
		lastMsg = go;
		return go;
	}
	
	
	/// <summary>
	/// Sets the title caption and points the first button at DoBuy on the sender; a missing prefab
	/// returns null the same way as ShowBuyGUI.
	/// </summary>
	public static GameObject ShowBuyWheelGUI(GameObject sender,string title)
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/Buy_wheels");
		if(go == null)
			return null;
		
		Message msg = go.GetComponent<Message>();
		msg.Captions[0].Text = title;
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "DoBuy";
		
		lastMsg = go;
		return go;
	}
	public static GameObject ShowUserIsBlockedMessage(GameObject sender,string playerName)
	{
		
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/UserIsBlocked");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "";
		msg.Captions[1].Text = playerName;
		
		lastMsg = go;
		return go;
	}
	
	#region CreateGuiManager Messages
    /// <summary>
    /// Caption 0 holds the player name, while the input starts with defaultInput; OK and Cancel
    /// both go to the sender.
    /// </summary>
    public static GameObject ShowPrivateMessage(GameObject sender, string defaultInput, string playerName)
    {
		
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/PrivateMessage");
			Message msg = go.GetComponent<Message>();
			msg.Inputs[0].Text = defaultInput;
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "OnOK";
			msg.Captions[0].Text = playerName;
			msg.Buttons[1].Receiver = sender;
			msg.Buttons[1].Action = "OnCancel";
			
			lastMsg = go;
        return go;
    }
    public static GameObject ShowInviteMessage(GameObject sender,string playerName)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/InvitePlayer");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "_DoInviteOK";
			msg.Captions[1].Text = playerName;
			
			lastMsg = go;
        return go;
    }
    public static GameObject ShowJoinMessage(GameObject sender,string playerName)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/JoinPlayer");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "_DoJoinOK";
			msg.Captions[1].Text = playerName;
			
			lastMsg = go;
        return go;
    }

	public static GameObject ShowKickPlayerFromClubConfirmation(GameObject sender, string playerName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/KickPlayerFormClubConfirmation");
		Message msg = go.GetComponent<Message>();
		msg.Captions[1].Text = playerName;
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "DoKick";
		
		lastMsg = go;
		return go;
	}
	
	/// <summary>
	/// Shows a fixed prefab without wiring any button, so its buttons keep the actions the prefab
	/// defines.
	/// </summary>
	public static GameObject ShowNoMemberSelected()
	{

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/NoMemberSelected");
		Message msg = go.GetComponent<Message>();
		
		lastMsg = go;
		return go;
	}

    public static GameObject ShowReportImageConfirmation(GameObject sender)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/ReportImageConfirmation");
        Message msg = go.GetComponent<Message>();
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnReportImageOk";

        lastMsg = go;
        return go;
    }

    public static GameObject ShowReportNameConfirmation(GameObject sender)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/ReportNameConfirmation");
        Message msg = go.GetComponent<Message>();
        msg.Buttons[0].Receiver = sender;
        msg.Buttons[0].Action = "OnReportNameOk";

        lastMsg = go;
        return go;
    }

    public static GameObject ShowLeaveClubConfirmation(GameObject sender)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/LeaveClubConfirmation");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "_DoLeaveOK";
			
			lastMsg = go;
        return go;
    }
     public static GameObject ShowReportClubConfirmation(GameObject sender)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/ReportClubConfirmation");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "_DoReportOK";
			
		lastMsg = go;
        return go;
    }
	
	public static GameObject ShowYouMustSignToGameCenter(GameObject sender)
	{
		
		DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/YouMustSignToGameCenter");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "SignIn";
			
		lastMsg = go;
        return go;
	}
	
	public static GameObject SelectYourFootballTeam(GameObject sender)
	{
		DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/SelectYourFootballTeamMessage");
		Message msg = go.GetComponent<Message>();
		
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "OnFootballRed";
		
		msg.Buttons[1].Receiver = sender;
		msg.Buttons[1].Action = "OnFootballBlue";
		
		lastMsg = go;
        return go;
	}
	
	public static GameObject ShowYouMustSignIn(GameObject sender)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/YouMustSignIn");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "SignIn";
			
			lastMsg = go;
        return go;
	}

    /// <summary>
    /// The ban time goes into caption 0 and the message text into caption 1.
    /// </summary>
    public static GameObject ShowBanMessage(GameObject sender,string message, string time)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/BanMessage");
			Message msg = go.GetComponent<Message>();
			msg.Captions[0].Text = time;
			msg.Captions[1].Text = message;
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "OnBanOk";
		
			lastMsg = go;
        return go;
	}
	/// <summary>
	/// Both the action name and the first button's text come from the caller. The text is set on
	/// the button's child UILabel named "label".
	/// </summary>
	public static GameObject ShowBetaTestersMessage(GameObject sender, string title, string message, string callback, string buttonText)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/BetaTesterMessage");
			Message msg = go.GetComponent<Message>();
		    msg.Captions[0].Text = title;
			msg.Captions[1].Text = message;
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = callback;

	    utiles.findChildByName<UILabel>(msg.Buttons[0], "label").text = buttonText;
        
			lastMsg = go;
        return go;
	}

	public static GameObject ShowSignOutConfirmation(GameObject sender)
	{

		DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/SignoutConfirmation");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "DoSignOut";
			
			lastMsg = go;
        return go;
	}

    public static GameObject ShowItemClaimConfirmation(GameObject sender,string itemName)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/ClaimItemConfirmation"); 
			Message msg = go.GetComponent<Message>();
			
			
			msg.Captions[1].Text = itemName;
			
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "OnYes";
			msg.Buttons[1].Receiver = sender;
			msg.Buttons[1].Action = "OnNo";
			lastMsg = go;
        return go;
	}
	
	
	#endregion

	#region CampaignGuiManager ReceiveMessages

	public static GameObject ShowYouAreNotInClubMessage()
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/YouAreNotInClub");
			Message msg = go.GetComponent<Message>();
			
			lastMsg = go;
        return go;
	}
    /// <summary>
    /// The "OKMessage" prefab is shared by several error helpers below; only caption 0 is set, and
    /// its button keeps the prefab's own action.
    /// </summary>
    public static GameObject ShowCreateClubError(string error)
    {

		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = error;
			lastMsg = go;
        return go;
    }
    public static GameObject ShowCreateClubMessage(GameObject sender,string message)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = message;
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "OnCreateClubOK";
			
			lastMsg = go;
        return go;
    }
    /// <summary>
    /// Logs an error and returns null without creating anything; the next method does the same.
    /// </summary>
    public static GameObject ShowCreateEventError(string error)
    {
		Debug.LogError("Is this used?!!!");
        return null;
    }
    public static GameObject ShowCreateEventMessage(GameObject sender,string eventTitle)
    {
        Debug.LogError("Is this used?!!!");
        return null;
    }
    public static GameObject ShowGetClubInfoMessage(string message)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = message;
			lastMsg = go;
        return go;
    }
	
	/// <summary>
	/// Only creates and tracks the prefab, with no Message component access.
	/// </summary>
	public static GameObject ShowWrongPasswordMessage()
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/WrongPassMessage");
			
			lastMsg = go;
        return go;
	}
	
    public static GameObject ShowJoinClubError(string error)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = error;
			lastMsg = go;
        return go;
    }
    public static GameObject ShowToggleLockClubError(string error)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = error;
			lastMsg = go;
        return go;
    }
    public static GameObject ShowClubKickError(string error)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = error;
			lastMsg = go;
        return go;
    }
    public static GameObject ShowReportPlayerMessage(string error)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
			Message msg = go.GetComponent<Message>();
			
			msg.Captions[0].Text = error;
			lastMsg = go;
        return go;
    }
	
	public static GameObject ShowEmailNotSupported()
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/EmailNotSupported");
			Message msg = go.GetComponent<Message>();
			
			lastMsg = go;
        return go;
	}
    public static GameObject ShowProfileIsReloaded(GameObject sender)
    {
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/ProfileIsReloaded");
			Message msg = go.GetComponent<Message>();
			msg.Buttons[0].Receiver = sender;
			msg.Buttons[0].Action = "LoadScene";
			lastMsg = go;
        return go;
    }
	public static GameObject ShowLogoutGameCenter()
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
        GameObject go = createGui("Messages/LogoutGameCenter");
			Message msg = go.GetComponent<Message>();
			lastMsg = go;
        return go;
	}

	public static GameObject ShowClaimFailed (GameObject sender)
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/ClaimFailed");
		Message msg = go.GetComponent<Message>();
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = "OnOK";
		lastMsg = go;
		return go;
	}

	public static GameObject ShowFailedToGetRewards (GameObject sender)
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/FailedToGetRewards");
		Message msg = go.GetComponent<Message>();
		lastMsg = go;
		return go;
	}

	#endregion

	public static GameObject ShowDontSkipVideoAd()
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/DontSkipVideoAd");
		Message msg = go.GetComponent<Message>();
		lastMsg = go;
		return go;
	}

	public static GameObject ShowNoAdAvailable()
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/NoAdAvailable");
		Message msg = go.GetComponent<Message>();
		lastMsg = go;
		return go;
	}
	
	public static GameObject ShowYouGotNosFromVideoAd()
	{
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/YouGotNosFromVideoAd");
		Message msg = go.GetComponent<Message>();
		lastMsg = go;
		return go;
	}

    public static GameObject ShowGoogleInAppDebugLabel(GameObject sender,string debugLabel)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
            Message msg = go.GetComponent<Message>();

            msg.Captions[0].Text =debugLabel;            
            lastMsg = go;
        return go;
    }
    public static GameObject ShowPurchaseFailedError(GameObject sender, string error)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
            Message msg = go.GetComponent<Message>();

            msg.Captions[0].Text = error;
            lastMsg = go;
        return go;
    }
    public static GameObject ShowRestoreFailedError(GameObject sender, string error)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
            Message msg = go.GetComponent<Message>();
            msg.Captions[0].Text = error;
            lastMsg = go;
        return go;
    }
    public static GameObject ShowProductNotFound(GameObject sender, string pID)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/ProductNotFound");
            Message msg = go.GetComponent<Message>();
            msg.Captions[1].Text = pID;
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowBuySubscription(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/Subscribe");
            Message msg = go.GetComponent<Message>();
            
            msg.Buttons[0].Receiver = sender;
            msg.Buttons[0].Action = "_OnBuy";
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowYouAreOnSubscription(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/YouAreOnSubscription");
            Message msg = go.GetComponent<Message>();
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowNoProductToPurchase(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/NoProductToPurchase");
            Message msg = go.GetComponent<Message>();
            
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowNoPlayerFound(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/NoPlayerFound");
            Message msg = go.GetComponent<Message>();
            
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowRestoreDone(GameObject sender)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/RestoreDone");
            Message msg = go.GetComponent<Message>();
            lastMsg = go;
        return go;
    }
    
    
    
    public static GameObject ShowCongratulationsYouOwn(GameObject sender, string itemName)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/CongratulationsYouOwn");
            Message msg = go.GetComponent<Message>();
            msg.Captions[1].Text = itemName;
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowConnectThenTryAgain(GameObject sender)
    {
		
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/ConnectThenTryAgain");
            Message msg = go.GetComponent<Message>();
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowPMError(GameObject sender)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/PMError");
            Message msg = go.GetComponent<Message>();
            lastMsg = go;
        return go;
    }
    
    public static GameObject ShowServerNotRespondingTryLater(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/ServerNotRespondingTryLater");
        Message msg = go.GetComponent<Message>();
        lastMsg = go;
        return go;
    }
    
    /// <summary>
    /// The first button is rewired only when an action name is given; otherwise it keeps the
    /// prefab's own setup.
    /// </summary>
    public static GameObject ShowPurchaseSuccessful(GameObject sender,string onOk="")
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/PurchaseSuccessful");
        Message msg = go.GetComponent<Message>();

        if(!string.IsNullOrEmpty(onOk))
        {
            msg.Buttons[0].Receiver = sender;
            msg.Buttons[0].Action = onOk;
        }
        lastMsg = go;
        return go;
    }
	public static GameObject ShowAntiOfflineHackPurchaseMsg(GameObject sender)
	{
		
		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/AntiOfflineHackPurchase");
		Message msg = go.GetComponent<Message>();
		lastMsg = go;
		return go;
	}
    public static GameObject ShowCongratulationsYouUnlocked(string carName)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/CongratulationsYouUnlocked");
        Message msg = go.GetComponent<Message>();
        msg.Captions[1].Text = carName;
        lastMsg = go;
        return go;
    }
    public static GameObject ShowTransactionIsNull(GameObject sender)
    {

        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/TransactionIsNull");
        Message msg = go.GetComponent<Message>();
        lastMsg = go;
        return go;
    }

	public static GameObject ShowConsumedPurchaseFailed(GameObject sender, string error)
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/OKMessage");
            Message msg = go.GetComponent<Message>();

            // A fixed prefix line is placed before the error, so "timeout" is shown as
            // "consumePurchaseFailedEvent:" followed by a line break and "timeout".
            msg.Captions[0].Text = "consumePurchaseFailedEvent: \n"+error;
            lastMsg = go;
        return go;
    }
    
    #region Tutorials
    
    public static GameObject ShowHowToUseInvite()
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/HowToUseInvite");
        Message msg = go.GetComponent<Message>();
        lastMsg = go;
        return go;
    }
        
    public static GameObject ShowHowToUseMute()
    {
        DestroyLastProgress();
        DestroyLastMessage();
        GameObject go = createGui("Messages/HowToUseMute");
        Message msg = go.GetComponent<Message>();
        lastMsg = go;
        return go;
    }
    #endregion
    //####################progressive#################
    public static void DestroyLastProgress()
    {
        if (lastProgress != null)
            Destroy(lastProgress);
    }

    /// <summary>
    /// Progress helpers destroy only the previous progress indicator and leave any dialog in place.
    /// Each one names its object "Progress" and stores it in lastProgress.
    /// </summary>
    public static GameObject ShowLoadingTopPlayers(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/LoadingTopPlayers","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
	
	public static GameObject ShowNoStateToShow(GameObject sender)
	{
		DestroyLastProgress();
		GameObject go = createGui("Messages/NoStateToShow","Progress");  
		Message msg = go.GetComponent<Message>();
		lastProgress = go;
		return go;
	}
	
	public static GameObject ShowCreatingEvent(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/CreatingEvent","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
	public static GameObject ShowUpgradingEvent(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/UpgradingEvent","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowJoiningClub(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/JoiningClub","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowLeavingClub(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/LeavingClub","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowKickingPlayer(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/KickingPlayer","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowReportingPlayer(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/ReportingPlayer","Progress");  
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }

    public static GameObject ShowLoadingImage(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/LoadingImage","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }

	public static GameObject ShowPleaseWait(GameObject sender)
	{
		DestroyLastProgress();
		GameObject go = createGui("Messages/PleaseWait","Progress");
		Message msg = go.GetComponent<Message>();
		lastProgress = go;
		return go;
	}
    public static GameObject ShowConnectingToServer(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/ConnectingToServer","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowFetchingData(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/FetchingData","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }

    public static GameObject ShowPreparingToPurchase(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/PreparingToPurchase","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
    public static GameObject ShowRestoring(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/Restoring","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }

    public static GameObject ShowChangingClubState(GameObject sender)
    {
        DestroyLastProgress();
        GameObject go = createGui("Messages/ChangingClubState","Progress");
        Message msg = go.GetComponent<Message>();
        lastProgress = go;
        return go;
    }
	
	/// <summary>
	/// The lifetime in seconds is handed to the Message component through TimeToDelete.
	/// </summary>
	public static GameObject ShowConnecting(float deleteAfter)
	{
		DestroyLastProgress();
		GameObject go = createGui("Messages/Connecting","Progress");
		Message msg = go.GetComponent<Message>();
		msg.TimeToDelete = deleteAfter;
		lastProgress = go;
		return go;
	}
	

    public static GameObject ShowConnectingSmallIcon(float deleteAfter)
    {
		DestroyLastProgress();
		GameObject go = createGui("Messages/ConnectingSmallIcon","Progress");  
		Message msg = go.GetComponent<Message>();
		msg.TimeToDelete = deleteAfter;
		lastProgress = go;
		return go;
    }
    #region Label Message
    static void DestroyLastLabel()
    {
        if (lastLabel != null)
            Destroy(lastLabel);
    }
    /// <summary>
    /// Loads Messages/&lt;label&gt; named "label" and moves it under the message label's parent.
    /// Setting transform.parent keeps the world placement and rewrites the local values, so the
    /// prefab's local position, rotation and scale are saved first and restored afterwards to keep
    /// its layout relative to the new parent.
    /// </summary>
    public static GameObject ShowLabelMesasge(string label)
    {


        DestroyLastLabel();
        GameObject go = createGui("Messages/" + label,"label");

        Vector3 tPos = go.transform.localPosition;
        Quaternion tRot = go.transform.localRotation;
        Vector3 tScale = go.transform.localScale;

        go.transform.parent = GuiManager.instance.message.transform.parent;

        go.transform.localPosition = tPos;
        go.transform.localRotation = tRot;
        go.transform.localScale = tScale;
        lastLabel = go;
        return go;
    }
    #endregion
	
	/// <summary>
	/// The text comes from the encrypted preference "MultiplayerMessage", with a fixed warning when
	/// it is empty or missing. Both buttons call the same action on the sender.
	/// </summary>
	public static GameObject ShowMultiplayerNotSupported (GameObject sender, string action)
	{
		string message = EncryptedPlayerPrefs.GetString("MultiplayerMessage", "");

		if (string.IsNullOrEmpty(message))
		{
			message = "Performance maybe low on your device!";
		}

		DestroyLastProgress();
		DestroyLastMessage();
		GameObject go = createGui("Messages/warningonline");
		Message msg = go.GetComponent<Message>();
		msg.Captions[0].Text = message;
		msg.Buttons[0].Receiver = sender;
		msg.Buttons[0].Action = action;
		
		msg.Buttons[1].Receiver = sender;
		msg.Buttons[1].Action = action;
		
		lastMsg = go;
		return go;
	}

    public static GameObject ShowCustomLabelMesasge(string text)
    {
        return ShowCustomLabelMesasge(text, Color.white);
    }
     
    /// <summary>
    /// Returns null when no manager exists. Exceptions are logged rather than thrown, and the
    /// caller then receives whatever object was created before the failure. The text and colour are
    /// set on the UILabel of the root object, and placement follows ShowLabelMesasge.
    /// </summary>
    public static GameObject ShowCustomLabelMesasge(string text,Color color)
    {
        GameObject go = null;

        try
        {
            if (instance == null)
            {
                return null;
            }

            DestroyLastLabel();
            go = createGui("Messages/CustomLabelMessage", "label");
            Message msg = go.GetComponent<Message>();

            UILabel l = go.GetComponent<UILabel>();

            l.text = text;
            l.color = color;

            Vector3 tPos = go.transform.localPosition;
            Quaternion tRot = go.transform.localRotation;
            Vector3 tScale = go.transform.localScale;

            go.transform.parent = GuiManager.instance.message.transform.parent;

            go.transform.localPosition = tPos;
            go.transform.localRotation = tRot;
            go.transform.localScale = tScale;
            lastLabel = go;
        }

        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return go;
    }

    /// <summary>
    /// This and the helpers below show a label prefab under Messages/ whose name matches the
    /// method, through ShowLabelMesasge.
    /// </summary>
    public static void ShowServerStarted()
    {
        ShowLabelMesasge("ServerStarted");
    }

    public static void ShowDriftClubIsNotAvailableInOffline()
    {
        ShowLabelMesasge("DriftClubIsNotAvailableInOffline");
    }

    /// <summary>
    /// Instantiates the info page directly from Resources. No stack or last-shown field tracks it,
    /// so nothing in this class destroys it.
    /// </summary>
    public static void ShowYouDontHaveSoccerArena()
    {
        GameObject go = Resources.Load<GameObject>("SoccerArenaInfoPage");
        GameObject obj = (GameObject)GameObject.Instantiate(go);
    }

    public static void ShowFriendsAreNotAvailableInOffline()
    {
        ShowLabelMesasge("FriendsAreNotAvailableInOffline");
    }

    public static void ShowDriftOnlineIsNotAvailableForOffline(string debug="")
    {
        ShowLabelMesasge("DriftOnlineIsNotAvailableForOffline");
    }

    public static void CannotFindRoom()
    {
        ShowLabelMesasge("CannotFindRoom");
    }

    public static void ShowTimeLimitExceeded()
    {
        ShowLabelMesasge("TimeLimitExceeded");
    }

    public static void ShowGameIsOldVersion()
    {
        ShowLabelMesasge("GameIsOldVersion");
    }

    public static void ShowUpdateToJoin()
    {
        ShowLabelMesasge("UpdateToJoin");
    }

    public static void ShowRoomIsFull()
    {
        ShowLabelMesasge("RoomIsFull");
    }

    public static void ShowLessThanTwoMinutesLeft()
    {
        ShowLabelMesasge("LessThanTwoMinutesLeft");
    }

    public static void ShowProblemInConnectingServer()
    {
        ShowLabelMesasge("ProblemInConnectingServer");
    }

    public static void ShowFailedToJoinRoom()
    {
        ShowLabelMesasge("FailedToJoinRoom");
    }

    public static void ShowWaitingOtherPlayers()
    {
        ShowLabelMesasge("WaitingOtherPlayers");
    }

    public static void ShowHighDelay()
    {
        ShowLabelMesasge("HighDelay");
    }

	/// <summary>
	/// ClearGui runs first so all stacked screens are gone before the warning appears. The warning
	/// object survives scene loads, and the detection flags are set on both checkers. The manager
	/// is disabled, which stops Update and so the Escape handling. Every active UICamera, camera
	/// rotation, gesture input and relay input are turned off, and the Photon connection is closed.
	/// </summary>
	public static void ShowSpeedHackDetected()
	{
        ClearGui();
		GameObject go = createGui("Messages/SpeedHackDetected", "SpeedHackDetected");

		DontDestroyOnLoad(go);

		SpeedHackChecker.speedHackDetected = true;
		CarMain.speedHackDetected = true;

		if(instance)
			instance.enabled = false;

		UICamera[] uicameras = FindObjectsOfType<UICamera>();

		for(int i = 0; i < uicameras.Length; i++)
		{
			uicameras[i].enabled = false;
		}


		if (CameraRotate.instance)
			CameraRotate.instance.enabled = false;

		if(FingerGestures.Instance != null)
			FingerGestures.Instance.enabled = false;

		if(RelayGUIInput.instance != null)
			RelayGUIInput.instance.enabled = false;
			
		PhotonNetwork.Disconnect();
	}
}
