// The command stack behind every menu and back button: commands that showed a screen are pushed here, the back button pops and undoes them (into the history);
// it also keeps the loading prompts (by reason) and asks before quitting. It lives across scene loads.
using System.Collections.Generic;
using UnityEngine;

public class Manager : MonoBehaviour
{
	static Manager instance;
	public static Manager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType(typeof(Manager)) as Manager;
			return instance;
		}
	}

	public bool Release;
	public int maxHistory = 20;
	public float loadingTimeout = 20f;
	public List<Command> history = new List<Command>();
	readonly List<Command> commands = new List<Command>();
	readonly List<string> loading = new List<string>();
	GameObject loadingObject;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddCommand(Command c)
	{
		commands.Add(c);
	}

	public int GetStackCommandsCount()
	{
		commands.RemoveAll(c => c == null);
		return commands.Count;
	}

	public Command PopLastCommand()
	{
		if (GetStackCommandsCount() == 0) return null;
		Command c = commands[commands.Count - 1];
		commands.RemoveAt(commands.Count - 1);
		return c;
	}

	public void AddCommandToHistory(Command c)
	{
		if (c == null) return;
		history.Add(c);
		while (history.Count > maxHistory)
		{
			if (history[0] != null) Destroy(history[0].gameObject);
			history.RemoveAt(0);
		}
	}

	// Drops the first command done in the scene and every command done after it.
	public void RemoveAllCommandsAfterScene(string sceneName)
	{
		GetStackCommandsCount();
		int first = commands.FindIndex(c => c.scene == sceneName);
		if (first < 0) return;
		for (int i = commands.Count - 1; i >= first; i--)
		{
			Destroy(commands[i].gameObject);
			commands.RemoveAt(i);
		}
		if (!Release) Debug.Log("Commands after scene " + sceneName + " removed, " + commands.Count + " left");
	}

	void OnLevelWasLoaded()
	{
		GetStackCommandsCount();
		foreach (Command c in commands) c._OnLevelWasLoaded();
	}

	// One prompt for all reasons: it shows while any reason is still loading; autoHide lets it close itself after loadingTimeout.
	public void ShowLoading(string reason, bool showIcon = true, bool bigIcon = true, bool autoHide = true)
	{
		if (!loading.Contains(reason)) loading.Add(reason);
		if (!Release) Debug.Log("ShowLoading " + reason);
		if (showIcon && loadingObject == null)
		{
			float after = autoHide ? loadingTimeout : 0f;
			loadingObject = bigIcon ? GuiManager.ShowConnecting(after) : GuiManager.ShowConnectingSmallIcon(after);
		}
	}

	public void HideLoading(string reason)
	{
		loading.Remove(reason);
		if (loading.Count == 0 && loadingObject != null)
		{
			Destroy(loadingObject);
			loadingObject = null;
		}
	}

	public void AskForQuit()
	{
		GuiManager.SetGui(GuiManager.ShowApplicationQuitConfirmation(gameObject));
	}

	void onQuitApplication()
	{
		Application.Quit();
	}

	// The decline button names this method; declining only closes the prompt.
	void ignoreQuitApplication()
	{
	}
}
