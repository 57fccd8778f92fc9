/*
 * Keeps one interstitial ad: ConstructFullPageAdd creates and stores it, CustomBuild loads a
 * request that marks every Constants.TestDevices id as a test device, and InterstitialListerner
 * loads the stored ad again after it closes.
 */
using Android.Content;
using Android.Gms.Ads;
using TekaArtisKorea.Droid;

namespace CelebGame.Droid.Ads
{
	public static class AdWrapper
	{
		// The full page ad that the listener loads again once it is closed
		internal static InterstitialAd FullPageAd { get; private set; }

		public static InterstitialAd ConstructFullPageAdd (Context context, string unitId)
		{
			FullPageAd = new InterstitialAd (context) { AdUnitId = unitId };
			return FullPageAd;
		}

		public static void CustomBuild (InterstitialAd ad)
		{
			var builder = new AdRequest.Builder ();
			foreach (var deviceId in Constants.TestDevices) {
				builder.AddTestDevice (deviceId);
			}
			ad.LoadAd (builder.Build ());
		}
	}

	public class InterstitialListerner : AdListener
	{
		public override void OnAdClosed ()
		{
			// Reloads the ad that ConstructFullPageAdd last stored, so that call must have run
			// first.
			AdWrapper.CustomBuild (AdWrapper.FullPageAd);
		}
	}
}
