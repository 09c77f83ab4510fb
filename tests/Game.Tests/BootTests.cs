/*
 * Boot-time tests run against a local game server that each test instance starts and Dispose
 * stops. The constructor resets the host, points the game at that server through GAME_SERVER_URL,
 * uses a temp folder as the persistent path, and clears prefs, sign-in and the stored user id and
 * token. Each test therefore begins signed out, then steps frames with Host.RunUntil until its
 * condition holds.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public partial class BootTests : IDisposable
{
	readonly GameServer.Server server = new GameServer.Server().Start();
	/// <summary>
	/// A "u" plus ten hex digits of a new GUID, so the URLs, save files and server player entries
	/// of one test do not clash with another's.
	/// </summary>
	readonly string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

	public BootTests()
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boot-tests");
		Directory.CreateDirectory(Application.persistentDataPath);
		PlayerPrefs.DeleteAll();
		Social.SignOutForTest();
		ConfigFile.UserId = ConfigFile.UserToken = "";
	}

	public void Dispose() { server.Stop(); Resources.ClearProvided(); }

	[Fact]
	public void SaveLoadKeepsSaveDataAndFlagsAMissingFile()
	{
		string path = Path.Combine(Application.persistentDataPath, user + ".dta");
		// A path with no file yet loads with error set; after Save, the same path loads without
		// it.
		Assert.True(SaveLoad.Load(path).error);
		SaveLoad.Save(path, new SaveData());
		Assert.False(SaveLoad.Load(path).error);
	}

	[Fact]
	public void DownloadsAreCachedAndFailuresRetriedThreeTimes()
	{
		if (DownloadManager.instance == null) new GameObject("downloads").AddComponent<DownloadManager>();
		string good = server.Url + "on_ramadan.jsp?" + user, bad = server.Url + "missing-" + user;
		int goodCalls = 0, badCalls = 0;
		DownloadManager.Download(good, null, d => goodCalls++);
		DownloadTask failing = DownloadManager.Download(bad, null, d => badCalls++);
		Assert.True(Host.RunUntil(() => goodCalls == 1 && DownloadManager.faild.Contains(failing)));
		// A failing URL is tried three times before it lands in faild, and its callback ran once
		// per failed try.
		Assert.Equal((3, 3), (failing.failsCount, badCalls));
		DownloadTask cached = DownloadManager.Download(good, null, d => goodCalls++);
		// The same URL asked again is answered at once, with no frame stepped: state Done, text
		// "false", and the callback runs a second time.
		Assert.Equal((2, "false", DownloadTaskState.Done), (goodCalls, cached.text, cached.state));
	}

	[Fact]
	public void DownloadsQueuedAtLaunchCompleteBesideTheScenesOwnManager()
	{
		DownloadTask first = DownloadManager.Download(server.Url + "on_ramadan.jsp?a" + user, null, null);
		DownloadTask second = DownloadManager.Download(server.Url + "on_ramadan.jsp?b" + user, null, null);
		// The instance the static constructor made on first use (a test before may have left it destroyed), then the scene's own.
		if (DownloadManager.instance == null)
			DownloadManager.instance = new GameObject("DownloadManager").AddComponent<DownloadManager>();
		// A second manager, standing for the scene's own, must not stop the two queued downloads
		// from completing.
		new GameObject("DownloadManager").AddComponent<DownloadManager>();
		Assert.True(Host.RunUntil(() => first.state == DownloadTaskState.Done && second.state == DownloadTaskState.Done));
	}

	[Fact]
	public void HeartbeatFollowsTheServersInterval()
	{
		server.HeartbeatInterval = 2;
		ConfigFile.UserId = user;
		new GameObject("heartbeat").AddComponent<PlayerHeartbeat>();
		Assert.True(Host.RunUntil(() => server.Players.TryGetValue(user, out var p) && p.Beats == 3, 10f, 0.01f));
		// Beats at about 0, 2 and 4 seconds make the third arrive while Time.time is between 4 and
		// 5.
		Assert.InRange(Time.time, 4f, 5f);
	}
}
