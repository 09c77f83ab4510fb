/*
 * Loads loadScene asynchronously and records the start time. Until loading finishes, it sends
 * SceneProgressBarUpdate, with itself as the argument, to forwardProgress at the end of each
 * frame.
 */
using System.Collections;

using UnityEngine;

public class SceneProgressBar : MonoBehaviour
{

	public string loadScene;
	public GameObject forwardProgress;

	[HideInInspector]
	public float loading;
	[HideInInspector]
	public float loading2;

	public float startTime = 0.0f;

	AsyncOperation loadingAsync;
	public SceneProgressBar()
	{
	}

	IEnumerator Start()
	{
		StartCoroutine("LoadLevelWithProgress");
		yield return null;
	}

	IEnumerator LoadLevelWithProgress()
	{
		// realtimeSinceStartup keeps counting even when timeScale is zero.
		startTime = Time.realtimeSinceStartup;
		loadingAsync = Application.LoadLevelAsync(loadScene);

		while ( ! loadingAsync.isDone)  
		{ 	
			float loaded = Application.GetStreamProgressForLevel(loadScene);
			float loaded2 = loadingAsync.progress;

			if ( forwardProgress != null ) forwardProgress.SendMessage("SceneProgressBarUpdate", this);

			yield return new WaitForEndOfFrame();
		}
	}

}
