// Not a package: the one switch the ad SDKs' stand-ins (AdColony/, UnityAds/, Chartboost/, GoogleMobileAds/) share. Unset, as at
// launch, no network has an ad; a test's call to AdsForTest.SetForTest gives each one an ad ready, which when shown is finished or
// skipped as the call says.
public static class AdsForTest
{
	// null: no ads; true: a shown ad is watched to its end; false: it is skipped.
	internal static bool? Finished;

	public static void SetForTest(bool? finished) { Finished = finished; }
}
