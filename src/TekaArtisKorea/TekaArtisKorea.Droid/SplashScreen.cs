/*
 * Launcher activity that shows the SplashScreen layout while MvvmCross setup runs; NoHistory drops
 * it from the back stack once the next screen opens.
 */
using Android.App;
using Android.Content.PM;
using Cirrious.MvvmCross.Droid.Views;

namespace TekaArtisKorea.Droid
{
	[Activity (Label = "Teka Artis Korea", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
	public class SplashScreen : MvxSplashScreenActivity
	{
		public SplashScreen () : base (Resource.Layout.SplashScreen)
		{
		}
	}
}
