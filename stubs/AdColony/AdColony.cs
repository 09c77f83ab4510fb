// Stand-in for the AdColony SDK: a video is available only while a test has set AdsForTest; showing it reports the video started
// and then finished or not as the test said. Without one, a show request reports back that no ad was shown.
using System;

public static class AdColony
{
	public static Action OnVideoStarted;
	public static Action<bool> OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	public static void Configure(string appVersion, string appId, params string[] zoneIds) { }
	public static void SetCustomID(string customId) { }
	public static bool IsV4VCAvailable(string zoneId) { return AdsForTest.Finished != null; }

	public static bool ShowV4VC(bool popupResult, string zoneId)
	{
		bool shown = IsV4VCAvailable(zoneId);
		if (shown && OnVideoStarted != null) OnVideoStarted();
		if (OnVideoFinished != null) OnVideoFinished(AdsForTest.Finished == true);
		return shown;
	}
}
