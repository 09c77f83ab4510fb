// The start: does the engine's part and no more. It starts the game server's stand-in on loopback, creates the objects that the
// game's first scene would hold from the scripts the game starts at launch, runs frames and prints what the game logs.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	// The scripts that set up global state at launch, in the order the first scene holds them.
	static readonly Type[] LaunchScripts =
	{
		typeof(CrashLog), typeof(UnityAnalyticsIntegration), typeof(DontDestroyOnLoad), typeof(ThreadTasks), typeof(DownloadManager),
		typeof(ServerPrefs), typeof(BetaTesterHandler), typeof(ValidateScores), typeof(PlayerHeartbeat), typeof(RamadanManager),
		typeof(LocalNotificationWrapper), typeof(SpeedHackChecker), typeof(QualityManager), typeof(SoundManager), typeof(ScoreConfig),
		typeof(AdManager), typeof(SelectLanguageGui), typeof(SceneProgressBar),
	};

	static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH")))
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-start-data"));
		GameServer.Server server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			server = new GameServer.Server().Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url.TrimEnd('/'));
			Console.WriteLine("start: game server stand-in on " + server.Url);
		}

		// The loading screen is the prefab that ProgressLoadingLevel.loadLevel instantiates for each load.
		Resources.Provide("prefs/progressBarMeshed", new GameObject("progressBarMeshed", typeof(ProgressLoadingLevel)));
		foreach (Type type in LaunchScripts)
		{
			Console.WriteLine("start: " + type.Name);
			new GameObject(type.Name).AddComponent(type);
		}

		Console.WriteLine("start: running " + seconds + " s of frames");
		while (Time.time < seconds && !Application.quitRequested)
		{
			Host.Frame(1f / 30f);
			System.Threading.Thread.Sleep(33);
		}
		Console.WriteLine("start: stopped at frame " + Time.frameCount + ", t=" + Time.time.ToString("F2") + (Application.quitRequested ? " (the game quit)" : ""));
		server?.Stop();
		// The game's worker threads (event log, prefs, tasks) are foreground threads that the engine would end.
		Environment.Exit(0);
		return 0;
	}
}
