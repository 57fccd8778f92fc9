// Stand-in for the Flurry analytics service (Flurry.Analytics): prints the session events it would send.
using System;
using Android.Content;

namespace Flurry.Analytics
{
	public static class FlurryAgent
	{
		private static bool logEnabled;

		public static void SetLogEnabled (bool enabled)
		{
			logEnabled = enabled;
		}

		private static void log (string what, Context context)
		{
			if (logEnabled)
				Console.WriteLine ("flurry: {0} ({1})", what, context.GetType ().Name);
		}

		/// <summary>
		/// apiKey is ignored here; the real agent reports to that key's app.
		/// </summary>
		public static void Init (Context context, string apiKey)
		{
			log ("init", context);
		}

		public static void OnStartSession (Context context, string apiKey)
		{
			log ("session started", context);
		}

		public static void OnEndSession (Context context)
		{
			log ("session ended", context);
		}
	}
}
