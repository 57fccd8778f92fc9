/*
 * Registers the game's sound resources with the resolved ISoundManager and loads bitmaps in two
 * steps. GetBitmapOptionsOfImageAsync decodes only the image bounds, and
 * LoadScaledDownBitmapForDisplayAsync then uses those same options to pick a power-of-two sample
 * size and decode the pixels. The options from the first call must be passed to the second, since
 * the size calculation reads their OutWidth and OutHeight.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Graphics;
using Android.App;
using Cirrious.CrossCore.Droid.Platform;
using Android.Content;
using Cirrious.CrossCore;
using CelebGame.Core.Services;

namespace TekaArtisKorea.Droid
{
	public class MiscHelpers
	{
		/// <summary>
		/// Resolved again on every access, so resources come from whichever activity is on top at
		/// call time.
		/// </summary>
		protected Activity CurrentActivity
		{
			get
			{
				return Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity;
			}
		}

		public void LoadAllSounds()
		{
			Dictionary <string, int> SoundList = new Dictionary<string, int>();

			SoundList.Add("click", Resource.Raw.click);
			SoundList.Add("correct", Resource.Raw.correct);
			SoundList.Add("wrong", Resource.Raw.wrong);
			SoundList.Add("swish", Resource.Raw.swish);
			SoundList.Add("back", Resource.Raw.back);
			SoundList.Add("start", Resource.Raw.start);

			SoundList.Add("angelic", Resource.Raw.angelic);


			SoundList.Add("freecoins", Resource.Raw.freecoins);

			SoundList.Add("ting", Resource.Raw.ting);




			// Each name maps to a raw resource id. The sound manager turns these ids into playable
			// samples.
			Mvx.Resolve<ISoundManager> ().LoadAllSounds (SoundList);


		}

		public async Task<Android.Graphics.BitmapFactory.Options> GetBitmapOptionsOfImageAsync(int resId)
		{
			Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options()
			{
				InJustDecodeBounds = true
			};

		

			// With InJustDecodeBounds set, the decode fills OutWidth and OutHeight without
			// allocating pixels, so the returned bitmap is not kept.
			await BitmapFactory.DecodeResourceAsync (CurrentActivity.Resources, resId, options);

			int imageHeight = options.OutHeight;
			int imageWidth = options.OutWidth;

			return options;
		}

		private int calculateInSampleSize(Android.Graphics.BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			float height = options.OutHeight;
			float width = options.OutWidth;

			double inSampleSize = 1;

			// An image that already fits both limits keeps a sample size of 1 and is decoded at
			// full size.
			if (height > reqHeight || width > reqWidth)
			{
				int halfHeight = (int)height / 2;
				int halfWidth = (int)width / 2;

				// Calculate the largest inSampleSize value that is a power of 2 and keeps both
				// height and width larger than the requested height and width.
				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2.0;
				}
			}

			Mvx.Trace ("InSampleSize {0}", new object[]{ (int)inSampleSize });

			return (int)inSampleSize;
		}

		/// <summary>
		/// Changes the passed options in place; they must already hold the bounds from
		/// GetBitmapOptionsOfImageAsync.
		/// </summary>
		public async Task<Android.Graphics.Bitmap> LoadScaledDownBitmapForDisplayAsync(Android.Graphics.BitmapFactory.Options options, int resId, int reqWidth, int reqHeight)
		{
			// Calculate inSampleSize
			options.InSampleSize = calculateInSampleSize(options, reqWidth, reqHeight);

			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;
			Android.Graphics.Bitmap result =  await BitmapFactory.DecodeResourceAsync(CurrentActivity.Resources, resId, options);

			return result;
		}
	}
}
