// Where the game's servers are and who the player is. Every server address is built from the
// GAME_SERVER_URL setting (default http://127.0.0.1:8080), read each time so it can be changed while running.
using System;
using UnityEngine;

public static class ConfigFile
{
	static string Server(string path)
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url))
			url = "http://127.0.0.1:8080";
		return url.TrimEnd('/') + path;
	}

	public static string SERVER_URL { get { return Server("/"); } }
	public static string IM_URL { get { return Server("/im/"); } }
	public static string InformationServer { get { return Server("/info/"); } }
	public static string InAppVerificationServer { get { return Server("/inapp/"); } }
	public static string AD_PRIORITY_URL { get { return Server("/ad_priority.jsp"); } }
	// The host that the server pings measure, from the same setting.
	public static string PingHost { get { return new Uri(SERVER_URL).Host; } }
	public static string GooglePlayUrl { get { return "market://details?id=" + GameConfig.bundleIdentifier; } }

	public static string AppName = "Car Game";
	public static string defaultFlag = "unknown";
	public static string APIKey = string.Empty;
	public static string androidKey = string.Empty;
	public static string UnityAdsGameId = "unityads-game";
	public static string UnityZoneID = "rewardedVideo";
	public static string AdmobUnitId = "admob-interstitial";
	public static string AdmobBannerId = "admob-banner";
	public static string AdColonyAppId = "adcolony-app";
	public static string AdColonyZoneId = "adcolony-zone";

	// This build lets only beta testers play: BetaTesterHandler checks each signed-in player with the server.
	public static bool BetaTesters = true;
	public static bool iOSUnderReview;
	public static bool underDebugging;

	// Filled in by sign-in; empty until then.
	static string userId = string.Empty;
	public static string UserId
	{
		get { return userId; }
		set { userId = value ?? string.Empty; }
	}
	public static bool UserIDAssigned { get { return userId.Length > 0; } }
	public static string UserToken = string.Empty;
	public static string UserName = string.Empty;

	// A random id made on first use and kept in the preferences, so it stays the same for this install.
	public static string deviceUniqueIdentifier
	{
		get
		{
			string id = PlayerPrefs.GetString("deviceUniqueIdentifier", string.Empty);
			if (id.Length == 0)
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("deviceUniqueIdentifier", id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
}
