// Stand-in for Android's Android.Content and Android.Content.Res: contexts, intents, broadcasts,
// shared preferences (a file under the app's data folder) and resources read from the app's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.Runtime;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		// The device this context lives on: a stopped one ignores what is still sent to it.
		internal readonly Host Host = Host.Current;

		public const string ActivityService = "activity";
		public const string ConnectivityService = "connectivity";

		public Resources Resources {
			get { return Host.Resources; }
		}

		public AssetManager Assets {
			get { return Host.Assets; }
		}

		public string PackageName {
			get { return Host.PackageName; }
		}

		public Context ApplicationContext {
			get { return Host.ApplicationContext; }
		}

		public Context BaseContext {
			get { return this; }
		}

		public ContentResolver ContentResolver {
			get { return new ContentResolver (); }
		}

		public Java.Lang.Object GetSystemService (string name)
		{
			if (name == ActivityService)
				return new ActivityManager ();
			// Names other than these two give null here, though Android serves many more system
			// services.
			return name == ConnectivityService ? new Android.Net.ConnectivityManager () : null;
		}

		public void StartActivity (Intent intent)
		{
			if (!(this is Activity) && !intent.Flags.HasFlag (ActivityFlags.NewTask))
				throw new Android.Util.AndroidRuntimeException ("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
			Host.StartActivity (intent);
		}

		public ComponentName StartService (Intent intent)
		{
			return Host.StartService (intent);
		}

		public Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter)
		{
			Host.Receivers [receiver] = Tuple.Create (this, filter);
			return null;
		}

		public void SendBroadcast (Intent intent)
		{
			Host.Broadcast (intent);
		}

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			// Each call reads the file into a new instance; Android hands back one shared instance
			// per name, so here an instance made earlier does not see changes applied later
			// through another.
			return new SharedPreferences (System.IO.Path.Combine (Host.DataDir, "shared_prefs", name + ".xml"));
		}
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	public class ContentResolver
	{
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public class ComponentName : Java.Lang.Object
	{
		internal ComponentName (Type type)
		{
			ShortClassName = Java.Lang.Class.JavaName (type);
		}

		public string ShortClassName { get; private set; }
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		internal readonly Dictionary<string, object> Extras = new Dictionary<string, object> ();

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri) : this (action)
		{
			Data = uri;
		}

		public Intent (Context packageContext, Type type)
		{
			Component = type;
		}

		public string Action { get; private set; }

		public Android.Net.Uri Data { get; private set; }

		// The app's own class this intent starts, else null: an intent for another app.
		internal Type Component { get; private set; }

		public string Type { get; private set; }

		public ActivityFlags Flags { get; private set; }

		public Intent AddFlags (ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetType (string type)
		{
			Type = type;
			return this;
		}

		public Intent PutExtra (string name, int value)
		{
			Extras [name] = value;
			return this;
		}

		public Intent PutExtra (string name, string value)
		{
			Extras [name] = value;
			return this;
		}

		public Intent PutExtra (string name, Java.Lang.Object value)
		{
			Extras [name] = value;
			return this;
		}

		public int GetIntExtra (string name, int defaultValue)
		{
			object value;
			// An extra of another type throws an invalid cast here; Android's getIntExtra returns
			// the default value on a type mismatch.
			return Extras.TryGetValue (name, out value) ? (int)value : defaultValue;
		}

		public static Intent CreateChooser (Intent target, string title)
		{
			return new Intent (ActionChooser).PutExtra (ExtraIntent, target).PutExtra (ExtraTitle, title);
		}

		internal Intent Copy ()
		{
			var copy = (Intent)MemberwiseClone ();
			foreach (var extra in Extras)
				copy.Extras [extra.Key] = extra.Value;
			return copy;
		}

		public override string ToString ()
		{
			// The text format is this stub's own, not Android's Intent description.
			var parts = new List<string> { Action };
			if (Type != null)
				parts.Add ("type=" + Type);
			if (Data != null)
				parts.Add ("data=" + Data);
			parts.AddRange (Extras.Select (e => e.Key.Replace ("android.intent.extra.", "") + "=" + (e.Value is Intent ? "[" + e.Value + "]" : e.Value)));
			return string.Join (" ", parts);
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter (string action)
		{
			Action = action;
		}

		internal string Action { get; private set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive (Context context, Intent intent);
	}

	public interface ISharedPreferences
	{
		bool GetBoolean (string key, bool defValue);

		int GetInt (string key, int defValue);

		float GetFloat (string key, float defValue);

		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean (string key, bool value);

		ISharedPreferencesEditor PutInt (string key, int value);

		ISharedPreferencesEditor PutFloat (string key, float value);

		void Apply ();
	}

	// Kept as Android keeps it: <map><int name=".." value=".."/>…</map> in shared_prefs/NAME.xml.
	internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		private readonly string path;
		private readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public SharedPreferences (string path)
		{
			this.path = path;
			if (!File.Exists (path))
				return;
			foreach (var e in XDocument.Load (path).Root.Elements ()) {
				var text = (string)e.Attribute ("value");
				values [(string)e.Attribute ("name")] = e.Name == "boolean" ? bool.Parse (text)
					: e.Name == "int" ? int.Parse (text) : (object)float.Parse (text, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private T get<T> (string key, T defValue)
		{
			object value;
			return values.TryGetValue (key, out value) ? (T)value : defValue;
		}

		public bool GetBoolean (string key, bool defValue) => get (key, defValue);

		public int GetInt (string key, int defValue) => get (key, defValue);

		public float GetFloat (string key, float defValue) => get (key, defValue);

		public ISharedPreferencesEditor Edit () => this;

		private ISharedPreferencesEditor put (string key, object value)
		{
			// Puts land in the same map the getters read, so they show before Apply; an Android
			// editor's changes stay hidden until apply or commit.
			values [key] = value;
			return this;
		}

		public ISharedPreferencesEditor PutBoolean (string key, bool value) => put (key, value);

		public ISharedPreferencesEditor PutInt (string key, int value) => put (key, value);

		public ISharedPreferencesEditor PutFloat (string key, float value) => put (key, value);

		public void Apply ()
		{
			// Writes the file at once, on the caller's thread; Android applies to memory first and
			// writes to disk in the background.
			Directory.CreateDirectory (System.IO.Path.GetDirectoryName (path));
			new XElement ("map", values.Select (v => new XElement (v.Value is bool ? "boolean" : v.Value is int ? "int" : "float",
				new XAttribute ("name", v.Key), new XAttribute ("value", Convert.ToString (v.Value, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant ())))).Save (path);
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Portrait = 1
	}

	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80
	}
}

namespace Android.Content.Res
{
	public class Configuration
	{
		public Java.Util.Locale Locale { get; set; }
	}

	public class AssetManager
	{
		internal string Path (string name)
		{
			var path = System.IO.Path.Combine (Host.Current.AppDir, "Assets", name);
			if (!File.Exists (path))
				throw new IOException (name + " is not in the app's assets");
			return path;
		}
	}

	// The app's resources: ids from its generated Resource class, files and values from Resources/.
	public class Resources
	{
		private static readonly Dictionary<string, string> folders = new Dictionary<string, string> {
			{ "Layout", "layout" }, { "Animation", "anim" }, { "Raw", "raw" }, { "Drawable", "drawable" }
		};
		private readonly Dictionary<int, Tuple<string, string>> entries = new Dictionary<int, Tuple<string, string>> ();
		private Dictionary<string, string> strings;

		internal Resources (Type resourceClass)
		{
			foreach (var kind in resourceClass.GetNestedTypes ())
				foreach (var field in kind.GetFields (BindingFlags.Public | BindingFlags.Static))
					entries [(int)field.GetValue (null)] = Tuple.Create (kind.Name, field.Name);
			// Starts in English whatever the device; Android starts from the device's locale.
			UpdateConfiguration (new Configuration { Locale = new Java.Util.Locale ("en") }, null);
		}

		public Android.Util.DisplayMetrics DisplayMetrics {
			// A fresh object each time with HeightPixels left at 0, unlike Android, which reports
			// the screen's height.
			get { return new Android.Util.DisplayMetrics (); }
		}

		public class NotFoundException : Exception
		{
			public NotFoundException (string message) : base (message)
			{
			}
		}

		private Tuple<string, string> entry (int id)
		{
			Tuple<string, string> found;
			if (!entries.TryGetValue (id, out found))
				throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
			return found;
		}

		private static IEnumerable<XElement> values (string folder, string name)
		{
			var path = System.IO.Path.Combine (Host.Current.AppDir, "Resources", folder, name);
			return File.Exists (path) ? XDocument.Load (path).Root.Elements () : Enumerable.Empty<XElement> ();
		}

		// values/strings.xml, overridden by values-<language>/strings.xml.
		public void UpdateConfiguration (Configuration config, Android.Util.DisplayMetrics metrics)
		{
			strings = new Dictionary<string, string> ();
			foreach (var folder in new[] { "values", "values-" + config.Locale.Language })
				foreach (var e in values (folder, "strings.xml"))
					strings [(string)e.Attribute ("name")] = e.Value.Replace ("\\'", "'").Replace ("\\\"", "\"").Replace ("\\n", "\n");
		}

		public string GetString (int id)
		{
			// A name that has an id but no string here throws KeyNotFoundException rather than
			// Android's NotFoundException.
			return strings [entry (id).Item2];
		}

		public string GetText (int id)
		{
			return GetString (id);
		}

		public Color GetColor (int id)
		{
			var name = entry (id).Item2;
			return Color.ParseColor (values ("values", "colors.xml").First (e => (string)e.Attribute ("name") == name).Value);
		}

		public int GetIdentifier (string name, string defType, string defPackage)
		{
			var kind = char.ToUpperInvariant (defType [0]) + defType.Substring (1);
			return entries.Where (e => e.Value.Item1 == kind && e.Value.Item2 == name).Select (e => e.Key).FirstOrDefault ();
		}

		public string GetResourceEntryName (int id)
		{
			return entry (id).Item2;
		}

		internal string NameOrNull (int id)
		{
			Tuple<string, string> found;
			return entries.TryGetValue (id, out found) ? found.Item2 : null;
		}

		// The file of a layout, animation, raw or drawable resource.
		internal string FilePath (int id)
		{
			var e = entry (id);
			var dir = System.IO.Path.Combine (Host.Current.AppDir, "Resources", folders [e.Item1]);
			return Directory.GetFiles (dir, e.Item2 + ".*").First ();
		}
	}
}
