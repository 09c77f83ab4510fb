// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banners load nothing and report OnAdFailedToLoad; an interstitial is loaded
// only while a test has set AdsForTest (else its load fails too), and shown it reports opening and then closing at once (the game
// judges watched or skipped by how long it stayed open).
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	internal static class NoAds
	{
		public const string Message = "no ads on this machine";

		public static void Fail(object sender, EventHandler<AdFailedToLoadEventArgs> handler)
		{
			if (handler != null) handler(sender, new AdFailedToLoadEventArgs { Message = Message });
		}
	}

	public class BannerView
	{
		public AdPosition side;
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			side = position;
		}

		public void LoadAd(AdRequest request) { NoAds.Fail(this, OnAdFailedToLoad); }
		public void Show() { }
		public void Hide() { }
		public void Destroy() { }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) { if (!IsLoaded()) NoAds.Fail(this, OnAdFailedToLoad); }
		public bool IsLoaded() { return AdsForTest.Finished != null; }

		public void Show()
		{
			if (!IsLoaded()) return;
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
		public void Destroy() { }
	}

	// AdManager looks for these when a rewarded ad finishes; the game ships no such component, so it only answers the call.
	public class LoadAd : UnityEngine.MonoBehaviour
	{
		public void CheckForAds() { }
	}
}
