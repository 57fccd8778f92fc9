// Stand-in for Xamarin.Android's Java bindings (Java.Lang, Java.Util): only what the app calls.
using System;
using System.Text.RegularExpressions;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		// Java's class of a C# type: its namespace lower-cased, a dot, its name (android.widget.TextView).
		public Class Class {
			get { return new Class (GetType ()); }
		}

		public virtual void Dispose ()
		{
		}
	}

	public class Class
	{
		internal Class (Type type)
		{
			Name = JavaName (type);
		}

		public string Name { get; private set; }

		internal static string JavaName (Type type)
		{
			return type.Namespace.ToLowerInvariant () + "." + type.Name;
		}
	}

	public static class String
	{
		// Java's %d, %s and %1$d arguments, written the .NET way.
		public static string Format (string format, params object[] args)
		{
			int next = 0;
			var net = Regex.Replace (format.Replace ("{", "{{").Replace ("}", "}}"), @"%%|%(?:(\d+)\$)?[dsf]", m =>
				m.Value == "%%" ? "%" : "{" + (m.Groups [1].Success ? int.Parse (m.Groups [1].Value) - 1 : next++) + "}");
			return string.Format (net, args);
		}
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale (string language)
		{
			// Splits at '-' or '_', unlike Java's Locale, which keeps the whole string
			// lower-cased.
			Language = language.Split ('-', '_') [0].ToLowerInvariant ();
		}

		public string Language { get; private set; }

		public static Locale Default { get; set; }
	}
}
