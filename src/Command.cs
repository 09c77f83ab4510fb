// The command behind a menu button (its UIButtonMessage calls Do): it sets a pref, sends a message and shows a screen, or a dialog (a Message) over the screen that opened it, as GuiManager's dialogs show; a command that showed a screen goes on the Manager's stack as a clone, so back undoes it.
using UnityEngine;

public class Command : MonoBehaviour
{
	public string gui;
	public string parentGui = "";
	public GuiManager.GuiAddType addType = GuiManager.GuiAddType.AddStack;
	public GameObject target;
	public string functionName;
	public string parameter;
	public string undoFunctionName;
	public string prefKey;
	public string prefValue;
	public string[] captions;
	public string[] buttonActions;

	[HideInInspector] public Manager manager;
	[HideInInspector] public string scene;
	protected bool isClone;
	bool shown;
	string oldPrefValue;

	void OnEnable()
	{
		if (!manager) manager = Manager.Instance;
	}

	public virtual void Do()
	{
		if (!manager) manager = Manager.Instance;
		// Only a clone is applied and stacked, so the button's own component keeps its settings
		// for the next press; a command that is already a clone runs itself.
		Command c = isClone ? this : Clone();
		c.Apply();
		// The command goes on the Manager's stack only if back has something to undo: a screen it
		// showed, or an undo function. Otherwise a fresh clone is destroyed.
		if (manager && (c.shown || !string.IsNullOrEmpty(c.undoFunctionName))) manager.AddCommand(c);
		else if (c != this) Destroy(c.gameObject);
		OnDone();
	}

	void Apply()
	{
		scene = Application.loadedLevelName;
		if (!string.IsNullOrEmpty(prefKey))
		{
			// The old value is kept so UnDo can restore it; UnDo skips the restore while it is
			// null.
			oldPrefValue = PlayerPrefsWrapper.GetString(prefKey);
			PlayerPrefsWrapper.SetString(prefKey, prefValue ?? "");
		}
		Send(functionName);
		if (string.IsNullOrEmpty(gui) || addType == GuiManager.GuiAddType.None) return;
		GameObject go = Resources.Load<GameObject>(gui);
		// A dialog prefab (it has a Message) is instantiated directly, not pushed on GuiManager,
		// so back never pops it as a screen.
		if (go && go.GetComponent<Message>()) go = (GameObject)Instantiate(go);
		else if (addType == GuiManager.GuiAddType.ReplaceAll) go = GuiManager.SetGui(gui, parentGui);
		else
		{
			// ReplaceLast pops the top screen first, so the new screen takes its place on the
			// stack.
			if (addType == GuiManager.GuiAddType.ReplaceLast) GuiManager.Pop();
			go = GuiManager.PushGui(gui, parentGui);
		}
		Message msg = go ? go.GetComponent<Message>() : null;
		shown = go != null && msg == null;
		if (msg == null) return;
		// Captions and button actions fill the dialog by index, and extra entries on either side
		// are ignored: with 3 captions and a dialog of 2, only the first 2 are set.
		for (int i = 0; captions != null && i < captions.Length && i < msg.Captions.Length; i++) msg.Captions[i].Text = captions[i];
		for (int i = 0; buttonActions != null && i < buttonActions.Length && i < msg.Buttons.Length; i++)
		{
			msg.Buttons[i].Receiver = target;
			msg.Buttons[i].Action = buttonActions[i];
		}
	}

	void Send(string fn)
	{
		if (target && !string.IsNullOrEmpty(fn))
			target.SendMessage(fn, string.IsNullOrEmpty(parameter) ? null : parameter, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void UnDo()
	{
		if (shown)
		{
			shown = false;
			// shown is cleared before popping, so a second UnDo pops no other screen.
			GuiManager.Pop();
		}
		if (!string.IsNullOrEmpty(prefKey) && oldPrefValue != null) PlayerPrefsWrapper.SetString(prefKey, oldPrefValue);
		Send(undoFunctionName);
		OnUndoDone();
	}

	public virtual void OnDone()
	{
		if (manager && !manager.Release) Debug.Log("Command done: " + name + " " + gui + " " + functionName + " " + prefKey);
	}

	public virtual void OnUndoDone()
	{
		if (manager && !manager.Release) Debug.Log("Command undone: " + name + " " + gui + " " + undoFunctionName + " " + prefKey);
	}

	// The scene's screens are gone after a load, so undoing this command later closes none of the new scene's.
	public virtual void _OnLevelWasLoaded()
	{
		shown = false;
	}

	public virtual Command Clone()
	{
		// Every clone is parented under a single CommandsRoot, which is created when none is
		// found.
		CommandsRoot root = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (root == null) root = new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		GameObject o = new GameObject("commandClone");
		o.transform.parent = root.transform;
		// AddComponent with GetType keeps the clone's type the same subclass as the button's
		// command.
		Command c = (Command)o.AddComponent(GetType());
		c.CloneBaseFrom(this);
		return c;
	}

	public void CloneBaseFrom(Command from)
	{
		gui = from.gui;
		parentGui = from.parentGui;
		addType = from.addType;
		target = from.target;
		functionName = from.functionName;
		parameter = from.parameter;
		undoFunctionName = from.undoFunctionName;
		prefKey = from.prefKey;
		prefValue = from.prefValue;
		captions = from.captions;
		buttonActions = from.buttonActions;
		manager = from.manager ? from.manager : Manager.Instance;
		scene = from.scene;
		// Marked as a clone, so its own Do applies it directly instead of cloning again.
		isClone = true;
	}
}
