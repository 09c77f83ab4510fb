// Stand-in for the BFG SDK's BFGManager: a scene singleton holding its extra time and GUI state; firing the guns shows nothing.
using UnityEngine;

public class BFGManager : MonoBehaviour
{
	public static BFGManager Instance;
	public float AddTime;
	public bool guiVisible = true;
	public int gunsFired;

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	public void ShowGUI() { guiVisible = true; }
	public void HideGUI() { guiVisible = false; }
	public void FireGuns() { gunsFired++; }
}
