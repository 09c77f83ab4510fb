// Stand-in for the Everyplay video-sharing SDK (Everyplay, EveryplayManager): not supported here, never records.
using UnityEngine;

public static class Everyplay
{
	public static bool IsSupported() { return false; }
	/// <summary>
	/// Always false in this stub, whereas Everyplay reports whether a recording is running.
	/// </summary>
	public static bool IsRecording() { return false; }
	public static bool IsPaused() { return false; }
	public static void PauseRecording() { }
	public static void ResumeRecording() { }
	public static void ShowWithPath(string path) { }
}

public class EveryplayManager : MonoBehaviour
{
	public static EveryplayManager Instance;
	public static bool EnableEveryplay;

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	public static void StopRecord() { }

	public void OnClick() { }
}
