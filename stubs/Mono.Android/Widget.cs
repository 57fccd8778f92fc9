// Stand-in for Android's Android.Widget: the widgets the app's layouts and code use.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// Widgets keep the text, checked state, bitmap and progress that the host shows through
	/// Describe, while colour and font calls do nothing.
	/// </summary>
	public class TextView : View
	{
		public TextView (Context context) : base (context)
		{
		}

		public string Text { get; set; }

		public void SetTextColor (Color color)
		{
		}

		public void SetTypeface (Typeface tf, TypefaceStyle style)
		{
		}

		internal override string Describe ()
		{
			return string.IsNullOrEmpty (Text) ? "" : " \"" + Text + "\"";
		}
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context)
		{
		}
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context)
		{
		}
	}

	public class RadioButton : Button
	{
		private bool isChecked;

		public RadioButton (Context context) : base (context)
		{
		}

		// Checking one radio button of a RadioGroup unchecks the others.
		public bool Checked {
			get { return isChecked; }
			set {
				isChecked = value;
				var group = ParentGroup as RadioGroup;
				if (value && group != null)
					foreach (var other in Enumerable.Range (0, group.ChildCount).Select (group.GetChildAt).OfType<RadioButton> ().Where (r => r != this))
						other.isChecked = false;
			}
		}

		public override bool PerformClick ()
		{
			Checked = true;
			return base.PerformClick ();
		}

		internal override string Describe ()
		{
			return base.Describe () + (Checked ? " checked" : "");
		}
	}

	public class ImageView : View
	{
		private Bitmap bitmap;

		public ImageView (Context context) : base (context)
		{
		}

		public void SetImageBitmap (Bitmap bm)
		{
			bitmap = bm;
		}

		public void SetImageDrawable (Android.Graphics.Drawables.Drawable drawable)
		{
			bitmap = null;
		}

		internal override string Describe ()
		{
			return bitmap == null ? "" : " [" + bitmap + "]";
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context) : base (context)
		{
		}
	}

	public class SeekBar : View
	{
		private int progress;

		public SeekBar (Context context) : base (context)
		{
			Max = 100;
		}

		public int Max { get; set; }

		public int Progress {
			get { return progress; }
			// Stores any value without clamping, while Android keeps progress between 0 and Max.
			set {
				if (progress == value)
					return;
				progress = value;
				if (ProgressChanged != null)
					ProgressChanged (this, EventArgs.Empty);
			}
		}

		public event EventHandler ProgressChanged;

		internal override string Describe ()
		{
			return " " + progress + "/" + Max;
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context)
		{
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup (Context context) : base (context)
		{
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context) : base (context)
		{
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height)
			{
			}
		}
	}
}
