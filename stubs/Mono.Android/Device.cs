// Stand-in for the device's parts that Android wraps (Android.Graphics, .Media, .Net, .Provider, .Util, .OS):
// pictures are read for their size only, sounds are printed, the network is always there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int argb;

		private Color (int argb)
		{
			this.argb = argb;
		}

		public static readonly Color Transparent = new Color (0);

		public static Color Rgb (int red, int green, int blue)
		{
			return new Color (unchecked((int)0xff000000) | red << 16 | green << 8 | blue);
		}

		public static Color ParseColor (string colorString)
		{
			// Only #RRGGBB and #AARRGGBB hex work here; a color name such as red throws
			// FormatException, though Android accepts a set of names.
			var argb = Convert.ToUInt32 (colorString.TrimStart ('#'), 16);
			return new Color ((int)(colorString.Length == 7 ? argb | 0xff000000 : argb));
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1
	}

	public class Typeface : Java.Lang.Object
	{
		private Typeface ()
		{
		}

		public static Typeface CreateFromAsset (AssetManager mgr, string path)
		{
			// Only checks that the file exists; no font is loaded.
			mgr.Path (path);
			return new Typeface ();
		}
	}

	public class Bitmap : Java.Lang.Object
	{
		public sealed class Config
		{
			public static readonly Config Argb8888 = new Config ();
		}

		internal string Name { get; set; }

		public int Width { get; internal set; }

		public int Height { get; internal set; }

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			return new Bitmap { Name = "screenshot", Width = width, Height = height };
		}

		public void Recycle ()
		{
		}

		public override string ToString ()
		{
			return Name + " " + Width + "x" + Height;
		}
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas (Bitmap bitmap)
		{
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }

			public int InSampleSize { get; set; }

			public int OutWidth { get; set; }

			public int OutHeight { get; set; }
		}

		// Reads the PNG's size from its header; the pixels are not decoded.
		public static Task<Bitmap> DecodeResourceAsync (Resources res, int id, Options opts)
		{
			var path = res.FilePath (id);
			return Host.Current.Background (() => {
				var header = new byte[24];
				using (var file = File.OpenRead (path))
					file.Read (header, 0, header.Length);
				Func<int, int> int32 = i => header [i] << 24 | header [i + 1] << 16 | header [i + 2] << 8 | header [i + 3];
				opts.OutWidth = int32 (16);
				opts.OutHeight = int32 (20);
				// Any sample size divides directly here, so 3 turns 300 px into 100; Android
				// rounds it down to a power of two, giving 150.
				var sample = Math.Max (1, opts.InSampleSize);
				return opts.InJustDecodeBounds ? null : new Bitmap {
					Name = res.GetResourceEntryName (id), Width = opts.OutWidth / sample, Height = opts.OutHeight / sample
				};
			});
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable (Color color)
		{
		}
	}
}

namespace Android.Media
{
	public enum Stream
	{
		Music = 3
	}

	public class SoundPool : Java.Lang.Object
	{
		private readonly Dictionary<int, string> loaded = new Dictionary<int, string> ();

		public SoundPool (int maxStreams, Stream streamType, int srcQuality)
		{
		}

		public int Load (Context context, int resId, int priority)
		{
			context.Resources.FilePath (resId);
			loaded [loaded.Count + 1] = context.Resources.GetResourceEntryName (resId);
			return loaded.Count;
		}

		public int Play (int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
		{
			Console.WriteLine ("sound: {0} at volume {1}", loaded [soundID], leftVolume);
			// Gives back the sound id, where Android returns a separate stream id.
			return soundID;
		}
	}

	public class MediaPlayer : Java.Lang.Object
	{
		private string name;

		public static MediaPlayer Create (Context context, int resid)
		{
			context.Resources.FilePath (resid);
			return new MediaPlayer { name = context.Resources.GetResourceEntryName (resid) };
		}

		public bool IsPlaying { get; private set; }

		public bool Looping { get; set; }

		private float volume;

		public void SetVolume (float leftVolume, float rightVolume)
		{
			volume = leftVolume;
		}

		public void SeekTo (int msec)
		{
		}

		public void Start ()
		{
			IsPlaying = true;
			Console.WriteLine ("music: {0} plays at volume {1}{2}", name, volume, Looping ? ", looping" : "");
		}

		public void Pause ()
		{
			IsPlaying = false;
			Console.WriteLine ("music: {0} paused", name);
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private string text;

		public static Uri Parse (string uriString)
		{
			return new Uri { text = uriString };
		}

		public override string ToString ()
		{
			return text;
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected {
			get { return true; }
		}
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo {
			get { return new NetworkInfo (); }
		}
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public static class Images
		{
			public static class Media
			{
				private static int count;

				// Records the picture in the gallery and answers its content URI.
				public static string InsertImage (ContentResolver cr, Android.Graphics.Bitmap source, string title, string description)
				{
					var uri = "content://media/external/images/media/" + ++count;
					Console.WriteLine ("media: picture {0} ({1}) saved as {2}", title, source, uri);
					return uri;
				}
			}
		}
	}
}

namespace Android.Util
{
	public class AndroidRuntimeException : Exception
	{
		public AndroidRuntimeException (string message) : base (message)
		{
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int HeightPixels { get; set; }
	}

	public static class Log
	{
		public static int Debug (string tag, string msg)
		{
			Console.WriteLine ("{0}: {1}", tag, msg);
			// Always 0 here; Android returns the number of bytes written.
			return 0;
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
	}

	public interface IBinder
	{
	}
}
