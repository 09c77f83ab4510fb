// Stand-in for the Chartboost SDK (ChartboostSDK): an interstitial is cached only while a test has set AdsForTest; shown, it reports
// that it was displayed and then closed at once (the game judges watched or skipped by how long it stayed open).
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;

		CBLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;

		public static void cacheInterstitial(CBLocation location) { }
		public static bool hasInterstitial(CBLocation location) { return AdsForTest.Finished != null; }

		public static void showInterstitial(CBLocation location)
		{
			if (!hasInterstitial(location)) return;
			if (didDisplayInterstitial != null) didDisplayInterstitial(location);
			if (didCloseInterstitial != null) didCloseInterstitial(location);
		}
	}
}
