// A plain stand-in for the AdMob plugin, which can't be had here: it serves no ad and writes each
// load, show, hide and destroy to the console, so that a run shows when the game asks for an ad.
using System;

namespace GoogleMobileAds.Api {
	public enum AdSize { Banner }

	public enum AdPosition { Top }

	public class AdRequest {
		public class Builder {
			public AdRequest Build () => new AdRequest ();
		}
	}

	public class BannerView {
		public BannerView (string adUnitId, AdSize adSize, AdPosition position) {}
		public void LoadAd (AdRequest request) => Console.WriteLine ("banner loaded");
		public void Show () => Console.WriteLine ("banner shown");
		public void Hide () => Console.WriteLine ("banner hidden");
		public void Destroy () => Console.WriteLine ("banner destroyed");
	}

	public class InterstitialAd {
		public InterstitialAd (string adUnitId) {}
		public void LoadAd (AdRequest request) => Console.WriteLine ("interstitial loaded");
		public void Show () => Console.WriteLine ("interstitial shown");
		public void Destroy () => Console.WriteLine ("interstitial destroyed");
	}
}
