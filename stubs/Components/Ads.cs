// Stand-in for the Google Mobile Ads service (Android.Gms.Ads): prints what it loads and shows;
// a shown interstitial is closed at once and is no longer loaded until it is loaded again.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize ();
	}

	public class AdRequest
	{
		public const string DeviceIdEmulator = "B3EEABB8EE11C2BE770B684D95219ECB";

		private AdRequest ()
		{
		}

		internal int TestDevices { get; private set; }

		public class Builder
		{
			private readonly List<string> testDevices = new List<string> ();

			public Builder AddTestDevice (string deviceId)
			{
				testDevices.Add (deviceId);
				return this;
			}

			public AdRequest Build ()
			{
				return new AdRequest { TestDevices = testDevices.Count };
			}
		}
	}

	public class AdListener : Java.Lang.Object
	{
		public virtual void OnAdClosed ()
		{
		}
	}

	public class AdView : View
	{
		public AdView (Context context) : base (context)
		{
		}

		public AdSize AdSize { get; set; }

		public string AdUnitId { get; set; }

		public void LoadAd (AdRequest request)
		{
			Console.WriteLine ("ads: banner {0} loaded ({1} test devices)", AdUnitId, request.TestDevices);
		}

		public void Resume ()
		{
		}

		public void Pause ()
		{
		}
	}

	public class InterstitialAd : Java.Lang.Object
	{
		public InterstitialAd (Context context)
		{
		}

		public string AdUnitId { get; set; }

		public AdListener AdListener { get; set; }

		public bool IsLoaded { get; private set; }

		public void LoadAd (AdRequest request)
		{
			// IsLoaded turns true at once here and a load never fails, while the real ad is loaded
			// only after its request completes and OnAdLoaded fires.
			IsLoaded = true;
			Console.WriteLine ("ads: interstitial {0} loaded", AdUnitId);
		}

		public void Show ()
		{
			IsLoaded = false;
			Console.WriteLine ("ads: interstitial {0} shown", AdUnitId);
			if (AdListener != null)
				Host.Current.Post (AdListener.OnAdClosed);
		}
	}
}
