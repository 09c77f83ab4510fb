// Stand-in for the engine's Unity Ads (UnityEngine.Advertisements): not supported here; ready only while a test has set AdsForTest,
// and then Show reports the ad Finished or Skipped as the test said; otherwise Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public string gamerSid { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool allowPrecache { get; set; }
		public static bool isSupported { get { return false; } }
		public static bool isShowing { get { return false; } }

		public static void Initialize(string appId) { }
		public static bool isReady(string zoneId) { return AdsForTest.Finished != null; }

		public static void Show(string zoneId, ShowOptions options)
		{
			ShowResult result = AdsForTest.Finished == null ? ShowResult.Failed : AdsForTest.Finished == true ? ShowResult.Finished : ShowResult.Skipped;
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
