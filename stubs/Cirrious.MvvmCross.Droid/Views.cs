// Stand-in for MvvmCross 3's Android part (Cirrious.*.Droid): the setup, the splash screen that runs it and
// starts the app, activities that get their view model by name, and the presenter that shows and closes them.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.CrossCore.Droid.Platform
{
	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}
}

namespace Cirrious.MvvmCross.Droid.Platform
{
	public abstract class MvxAndroidSetup
	{
		protected MvxAndroidSetup (Context applicationContext)
		{
			ApplicationContext = applicationContext;
		}

		protected Context ApplicationContext { get; private set; }

		protected abstract MvxApplication CreateApp ();

		// The app's place for its platform registrations, once the core app is initialized.
		protected virtual void InitializeLastChance ()
		{
		}

		public void Initialize ()
		{
			Mvx.Initialize ();
			Mvx.RegisterSingleton<IMvxViewPresenter> (new MvxAndroidViewPresenter ());
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity> (new MvxAndroidViewPresenter ());
			CreateApp ().Initialize ();
			InitializeLastChance ();
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Views
{
	internal class MvxAndroidViewPresenter : IMvxViewPresenter, IMvxAndroidCurrentTopActivity
	{
		public Activity Activity {
			get { return Host.Current.Top; }
		}

		// GameViewModel is shown by the activity GameView.
		public void Show (Type viewModelType)
		{
			var name = viewModelType.Name.Substring (0, viewModelType.Name.Length - "Model".Length);
			var view = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ())
				.First (t => t.Name == name && typeof(MvxActivity).IsAssignableFrom (t));
			Host.Current.ApplicationContext.StartActivity (new Intent (Host.Current.ApplicationContext, view).AddFlags (ActivityFlags.NewTask));
		}

		public void Close (IMvxViewModel viewModel)
		{
			foreach (var view in Host.Current.Activities.OfType<MvxActivity> ().Where (a => a.ViewModel == viewModel).ToList ())
				view.Finish ();
		}
	}

	public abstract class MvxActivity : Activity
	{
		public IMvxViewModel ViewModel { get; set; }

		// The view model named after the view (AboutView: AboutViewModel), made with constructor injection.
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			var name = GetType ().Name + "Model";
			var type = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ())
				.FirstOrDefault (t => t.Name == name && typeof(IMvxViewModel).IsAssignableFrom (t));
			if (type != null)
				ViewModel = (IMvxViewModel)Mvx.IocConstruct (type);
		}

		// Inflates the layout and binds each view's local:MvxBind to the view model.
		public override void SetContentView (int layoutResID)
		{
			var inflater = LayoutInflater.From (this);
			inflater.Factory = (view, element) => {
				var bind = element.Attributes ().FirstOrDefault (a => a.Name.LocalName == "MvxBind");
				if (bind != null)
					MvxViewBinding.Bind (ViewModel, view, bind.Value);
			};
			SetContentView (inflater.Inflate (layoutResID, null));
		}
	}

	public abstract class MvxSplashScreenActivity : MvxActivity
	{
		private static Host setUpOn;
		private readonly int resourceId;

		protected MvxSplashScreenActivity (int resourceId)
		{
			this.resourceId = resourceId;
		}

		// Runs the app's Setup once a start, then the app start.
		protected override void OnCreate (Bundle bundle)
		{
			// Setup runs synchronously here, before the layout is set; MvvmCross's splash screen
			// runs it on a background thread.
			if (setUpOn != Host.Current) {
				setUpOn = Host.Current;
				var setup = GetType ().Assembly.GetTypes ().First (t => typeof(Cirrious.MvvmCross.Droid.Platform.MvxAndroidSetup).IsAssignableFrom (t) && !t.IsAbstract);
				((Cirrious.MvvmCross.Droid.Platform.MvxAndroidSetup)Activator.CreateInstance (setup, ApplicationContext)).Initialize ();
			}
			base.OnCreate (bundle);
			SetContentView (resourceId);
			Mvx.Resolve<IMvxAppStart> ().Start ();
		}
	}
}
