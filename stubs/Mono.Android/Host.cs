// Stand-in for the Android device and its launcher: loads the built app, runs its activities, dialogs,
// services and broadcasts on one UI thread, and reads the user's typed commands (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
	public class Host
	{
		private readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();
		private readonly List<Activity> activities = new List<Activity> ();
		private readonly StringBuilder output = new StringBuilder ();
		private Thread uiThread;
		private int outstanding;
		private long lastWork;

		public static Host Current { get; private set; }

		public string AppDir { get; private set; }

		public string DataDir { get; private set; }

		public string PackageName { get; private set; }

		public Resources Resources { get; private set; }

		public AssetManager Assets { get; private set; }

		public Context ApplicationContext { get; private set; }

		public IReadOnlyList<Activity> Activities {
			get { return activities; }
		}

		public Activity Top {
			get { return activities.LastOrDefault (); }
		}

		internal List<Dialog> Dialogs { get; } = new List<Dialog> ();

		internal List<Service> Services { get; } = new List<Service> ();

		internal Dictionary<BroadcastReceiver, Tuple<Context, IntentFilter>> Receivers { get; } = new Dictionary<BroadcastReceiver, Tuple<Context, IntentFilter>> ();

		// What went wrong on the UI thread, as a device's log would show it.
		public List<Exception> Errors { get; } = new List<Exception> ();

		public bool Ended { get; private set; }

		// Everything printed since the start.
		public string Output {
			get { lock (output) return output.ToString (); }
		}

		// Starts the app's launcher activity; the app's files are beside its assembly, its data in dataDir.
		public static Host Start (Assembly app, string dataDir, TextWriter echo = null)
		{
			var host = new Host ();
			Current = host;
			host.AppDir = Path.GetDirectoryName (app.Location);
			host.DataDir = dataDir;
			host.PackageName = (string)XDocument.Load (Path.Combine (host.AppDir, "AndroidManifest.xml")).Root.Attribute ("package");
			host.Resources = new Resources (app.GetTypes ().First (t => t.Name == "Resource" && t.GetNestedType ("Layout") != null));
			host.Assets = new AssetManager ();
			host.ApplicationContext = new Context ();
			Console.SetOut (new Writer (host, echo));
			var launcher = app.GetTypes ().First (t => t.GetCustomAttributes<ActivityAttribute> ().Any (a => a.MainLauncher));
			// A caller waiting for idle holds a pool thread; awaits' timers need free ones to come back in time.
			ThreadPool.SetMinThreads (16, 16);
			host.uiThread = new Thread (host.loop) { IsBackground = true, Name = "ui" };
			host.uiThread.Start ();
			host.StartActivity (new Intent (host.ApplicationContext, launcher));
			host.WaitIdle ();
			return host;
		}

		// The start command: the app's entry point hands itself over here.
		public static void Main (Assembly app)
		{
			var host = Start (app, Path.Combine (AppContext.BaseDirectory, "data"), Console.Out);
			host.Command ("screen");
			string line;
			while (!host.Ended && (line = Console.ReadLine ()) != null && line.Trim () != "quit") {
				try {
					host.Command (line);
				} catch (Exception e) {
					Console.WriteLine ("error: " + e.GetBaseException ().Message);
				}
			}
			host.Stop ();
		}

		private class Writer : TextWriter
		{
			private readonly Host host;
			private readonly TextWriter echo;

			public Writer (Host host, TextWriter echo)
			{
				this.host = host;
				this.echo = echo;
			}

			public override Encoding Encoding {
				get { return Encoding.UTF8; }
			}

			public override void Write (char value)
			{
				lock (host.output) {
					host.output.Append (value);
					if (echo != null)
						echo.Write (value);
				}
			}
		}

		private class UiContext : SynchronizationContext
		{
			private readonly Host host;

			public UiContext (Host host)
			{
				this.host = host;
			}

			public override void Post (SendOrPostCallback d, object state)
			{
				host.Post (() => d (state));
			}
		}

		private void loop ()
		{
			SynchronizationContext.SetSynchronizationContext (new UiContext (this));
			foreach (var action in queue.GetConsumingEnumerable ()) {
				try {
					action ();
				} catch (Exception e) {
					Errors.Add (e);
					Console.WriteLine ("error: " + e);
				}
				lastWork = Environment.TickCount64;
				Interlocked.Decrement (ref outstanding);
			}
		}

		public void Post (Action action)
		{
			if (queue.IsAddingCompleted)
				return;
			Interlocked.Increment (ref outstanding);
			try {
				queue.Add (action);
			} catch (InvalidOperationException) {
				// stopped meanwhile
			}
		}

		// Runs after delay ms; the UI thread is not idle until it has run.
		public void PostDelayed (Action action, long delay)
		{
			Interlocked.Increment (ref outstanding);
			Task.Delay ((int)delay).ContinueWith (t => {
				Post (action);
				Interlocked.Decrement (ref outstanding);
			});
		}

		// Work off the UI thread whose result comes back on it; the UI thread is not idle meanwhile.
		internal Task<T> Background<T> (Func<T> work)
		{
			var result = new TaskCompletionSource<T> ();
			Interlocked.Increment (ref outstanding);
			Task.Run (() => {
				try {
					var value = work ();
					Post (() => result.SetResult (value));
				} catch (Exception e) {
					Post (() => result.SetException (e));
				}
				Interlocked.Decrement (ref outstanding);
			});
			return result.Task;
		}

		// Runs on the UI thread and waits for it.
		public T Run<T> (Func<T> func)
		{
			var done = new TaskCompletionSource<T> ();
			Post (() => {
				try {
					done.SetResult (func ());
				} catch (Exception e) {
					done.SetException (e);
				}
			});
			return done.Task.Result;
		}

		public void Run (Action action)
		{
			Run (() => {
				action ();
				return 0;
			});
		}

		// Idle: nothing queued or pending, and nothing ran for a short while (awaits come back meanwhile).
		public void WaitIdle ()
		{
			var deadline = Environment.TickCount64 + 20000;
			while (Environment.TickCount64 < deadline && (outstanding > 0 || Environment.TickCount64 - lastWork < 150))
				Thread.Sleep (10);
		}

		public void Stop ()
		{
			queue.CompleteAdding ();
		}

		internal void StartActivity (Intent intent)
		{
			// An intent without a component is only printed here; Android would resolve it to a
			// matching activity, and throw ActivityNotFoundException when none matches.
			if (intent.Component == null)
				Console.WriteLine ("intent: " + intent);
			else
				Post (() => launch (intent));
		}

		private static bool noHistory (Activity a)
		{
			return a.GetType ().GetCustomAttributes<ActivityAttribute> ().Any (x => x.NoHistory);
		}

		private void launch (Intent intent)
		{
			var below = Top;
			var activity = (Activity)Activator.CreateInstance (intent.Component);
			activity.Intent = intent;
			Console.WriteLine ("activity: " + activity.GetType ().Name + " started");
			if (below != null)
				below.OnPause ();
			activities.Add (activity);
			activity.OnCreate (null);
			activity.OnStart ();
			activity.OnResume ();
			if (below != null) {
				below.OnStop ();
				if (noHistory (below)) {
					activities.Remove (below);
					below.OnDestroy ();
				}
			}
			activity.OnWindowFocusChanged (true);
		}

		internal void Finish (Activity activity)
		{
			Post (() => {
				if (!activities.Contains (activity))
					return;
				var wasTop = activity == Top;
				if (wasTop)
					activity.OnPause ();
				activities.Remove (activity);
				Dialogs.RemoveAll (d => d.Owner == activity);
				foreach (var r in Receivers.Where (r => r.Value.Item1 == activity).ToList ())
					Receivers.Remove (r.Key);
				if (wasTop && Top != null) {
					// The activity coming back gets no OnRestart here, though Android calls
					// onRestart before onStart on a stopped activity.
					Top.OnStart ();
					Top.OnResume ();
					Top.OnWindowFocusChanged (true);
				}
				if (wasTop)
					activity.OnStop ();
				activity.OnDestroy ();
				if (activities.Count == 0) {
					Ended = true;
					Console.WriteLine ("app: its last activity finished");
				}
			});
		}

		internal ComponentName StartService (Intent intent)
		{
			Post (() => {
				var service = Services.FirstOrDefault (s => s.GetType () == intent.Component);
				if (service == null) {
					service = (Service)Activator.CreateInstance (intent.Component);
					Services.Add (service);
					service.OnCreate ();
				}
				// startId here is the count of running services; Android passes a number unique to
				// each start request.
				service.OnStartCommand (intent, StartCommandFlags.None, Services.Count);
			});
			return new ComponentName (intent.Component);
		}

		internal void StopService (Service service)
		{
			Post (() => {
				if (Services.Remove (service))
					service.OnDestroy ();
			});
		}

		// Delivered on the UI thread to each receiver registered for the intent's action.
		internal void Broadcast (Intent intent)
		{
			var copy = intent.Copy ();
			Post (() => {
				// Only the filter's action is compared here; Android also matches an intent's
				// categories and data against the filter.
				foreach (var r in Receivers.Where (r => r.Value.Item2.Action == copy.Action).ToList ())
					r.Key.OnReceive (r.Value.Item1, copy);
			});
		}

		// The top window: the newest dialog, else the top activity.
		private View window ()
		{
			var dialog = Dialogs.LastOrDefault ();
			return dialog != null ? dialog.Window.DecorView : Top.Window.DecorView;
		}

		private string idName (View v)
		{
			return v.Id == -1 ? "" : " " + (Resources.NameOrNull (v.Id) ?? v.Id.ToString ());
		}

		private static IEnumerable<Tuple<View, int>> shown (View v, int depth)
		{
			if (v.Visibility == ViewStates.Gone)
				yield break;
			yield return Tuple.Create (v, depth);
			var group = v as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
				foreach (var c in shown (group.GetChildAt (i), depth + 1))
					yield return c;
		}

		public string Screen ()
		{
			if (Ended)
				return "(the app has ended)\n";
			var sb = new StringBuilder ("== " + Top.GetType ().Name + (Dialogs.Any () ? ", dialog" : "") + "\n");
			foreach (var v in shown (window (), -1).Skip (1))
				sb.Append (new string (' ', 2 * v.Item2) + v.Item1.GetType ().Name + idName (v.Item1) + v.Item1.Describe ()
					+ (v.Item1.Visibility == ViewStates.Invisible ? " invisible" : "") + "\n");
			return sb.ToString ();
		}

		private View find (string x)
		{
			return shown (window (), 0).Select (v => v.Item1).FirstOrDefault (v => v.Visibility == ViewStates.Visible
				&& (idName (v) == " " + x || (v is TextView && ((TextView)v).Text == x)));
		}

		// One typed command; answers the top window once the UI thread is idle.
		public string Command (string line)
		{
			var words = line.Trim ().Split (new[] { ' ' }, 2);
			var arg = words.Length > 1 ? words [1] : "";
			switch (words [0]) {
			case "screen":
				break;
			case "tap":
				Run (() => {
					var v = find (arg);
					while (v != null && !v.Clickable)
						v = v.ParentGroup;
					if (v == null)
						Console.WriteLine ("tap: nothing to tap called " + arg);
					else
						v.PerformClick ();
				});
				break;
			case "seek":
				var i = arg.LastIndexOf (' ');
				Run (() => ((SeekBar)find (arg.Substring (0, i))).Progress = int.Parse (arg.Substring (i + 1)));
				break;
			case "back":
				Run (() => {
					if (Dialogs.Any ())
						Dialogs.Last ().Cancel ();
					else
						Top.OnBackPressed ();
				});
				break;
			case "wait":
				Thread.Sleep ((int)(double.Parse (arg, System.Globalization.CultureInfo.InvariantCulture) * 1000));
				break;
			default:
				Console.WriteLine ("commands: screen, tap X, seek X N, back, wait N, quit");
				break;
			}
			WaitIdle ();
			var screen = Run (Screen);
			Console.Write (screen);
			return screen;
		}
	}
}
