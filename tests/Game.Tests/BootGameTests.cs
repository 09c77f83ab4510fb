// Boot tests whose game files need the rest of the game in the build (GameData, NetworkChecker, ServerPrefs, ...).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public partial class BootTests
{
	void SignIn()
	{
		Social.SignInForTest("Alice", user);
		NetworkChecker.Instance.SignIn();
	}

	string LogFile { get { return Application.persistentDataPath + "/" + user + ".data"; } }

	[Fact]
	public void LaunchScriptsDoTheirWorkAgainstTheServer()
	{
		server.Ramadan = true;
		server.Events.Add(new GameServer.ScheduledEvent { Name = "Halloween", Start = DateTime.Now.AddHours(-1), Duration = TimeSpan.FromDays(1) });
		ConfigFile.UserId = user;
		foreach (string name in new[] { "CrashLog", "UnityAnalyticsIntegration", "DontDestroyOnLoad", "ThreadTasks", "DownloadManager",
			"ValidateScores", "PlayerHeartbeat", "RamadanManager", "LocalNotificationWrapper", "SpeedHackChecker" })
			new GameObject(name).AddComponent(typeof(GameData).Assembly.GetType(name));
		Assert.True(Host.RunUntil(() => RamadanManager.HasEvent("Halloween") && GameData.Current.TotalActionsWritten == 1));
		Assert.Equal(1, PlayerPrefs.GetInt("Ramadan"));
		Assert.Equal(1, server.Players[user].Beats);
		Assert.Equal(1, PlayerPrefs.GetInt("scheduledNotifications_initialized"));
	}

	[Fact]
	public void EventLogIsWrittenUploadedAndScoredByTheServer()
	{
		SignIn();
		GameData.SessionStarted(GameSession.Mode.SingleFree, SessionV0.GameDifficulty.Easy, "track1");
		GameData.ConeCollectedAt(Vector3.one);
		GameData.ConeCollectedAt(Vector3.zero);
		System.Threading.Thread.Sleep(300);
		Assert.Equal(0, GameData.Current.TotalActionsWritten);
		GameData.SessionFinished();
		GameData.FalconSitsOnCarHood();
		GameData.FalconSitsOnCarHood();
		Assert.Equal(503, GameData.Current.MYXP);
		Assert.True(Host.RunUntil(() => GameData.Current.TotalActionsWritten == 6));
		bool done = false;
		GameData.Upload(() => done = true);
		Assert.True(Host.RunUntil(() => done));
		GameData profile = GameData.Current;
		Assert.Equal((503, 2, 2, 1), (profile.MYXP, profile.falcon_sits_on_car_hood, profile.ConeEasyCount, profile.rank));
		Assert.Equal(0, new FileInfo(LogFile).Length);
		Assert.Equal(503, server.Players[user].XP);
	}

	[Fact]
	public void FailedUploadKeepsTheLogForTheNextTry()
	{
		SignIn();
		GameData.TigerHits();
		Assert.True(Host.RunUntil(() => GameData.Current.TotalActionsWritten == 1));
		server.Stop();
		bool failed = false;
		GameData.Upload(null, () => failed = true);
		Assert.True(Host.RunUntil(() => failed));
		Assert.Equal(10, new FileInfo(LogFile).Length);
		Assert.False(GameData.Current.Uploading);
		Assert.Equal(500, GameData.Current.MYXP);
	}

	[Fact]
	public void SignInFetchesBanAndNameAndPostsTheNewName()
	{
		PlayerConfig.isBanned = false;
		server.Ban(user, TimeSpan.FromMinutes(90), "cheating");
		SignIn();
		Assert.Equal((user, "Alice"), (ConfigFile.UserId, ConfigFile.UserName));
		Assert.True(Host.RunUntil(() => PlayerConfig.isBanned));
		Assert.Equal(("cheating", "1 hour(s)"), (PlayerConfig.message, PlayerConfig.timeLeft));
		PlayerPrefsWrapper.SetString("playerName", " Bob ");
		NamePoster.UpdateName();
		Assert.True(Host.RunUntil(() => server.Players[user].Name == "Bob"));
	}

	[Fact]
	public void BetaGateLetsOnlyTestersIn()
	{
		ConfigFile.BetaTesters = true;
		BetaTesterHandler.authorized = false;
		new GameObject("beta").AddComponent<BetaTesterHandler>();
		SignIn();
		Assert.False(Host.RunUntil(() => BetaTesterHandler.authorized, 2f));
		server.AddTester(user);
		SignIn();
		Assert.True(Host.RunUntil(() => BetaTesterHandler.authorized));
	}

	[Fact]
	public void ServerPrefsUploadAndFillEmptyLocalKeys()
	{
		server.PlayerOf(user).Stores["Decals"] = new Dictionary<string, string> { ["car2_projector"] = "theirs", ["car3_projector"] = "theirs" };
		PlayerPrefsWrapper.SetString("car3_projector", "local");
		SignIn();
		new GameObject("prefs").AddComponent<ServerPrefs>();
		ServerPrefs.Set("car1_projector", "mine");
		Assert.True(Host.RunUntil(() => server.Players[user].Stores["Decals"].ContainsKey("car1_projector") && PlayerPrefsWrapper.GetString("car2_projector") == "theirs"));
		Assert.Equal(("mine", "local"), (server.Players[user].Stores["Decals"]["car1_projector"], PlayerPrefsWrapper.GetString("car3_projector")));
	}

	[Fact]
	public void SpeedHackCheckSkipsWithoutSocketAndFreezesOnceDetected()
	{
		var checker = new GameObject("speed").AddComponent<SpeedHackChecker>();
		Host.Run(31f, 0.5f);
		Assert.False(checker.waitServerReply);
		SpeedHackChecker.speedHackDetected = true;
		Host.Frame();
		SpeedHackChecker.speedHackDetected = false;
		Assert.Equal(0f, Time.timeScale);
	}
}
