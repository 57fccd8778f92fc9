// Stand-in for Android's Android.Views: the view tree (kept, neither laid out nor drawn), windows,
// layout inflation from the app's .axml files, and animations whose events come back on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
	/// <summary>
	/// Views keep their ids, tags, parents and children but are never measured or drawn, so the
	/// drawing and colour calls do nothing. The inflater builds Android.Widget views by reflection
	/// from layout XML. Animations only post their start and end events through the host.
	/// </summary>
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum WindowFeatures
	{
		NoTitle = 1
	}

	public class View : Java.Lang.Object
	{
		public View (Context context)
		{
			Id = -1;
		}

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public object Tag { get; set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		internal ViewGroup ParentGroup { get; set; }

		/// <summary>
		/// Width, Height and MeasuredHeight are always 0 in this stub, while Android gives the
		/// sizes found by layout.
		/// </summary>
		public int Width {
			get { return 0; }
		}

		public int Height {
			get { return 0; }
		}

		public int MeasuredHeight {
			get { return 0; }
		}

		public event EventHandler Click;

		internal bool Clickable {
			get { return Click != null; }
		}

		public virtual bool PerformClick ()
		{
			if (Click == null)
				return false;
			Click (this, EventArgs.Empty);
			return true;
		}

		public void SetBackgroundColor (Color color)
		{
		}

		public void Invalidate ()
		{
		}

		public void Draw (Canvas canvas)
		{
		}

		public void GetLocationOnScreen (int[] location)
		{
			// Always reports (0, 0) in this stub, while Android gives the view's real position on
			// screen.
			location [0] = location [1] = 0;
		}

		public void StartAnimation (Android.Views.Animations.Animation animation)
		{
			animation.Run ();
		}

		public virtual View FindViewById (int id)
		{
			return Id == id ? this : null;
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		// What the host's `screen` shows after the class and id.
		internal virtual string Describe ()
		{
			return "";
		}
	}

	public class ViewGroup : View
	{
		private readonly List<View> children = new List<View> ();

		public ViewGroup (Context context) : base (context)
		{
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height)
			{
			}

			public int LeftMargin { get; set; }

			public int TopMargin { get; set; }
		}

		public int ChildCount {
			get { return children.Count; }
		}

		public View GetChildAt (int index)
		{
			return children [index];
		}

		public void AddView (View child)
		{
			children.Add (child);
			child.ParentGroup = this;
		}

		public void AddView (View child, LayoutParams layoutParams)
		{
			child.LayoutParameters = layoutParams;
			AddView (child);
		}

		public void RemoveAllViews ()
		{
			children.Clear ();
		}

		public override View FindViewById (int id)
		{
			return base.FindViewById (id) ?? children.Select (c => c.FindViewById (id)).FirstOrDefault (v => v != null);
		}
	}

	public class WindowManagerLayoutParams
	{
		public int WindowAnimations { get; set; }
	}

	public class Window
	{
		internal Window (Context context)
		{
			DecorView = new ViewGroup (context);
			Attributes = new WindowManagerLayoutParams ();
		}

		public View DecorView { get; private set; }

		public WindowManagerLayoutParams Attributes { get; private set; }

		public bool RequestFeature (WindowFeatures featureId)
		{
			// Always true in this stub, while Android throws when a feature is requested after
			// content is set.
			return true;
		}

		public void SetBackgroundDrawable (Android.Graphics.Drawables.Drawable drawable)
		{
		}

		internal void SetContent (View view)
		{
			var decor = (ViewGroup)DecorView;
			decor.RemoveAllViews ();
			decor.AddView (view);
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display : IWindowManager
	{
		public Display DefaultDisplay {
			get { return this; }
		}

		public void GetMetrics (Android.Util.DisplayMetrics outMetrics)
		{
		}
	}

	public class LayoutInflater
	{
		private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		private readonly Context context;

		private LayoutInflater (Context context)
		{
			this.context = context;
		}

		// Called with each view made and its element, so that MvvmCross can read its local:MvxBind.
		public Action<View, XElement> Factory { get; set; }

		public static LayoutInflater From (Context context)
		{
			return new LayoutInflater (context);
		}

		public View Inflate (int resource, ViewGroup root)
		{
			// Returns the inflated view even when root is given, while Android returns root in
			// that case.
			var view = create (XDocument.Load (context.Resources.FilePath (resource)).Root);
			if (root != null)
				root.AddView (view);
			return view;
		}

		private View create (XElement e)
		{
			var name = e.Name.LocalName;
			var type = typeof(View).Assembly.GetType ("Android.Widget." + name);
			var view = (View)Activator.CreateInstance (type, context);
			var res = context.Resources;
			var id = (string)e.Attribute (android + "id");
			if (id != null)
				view.Id = res.GetIdentifier (id.Substring (id.IndexOf ('/') + 1), "id", null);
			var text = (string)e.Attribute (android + "text");
			if (text != null)
				((Android.Widget.TextView)view).Text = text.StartsWith ("@string/") ? res.GetString (res.GetIdentifier (text.Substring (8), "string", null)) : text;
			var visibility = (string)e.Attribute (android + "visibility");
			if (visibility != null)
				view.Visibility = (ViewStates)Enum.Parse (typeof(ViewStates), visibility, true);
			var max = (string)e.Attribute (android + "max");
			if (max != null)
				((Android.Widget.SeekBar)view).Max = int.Parse (max);
			var isChecked = (string)e.Attribute (android + "checked");
			if (isChecked != null)
				((Android.Widget.RadioButton)view).Checked = bool.Parse (isChecked);
			foreach (var child in e.Elements ())
				((ViewGroup)view).AddView (create (child));
			if (Factory != null)
				Factory (view, e);
			return view;
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		public class AnimationStartEventArgs : EventArgs
		{
		}

		public class AnimationEndEventArgs : EventArgs
		{
		}

		public long Duration { get; set; }

		public long StartOffset { get; set; }

		public bool FillAfter { get; set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		/// <summary>
		/// Ignores StartOffset, which on Android delays both the start and the end of the
		/// animation.
		/// </summary>
		internal virtual long TotalDuration {
			get { return Duration; }
		}

		// Starts at once and ends after its duration, both on the UI thread.
		internal void Run ()
		{
			Host.Current.Post (() => {
				if (AnimationStart != null)
					AnimationStart (this, new AnimationStartEventArgs ());
			});
			Host.Current.PostDelayed (() => {
				if (AnimationEnd != null)
					AnimationEnd (this, new AnimationEndEventArgs ());
			}, TotalDuration);
		}
	}

	public class AnimationSet : Animation
	{
		private readonly List<Animation> animations = new List<Animation> ();

		public AnimationSet (bool shareInterpolator)
		{
		}

		public void AddAnimation (Animation a)
		{
			animations.Add (a);
		}

		internal override long TotalDuration {
			get { return animations.Select (a => a.TotalDuration).Concat (new[] { Duration }).Max (); }
		}
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation (float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
		}
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation (float fromAlpha, float toAlpha)
		{
		}
	}

	public static class AnimationUtils
	{
		private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

		// An animation from the anim folder, as long as its longest part.
		public static Animation LoadAnimation (Context context, int id)
		{
			var root = XDocument.Load (context.Resources.FilePath (id)).Root;
			return new Animation {
				Duration = root.DescendantsAndSelf ().Select (e => (long?)e.Attribute (android + "duration") ?? 0).Max ()
			};
		}
	}
}
