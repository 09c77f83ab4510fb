/*
 * A back command. Do pops the manager's newest command, records it in history and undoes it. With
 * an empty stack, Do instead asks to quit in a garage scene and otherwise loads
 * NetworkChecker.sceneToLoad. Pressing this object runs Do. Clone creates a copy under a shared
 * commandsRoot object. After a level load on iPhone with an empty stack in a garage scene, the
 * child dynamic textures are disabled.
 */
using UnityEngine;

public class PopLastCommand : Command
{
	public PopLastCommand()
	{

	}

	public override void Do()
	{
		if (!Manager.Instance.Release) Debug.Log("PopLastCommand Do started");
		// manager comes from the base Command; without one, Do does nothing.
		if (!manager)
			return;
		if (manager.GetStackCommandsCount() == 0)
		{
			if (NetworkChecker.IsGarage(Application.loadedLevelName))
			{
				manager.AskForQuit();
			}
			else
			{
				Application.LoadLevel(NetworkChecker.sceneToLoad);
			}
			return;
		}
		if (!Manager.Instance.Release) Debug.Log("Manager value is " + manager);
		if (!Manager.Instance.Release) Debug.Log("ManagerCount is : " + manager.GetStackCommandsCount());
		Command c = manager.PopLastCommand();

		// The command is recorded in history before its UnDo runs.
		manager.AddCommandToHistory(c);

		c.UnDo();
		if (!Manager.Instance.Release) Debug.Log("PopLastCommand Do Finished");
	}

	public override void UnDo()
	{

	}

	public override void OnDone()
	{

	}

	public override void OnUndoDone()
	{
	}

	public override void _OnLevelWasLoaded()
	{
	}

	public override Command Clone()
	{
		// Reuses the first CommandsRoot found and creates one only when none exists, so clones
		// share one parent object.
		CommandsRoot commandsRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (commandsRoot == null)
		{
			GameObject o = new GameObject();
			o.name = "commandsRoot";
			commandsRoot = o.AddComponent<CommandsRoot>();
		}
		GameObject commandObejct = new GameObject();
		commandObejct.name = "commandClone";
		commandObejct.transform.parent = commandsRoot.transform;
		PopLastCommand commandClone = commandObejct.AddComponent<PopLastCommand>();
		commandClone.CloneBaseFrom(this);

		return commandClone;
	}

	void OnPress(bool isPressed)
	{
		if (!Manager.Instance.Release) Debug.Log("PopLastCommand Do OnPress : is presses == " + isPressed);
		// Acts on press-down only; release is ignored.
		if (isPressed)
		{
			if (!Manager.Instance.Release) Debug.Log("PopLastCommand Do is pressed");
			Do();
		}
	}

	private void OnLevelWasLoaded()
	{
		if (manager && Application.platform == RuntimePlatform.IPhonePlayer && manager.GetStackCommandsCount() == 0 && NetworkChecker.IsGarage(Application.loadedLevelName))
		{
			UITextureDynamic[] textures = GetComponentsInChildren<UITextureDynamic>();
			foreach (UITextureDynamic item in textures)
			{
				item.enabled = false;
			}
		}
	}
}
