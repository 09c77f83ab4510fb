// Stand-in for the Chartboost SDK (ChartboostSDK): caches no interstitials, so none is ever shown.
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
		public static bool hasInterstitial(CBLocation location) { return false; }
		public static void showInterstitial(CBLocation location) { }
	}
}
