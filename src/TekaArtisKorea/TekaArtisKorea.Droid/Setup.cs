/*
 * Connects the Android app to MvvmCross: CreateApp hands over the core App, and
 * InitializeLastChance registers the Android services as singletons, loads all sounds and sets the
 * app's language. IsDefaultLanguageSetting true gives en-US, and false gives ms.
 */
using Android.Content;
using Android.Content.Res;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.ViewModels;
using CelebGame.Core.Services;

namespace TekaArtisKorea.Droid
{
	public class Setup : MvxAndroidSetup
	{
		public Setup (Context applicationContext) : base (applicationContext)
		{
		}

		protected override MvxApplication CreateApp ()
		{
			return new CelebGame.Core.App ();
		}

		protected override void InitializeLastChance ()
		{
			// One GameSettings instance serves both the registration and the language read below.
			var settings = new GameSettings (ApplicationContext);
			Mvx.RegisterSingleton<IGameSettings> (settings);
			Mvx.RegisterSingleton<ISoundManager> (new SoundManager (ApplicationContext));
			Mvx.RegisterSingleton<IAppInfo> (new AppInfo (ApplicationContext));
			Mvx.RegisterSingleton<IInAppPurchase> (new InAppPurchase ());
			Mvx.RegisterSingleton<IAnswers> (new Answers ());
			Mvx.RegisterSingleton<IUserInteraction> (new UserInteraction ());

			// Sounds and the saved language are ready before the game screen opens (see GameView.startEffect)
			new MiscHelpers ().LoadAllSounds ();
			var locale = new Java.Util.Locale (settings.IsDefaultLanguageSetting ? "en-US" : "ms");
			Java.Util.Locale.Default = locale;
			var resources = ApplicationContext.Resources;
			// Updating the resources' configuration makes strings loaded afterwards follow the
			// locale; setting Locale.Default alone does not change resource lookups.
			resources.UpdateConfiguration (new Configuration { Locale = locale }, resources.DisplayMetrics);
		}
	}
}
