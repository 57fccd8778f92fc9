// Stand-in for Android's Android.App: activities, services and dialogs, their lifecycles run by the Host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }

		public bool NoHistory { get; set; }

		public string Label { get; set; }

		public string Theme { get; set; }

		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	public enum StartCommandResult
	{
		Sticky = 1
	}

	[Flags]
	public enum StartCommandFlags
	{
		None = 0
	}

	public class Activity : Context
	{
		public Activity ()
		{
			Window = new Window (this);
		}

		public Intent Intent { get; internal set; }

		public Window Window { get; private set; }

		public IWindowManager WindowManager {
			get { return new Display (); }
		}

		internal bool Finishing { get; set; }

		protected internal virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected internal virtual void OnStart ()
		{
		}

		protected internal virtual void OnResume ()
		{
		}

		protected internal virtual void OnPause ()
		{
		}

		protected internal virtual void OnStop ()
		{
		}

		protected internal virtual void OnDestroy ()
		{
		}

		public virtual void OnWindowFocusChanged (bool hasFocus)
		{
		}

		public virtual void OnBackPressed ()
		{
			Finish ();
		}

		protected internal virtual void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void SetContentView (int layoutResID)
		{
			SetContentView (LayoutInflater.From (this).Inflate (layoutResID, null));
		}

		public void SetContentView (View view)
		{
			Window.SetContent (view);
		}

		public View FindViewById (int id)
		{
			return Window.DecorView.FindViewById (id);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		public void RunOnUiThread (Action action)
		{
			Host.Post (action);
		}

		public void Finish ()
		{
			Host.Finish (this);
		}

		// Another instance in its place, made with the current configuration.
		public void Recreate ()
		{
			StartActivity (Intent);
			Finish ();
		}
	}

	public abstract class Service : Context
	{
		public virtual void OnCreate ()
		{
		}

		public virtual void OnStart (Intent intent, int startId)
		{
		}

		public virtual StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			OnStart (intent, startId);
			return StartCommandResult.Sticky;
		}

		public virtual void OnDestroy ()
		{
		}

		public abstract IBinder OnBind (Intent intent);

		public void StopSelf ()
		{
			Host.StopService (this);
		}
	}

	public class ActivityManager : Java.Lang.Object
	{
		public class RunningServiceInfo
		{
			public ComponentName Service { get; internal set; }
		}

		public IList<RunningServiceInfo> GetRunningServices (int maxNum)
		{
			return Host.Current.Services.Take (maxNum).Select (s => new RunningServiceInfo { Service = new ComponentName (s.GetType ()) }).ToList ();
		}
	}

	public class Dialog : Java.Lang.Object
	{
		public Dialog (Context context, int theme = 0)
		{
			// Any Context that is not an Activity fails this cast, while Android's Dialog
			// constructor accepts any Context.
			Owner = (Activity)context;
			Window = new Window (context);
		}

		internal Activity Owner { get; private set; }

		public Window Window { get; private set; }

		public event EventHandler CancelEvent;

		public void SetContentView (int layoutResID)
		{
			Window.SetContent (LayoutInflater.From (Owner).Inflate (layoutResID, null));
		}

		public View FindViewById (int id)
		{
			return Window.DecorView.FindViewById (id);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		public void Show ()
		{
			Host.Current.Dialogs.Add (this);
		}

		public void Dismiss ()
		{
			Host.Current.Dialogs.Remove (this);
		}

		// The back key, or a tap outside.
		public void Cancel ()
		{
			if (CancelEvent != null)
				CancelEvent (this, EventArgs.Empty);
			Dismiss ();
		}
	}

	public class AlertDialog : Dialog
	{
		private AlertDialog (Context context) : base (context)
		{
		}

		public class Builder
		{
			private readonly AlertDialog dialog;
			private readonly LinearLayout content;

			public Builder (Context context)
			{
				dialog = new AlertDialog (context);
				content = new LinearLayout (context);
				dialog.Window.SetContent (content);
			}

			private Builder add (View view)
			{
				content.AddView (view);
				return this;
			}

			public Builder SetTitle (string title)
			{
				// An empty or null title still adds an empty text line here, whereas Android hides
				// the title area when the title is empty.
				return add (new TextView (dialog.Owner) { Text = title });
			}

			public Builder SetMessage (string message)
			{
				return add (new TextView (dialog.Owner) { Text = message });
			}

			private Builder button (string text, EventHandler<DialogClickEventArgs> handler)
			{
				var b = new Button (dialog.Owner) { Text = text };
				b.Click += (s, e) => {
					dialog.Dismiss ();
					handler (dialog, new DialogClickEventArgs ());
				};
				return add (b);
			}

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				return button (text, handler);
			}

			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				// Both buttons are simply appended in call order; Android puts positive and
				// negative buttons in fixed places.
				return button (text, handler);
			}

			public AlertDialog Create ()
			{
				// Each call hands back the same dialog, where Android builds a new one on every
				// Create.
				return dialog;
			}
		}
	}
}
