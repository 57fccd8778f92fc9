/*
 * Shows the about screen in portrait and passes its main layout to CustomFont so the custom font
 * is applied there. Flurry is set up once in OnCreate, and OnStart and OnStop then open and close
 * an analytics session each time the screen becomes visible or hidden.
 */
using Android.App;
using Android.Content.PM;
using Cirrious.MvvmCross.Droid.Views;
using Flurry.Analytics;
using Android.OS;
using Android.Views;

namespace TekaArtisKorea.Droid
{
	[Activity(Theme = "@android:style/Theme.Light.NoTitleBar", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
	public class AboutView : MvxActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);  
			// The layout must be set before customizeInterface runs, because that method looks up
			// mainLayout in it.
			SetContentView(Resource.Layout.AboutView);	

			customizeInterface();

			//Flurry setup
			FlurryAgent.SetLogEnabled (true);
			FlurryAgent.Init(this, Constants.FlurryID);
		}

		protected override void OnStart()
		{
			base.OnStart();
			FlurryAgent.OnStartSession(this, Constants.FlurryID);
		}

		protected override void OnStop()
		{
			base.OnStop();
			FlurryAgent.OnEndSession(this);
		}

		#region private functions

		private void customizeInterface()
		{
			CustomFont semibold = new CustomFont(this);
			ViewGroup mainView = (ViewGroup)FindViewById (Resource.Id.mainLayout);
			semibold.SetFont (mainView);

		}


		#endregion
	}
}
