// Stand-in for the engine's Application: scene loading by name (the host builds what a scene holds), platform, paths and quit.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		static readonly List<string> levels = new List<string>();
		static string dataPath;

		public static string loadedLevelName { get; private set; } = "";
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool quitRequested { get; internal set; }
		public static string lastOpenedURL { get; private set; }

		// Where the game keeps its files: the setting GAME_DATA_PATH, else a folder under the temp directory.
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "game-data");
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
			set { dataPath = value; Directory.CreateDirectory(value); }
		}

		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogError("Cannot load a scene without a name");
				op.Complete();
				return op;
			}
			Host.Post(() => { Load(name); op.Complete(); });
			return op;
		}
		public static float GetStreamProgressForLevel(string name) { return 1f; }

		static void Load(string name)
		{
			Host.DestroySceneObjects();
			if (!levels.Contains(name)) levels.Add(name);
			loadedLevelName = name;
			Time.LevelLoaded();
			// Indices follow the order in which scene names are first loaded here; Unity passes
			// the scene's index in the build settings.
			int index = levels.IndexOf(name);
			foreach (GameObject go in Host.AllObjects())
				if (go.transform.parent == null) go.BroadcastMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Only records and logs the URL here; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			quitRequested = true;
			foreach (GameObject go in Host.AllObjects()) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		internal void Complete() { isDone = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
