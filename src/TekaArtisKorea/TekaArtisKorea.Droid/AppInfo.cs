/*
 * Android side of two core services: rating opens the store page for this package, and the
 * purchase only holds a product id.
 */
using Android.Content;
using CelebGame.Core.Services;

namespace TekaArtisKorea.Droid
{
	public class AppInfo : IAppInfo
	{
		private Context context;

		public AppInfo (Context context)
		{
			this.context = context;
		}

		public void RateThisGame ()
		{
			var uri = Android.Net.Uri.Parse ("market://details?id=" + context.PackageName);
			// NewTask is set because the stored context need not be an Activity.
			context.StartActivity (new Intent (Intent.ActionView, uri).AddFlags (ActivityFlags.NewTask));
		}
	}

	public class InAppPurchase : IInAppPurchase
	{
		public string ProductId { get; set; }
	}
}
