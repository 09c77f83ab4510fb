// Boot tests whose game files need the rest of the game in the build (GameData, NetworkChecker, ServerPrefs, ...).
using System;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;
using static Scene;

public partial class BootTests
{
	/// <summary>
	/// Makes `user` the signed-in social account under a display name, then has NetworkChecker sign
	/// in with it.
	/// </summary>
	void SignIn()
	{
		Social.SignInForTest("Alice", user);
		NetworkChecker.Instance.SignIn();
	}

	/// <summary>
	/// Path of the user's event log; the upload tests read its length to tell an emptied log (0
	/// bytes) from one kept for a later try.
	/// </summary>
	string LogFile { get { return Application.persistentDataPath + "/" + user + ".data"; } }

	/// <summary>
	/// Adds each launch script by its type name from GameData's assembly, with the server flagging
	/// Ramadan and running an event, then waits until the effects of all of them show.
	/// </summary>
	[Fact]
	public void LaunchScriptsDoTheirWorkAgainstTheServer()
	{
		server.Ramadan = true;
		// The event began an hour ago and lasts a day, so it is current when the scripts ask the
		// server.
		server.Events.Add(new GameServer.ScheduledEvent { Name = "Halloween", Start = DateTime.Now.AddHours(-1), Duration = TimeSpan.FromDays(1) });
		ConfigFile.UserId = user;
		var notifications = ScriptableObject.CreateInstance<LocalNotifications>();
		var message = new NotificationMessage { language = SystemLanguage.English, text = "Your car misses you" };
		// One week of reminders with a single day, tomorrow's weekday at noon, and one English
		// message; the wait below expects twelve scheduled notifications from it, one per monthly
		// pass.
		notifications.AllLocalNotifications = new List<LocalNotificationData> { new LocalNotificationData { Week = "week_1", Days = new List<NotificationDay> {
			new NotificationDay { Day = DateTime.Now.AddDays(1).DayOfWeek, Time = "12:00", Messages = new List<NotificationMessages> { new NotificationMessages { LocalizedMsg = new List<NotificationMessage> { message } } } } } } };
		// Registered under 'notifications', so Resources.Load of that path for this type returns
		// this instance instead of a blank new one.
		Resources.Provide("notifications", notifications);
		// Cleared so the count of twelve below holds only this test's notifications.
		EtceteraAndroid.scheduledNotifications.Clear();
		// Each name is looked up as a type in GameData's assembly and added to its own new game
		// object.
		foreach (string name in new[] { "CrashLog", "UnityAnalyticsIntegration", "DontDestroyOnLoad", "ThreadTasks", "DownloadManager",
			"ValidateScores", "PlayerHeartbeat", "RamadanManager", "LocalNotificationWrapper", "SpeedHackChecker" })
			new GameObject(name).AddComponent(typeof(GameData).Assembly.GetType(name));
		// Waits for three effects together: the event is known, one action is written to the log,
		// and twelve notifications are scheduled.
		Assert.True(Host.RunUntil(() => RamadanManager.HasEvent("Halloween") && GameData.Current.TotalActionsWritten == 1
			&& EtceteraAndroid.scheduledNotifications.Count == 12));
		Assert.Equal(1, PlayerPrefs.GetInt("Ramadan"));
		// At least one heartbeat reached the server; more may arrive during the wait.
		Assert.True(server.Players[user].Beats >= 1);
		Assert.All(EtceteraAndroid.scheduledNotifications, n => Assert.Equal("Your car misses you", n.subtitle));
		// Both flags are true as soon as any non-null id was passed when the SDK was started.
		Assert.True(UnityEngine.CrashLog.CrashReporting.initialized && UnityEngine.Cloud.Analytics.UnityAnalytics.started);
	}

	// Each of the twelve monthly passes starts a month after the one before: week 2 of a pass does not push the next pass on.
	[Fact]
	public void MonthlyReminderPassesStartAMonthApart()
	{
		var notifications = ScriptableObject.CreateInstance<LocalNotifications>();
		var messages = new List<NotificationMessages> { new NotificationMessages { LocalizedMsg = new List<NotificationMessage> { new NotificationMessage { language = SystemLanguage.English, text = "Drive" } } } };
		// Two weeks, each with one reminder tomorrow at noon and the same message list; twelve
		// passes of two weeks give the 24 notifications awaited below.
		notifications.AllLocalNotifications = new List<string> { "week_1", "week_2" }.ConvertAll(w => new LocalNotificationData { Week = w,
			Days = new List<NotificationDay> { new NotificationDay { Day = DateTime.Now.AddDays(1).DayOfWeek, Time = "12:00", Messages = messages } } });
		Resources.Provide("notifications", notifications);
		EtceteraAndroid.scheduledNotifications.Clear();
		new GameObject("LocalNotificationWrapper").AddComponent<LocalNotificationWrapper>();
		// 24 = 12 passes × 2 weeks; taken pass by pass with week 1 first, the twelfth pass holds
		// indexes 22 and 23.
		Assert.True(Host.RunUntil(() => EtceteraAndroid.scheduledNotifications.Count == 24));
		// The last pass's week-1 reminder: eleven months on, on the first such weekday.
		Assert.InRange(EtceteraAndroid.scheduledNotifications[22].secondsFromNow, 0, (long)(DateTime.Now.AddMonths(11).AddDays(8) - DateTime.Now).TotalSeconds);
	}

	[Fact]
	public void RamadanFlagFromTheServerShowsTheLanterns()
	{
		server.Ramadan = true;
		var lantern = new GameObject("lantern");
		// Inactive while RamadanEnabled is added, so Enable is set before the component first runs
		// on activation.
		lantern.SetActive(false);
		lantern.AddComponent<RamadanEnabled>().Enable = true;
		lantern.SetActive(true);
		// Activation before any server answer hides the lantern again; it returns only once
		// RamadanManager has the server's flag.
		Assert.False(lantern.activeSelf);
		new GameObject("RamadanManager").AddComponent<RamadanManager>();
		Assert.True(Host.RunUntil(() => lantern.activeSelf));
	}

	[Fact]
	public void EventLogIsWrittenUploadedAndScoredByTheServer()
	{
		SignIn();
		GameData.SessionStarted(GameSession.Mode.SingleFree, SessionV0.GameDifficulty.Easy, "track1");
		GameData.ConeCollectedAt(Vector3.one);
		GameData.ConeCollectedAt(Vector3.zero);
		// Gives a background writer time to act; the next line shows nothing is written while the
		// session is still open.
		System.Threading.Thread.Sleep(300);
		Assert.Equal(0, GameData.Current.TotalActionsWritten);
		GameData.SessionFinished();
		GameData.FalconSitsOnCarHood();
		GameData.FalconSitsOnCarHood();
		Assert.Equal(503, GameData.Current.MYXP);
		// Six actions in all, one for each GameData call above, are written once the session has
		// finished.
		Assert.True(Host.RunUntil(() => GameData.Current.TotalActionsWritten == 6));
		bool done = false;
		GameData.Upload(() => done = true);
		Assert.True(Host.RunUntil(() => done));
		GameData profile = GameData.Current;
		// After the upload the profile carries the server's scoring: 2 falcon sits, 2 easy cones
		// from the Easy session, rank 1.
		Assert.Equal((503, 2, 2, 1), (profile.MYXP, profile.falcon_sits_on_car_hood, profile.ConeEasyCount, profile.rank));
		// A successful upload empties the log file but leaves the file in place.
		Assert.Equal(0, new FileInfo(LogFile).Length);
		Assert.Equal(503, server.Players[user].XP);
	}

	[Fact]
	public void FailedUploadKeepsTheLogForTheNextTry()
	{
		SignIn();
		GameData.TigerHits();
		Assert.True(Host.RunUntil(() => GameData.Current.TotalActionsWritten == 1));
		// With the server stopped the upload fails, so the failure callback is the one awaited.
		server.Stop();
		bool failed = false;
		GameData.Upload(null, () => failed = true);
		Assert.True(Host.RunUntil(() => failed));
		// The single written action stays on disk, 10 bytes, for the next upload.
		Assert.Equal(10, new FileInfo(LogFile).Length);
		Assert.False(GameData.Current.Uploading);
		Assert.Equal(500, GameData.Current.MYXP);
	}

	[Fact]
	public void ProfileSavedByVersion06LoadsItsXP()
	{
		ConfigFile.UserId = user;
		GameData saved = GameData.Current;
		(saved.MYXP, saved.rank) = (503, 7);
		saved.SaveProfile();
		string path = Application.persistentDataPath + "/" + user + ".profile";
		byte[] now = File.ReadAllBytes(path);
		// A 0.6 profile: the same fields less the 14 football counts after the version and WallWalkPeriod after WheeliePeriod.
		var old = new MemoryStream();
		// With 4-byte values the version takes bytes 0-3 and the 14 football counts 4-59, so the
		// copy starts at 60; 45 bytes on, at 105, lies WallWalkPeriod, whose 4 bytes are skipped
		// by resuming at 109.
		old.Write(BitConverter.GetBytes(0.6f), 0, 4);
		old.Write(now, 60, 45);
		old.Write(now, 109, now.Length - 109);
		File.WriteAllBytes(path, old.ToArray());
		GameData loaded = GameData.Get(user + "-old");
		Assert.Equal((503, 7), (loaded.MYXP, loaded.rank));
	}

	[Fact]
	public void SignInFetchesProfileAndBanAndPostsTheNewName()
	{
		// The flag is static, so it is reset here before the server's ban is fetched.
		PlayerConfig.isBanned = false;
		// A 90-minute ban; the assert below expects the remaining time in whole hours, '1
		// hour(s)'.
		server.Ban(user, TimeSpan.FromMinutes(90), "cheating");
		server.PlayerOf(user).Name = "Carol";
		SignIn();
		var id = new GameObject("id").AddComponent<ShowPlayerID>();
		id.PlayerID = new GameObject("label").AddComponent<UILabel>();
		// One frame lets ShowPlayerID fill its label, which still shows the local display name
		// rather than the server's.
		Host.Frame();
		Assert.StartsWith("Id : " + user + "\nName : Alice\n", id.PlayerID.text);
		// The server's name reaches the local prefs only after sign-in completes, so it is
		// awaited.
		Assert.True(Host.RunUntil(() => PlayerPrefsWrapper.GetString("playerName") == "Carol"));
		Assert.True(PlayerConfig.isBanned);
		Assert.Equal(("cheating", "1 hour(s)"), (PlayerConfig.message, PlayerConfig.timeLeft));
		// The spaces around the new name are gone by the time it reaches the server.
		PlayerPrefsWrapper.SetString("playerName", " Bob ");
		NamePoster.UpdateName();
		Assert.True(Host.RunUntil(() => server.Players[user].Name == "Bob"));
	}

	[Fact]
	public void BetaGateLetsOnlyTestersIn()
	{
		BetaTesterHandler.authorized = false;
		// The dialog prefab: two captions and one button with a label, the parts read back below
		// through Captions and Buttons.
		var dialog = new GameObject("BetaTesterMessage", typeof(Message));
		Child(dialog, "caption0", typeof(UILabel), typeof(MessageCaption));
		Child(dialog, "caption1", typeof(UILabel), typeof(MessageCaption));
		Child(Child(dialog, "button0", typeof(MessageButton)), "label", typeof(UILabel));
		// Provide marks the dialog as an asset, so it is not in the scene until the handler loads
		// and shows it.
		Resources.Provide("Messages/BetaTesterMessage", dialog);
		Resources.Provide("Messages/ConnectingToServer", new GameObject("ConnectingToServer"));
		new GameObject("beta").AddComponent<BetaTesterHandler>();
		// Only `user` is a tester; the second sign-in below uses an id the server does not list.
		server.AddTester(user);
		SignIn();
		Assert.True(Host.RunUntil(() => BetaTesterHandler.authorized));
		Social.SignInForTest("Eve", "not-" + user);
		NetworkChecker.Instance.SignIn();
		Message refused = null;
		Assert.True(Host.RunUntil(() => (refused = UnityEngine.Object.FindObjectOfType<Message>()) != null));
		Assert.Equal((false, "Player Not Authorized!"), (BetaTesterHandler.authorized, refused.Captions[0].Text));
		// The refusal dialog's only button quits the game.
		UICamera.Click(refused.Buttons[0].gameObject);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ServerPrefsUploadAndFillEmptyLocalKeys()
	{
		// The server holds two keys; car3 also has a local value, car2 has none.
		server.PlayerOf(user).Stores["Decals"] = new Dictionary<string, string> { ["car2_projector"] = "theirs", ["car3_projector"] = "theirs" };
		PlayerPrefsWrapper.SetString("car3_projector", "local");
		SignIn();
		new GameObject("prefs").AddComponent<ServerPrefs>();
		ServerPrefs.Set("car1_projector", "mine");
		// Waits for both directions: the locally set key reaches the server and the server-only
		// key fills the empty local one.
		Assert.True(Host.RunUntil(() => server.Players[user].Stores["Decals"].ContainsKey("car1_projector") && PlayerPrefsWrapper.GetString("car2_projector") == "theirs"));
		// The local car3 value wins over the server's.
		Assert.Equal(("mine", "local"), (server.Players[user].Stores["Decals"]["car1_projector"], PlayerPrefsWrapper.GetString("car3_projector")));
		// Destroyed, it lets go of its profile file.
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<ServerPrefs>().gameObject);
		Host.Frame();
		// Opening with FileShare.None throws while any other handle on the file is still open, so
		// this line is the check.
		new FileStream(Application.persistentDataPath + "/" + user + "_profile.data", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
	}

	/// <summary>
	/// A thread task whose work is given by the test.
	/// </summary>
	class Job : IThreadTask
	{
		public Action work;
		public override void DoThreadJob() { work(); }
	}

	[Fact]
	public void AThreadTaskThatThrowsDoesNotHoldUpTheOnesAfterIt()
	{
		// Cleared so the new component becomes the instance instead of one left over from another
		// test.
		ThreadTasks.instance = null;
		(ThreadTasks.instance = new GameObject("ThreadTasks").AddComponent<ThreadTasks>()).Init();
		var done = new System.Threading.ManualResetEventSlim();
		// The first job throws; the second must still run within two seconds.
		ThreadTasks.ScheduleTask(new Job { work = () => throw new InvalidOperationException("job failed") });
		ThreadTasks.ScheduleTask(new Job { work = done.Set });
		Assert.True(done.Wait(2000));
	}

	[Fact]
	public void SpeedHackCheckAsksTheServerEvery30sAndFreezesOnceDetected()
	{
		SignIn();
		new GameObject("inbox").AddComponent<InboxManager>();
		var checker = new GameObject("speed").AddComponent<SpeedHackChecker>();
		// Reads the server's data under its lock until sign-in has stored the display name there.
		Assert.True(Host.RunUntil(() => { lock (server.Lock) return server.PlayerOf(user).Name == "Alice"; }));
		Assert.True(Host.RunUntil(() => checker.waitServerReply, 10f, 0.5f));
		// The checker's first question to the server comes 30 to 31 s into game time.
		Assert.InRange(Time.time, 30f, 31f);
		Assert.True(Host.RunUntil(() => !checker.waitServerReply));
		Assert.False(SpeedHackChecker.speedHackDetected);
		// Detection is set for one frame only; the freeze it causes stays after the flag is
		// cleared.
		SpeedHackChecker.speedHackDetected = true;
		Host.Frame();
		SpeedHackChecker.speedHackDetected = false;
		Assert.Equal(0f, Time.timeScale);
	}
}
