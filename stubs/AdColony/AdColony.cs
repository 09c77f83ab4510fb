// Stand-in for the AdColony SDK: no video is ever available; a show request reports back that no ad was shown.
using System;

public static class AdColony
{
	public static Action OnVideoStarted;
	public static Action<bool> OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	public static void Configure(string appVersion, string appId, params string[] zoneIds) { }
	public static void SetCustomID(string customId) { }
	public static bool IsV4VCAvailable(string zoneId) { return false; }

	public static bool ShowV4VC(bool popupResult, string zoneId)
	{
		if (OnVideoFinished != null) OnVideoFinished(false);
		return false;
	}
}
