/*
 * Loads one typeface from the app's assets and sets it on every TextView inside a view group,
 * walking down through nested groups.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace TekaArtisKorea.Droid
{
	public class CustomFont
	{
		private Typeface typeface;

		public CustomFont (Context context)
		{
			typeface = Typeface.CreateFromAsset (context.Assets, "Fonts/underwood_champion.ttf");
		}

		public void SetFont (ViewGroup group)
		{
			for (int i = 0; i < group.ChildCount; i++) {
				var child = group.GetChildAt (i);
				// Buttons and EditTexts derive from TextView, so they get the font too.
				if (child is TextView) {
					((TextView)child).SetTypeface (typeface, TypefaceStyle.Normal);
				} else if (child is ViewGroup) {
					SetFont ((ViewGroup)child);
				}
			}
		}
	}
}
