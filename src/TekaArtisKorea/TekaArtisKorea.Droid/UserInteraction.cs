/*
 * Shows Android alert dialogs over the activity on top and turns the user's answer into a task:
 * true for OK, false for Cancel or backing out.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;

namespace TekaArtisKorea.Droid
{
	// The app's dialogs for the UserInteraction plugin: titles (empty for none) and messages are string resource names,
	// shown in the current language.
	public class UserInteraction : IUserInteraction
	{
		private AlertDialog.Builder builder (Activity activity, string message, string title)
		{
			var res = activity.Resources;
			return new AlertDialog.Builder (activity)
				.SetTitle (string.IsNullOrEmpty (title) ? title : res.GetString (res.GetIdentifier (title, "string", activity.PackageName)))
				.SetMessage (res.GetString (res.GetIdentifier (message, "string", activity.PackageName)));
		}

		public Task<bool> ConfirmAsync (string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
		{
			// TrySetResult keeps whichever outcome comes first and ignores any later signal for
			// the same dialog, where SetResult would throw.
			var result = new TaskCompletionSource<bool> ();
			var dialog = builder (Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity, message, title)
				.SetPositiveButton (okButton, (s, e) => result.TrySetResult (true))
				.SetNegativeButton (cancelButton, (s, e) => result.TrySetResult (false))
				.Create ();
			// The back key or a tap outside counts as Cancel, which also completes the task.
			dialog.CancelEvent += (s, e) => result.TrySetResult (false);
			dialog.Show ();
			return result.Task;
		}

		public async void Alert (string message, Action done = null, string title = "", string okButton = "OK")
		{
			// done runs only once the dialog is closed, by its button or by cancelling.
			await AlertAsync (message, title, okButton);
			if (done != null) {
				done ();
			}
		}

		public Task AlertAsync (string message, string title = "", string okButton = "OK")
		{
			var result = new TaskCompletionSource<bool> ();
			var dialog = builder (Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity, message, title)
				.SetPositiveButton (okButton, (s, e) => result.TrySetResult (true))
				.Create ();
			dialog.CancelEvent += (s, e) => result.TrySetResult (true);
			dialog.Show ();
			return result.Task;
		}
	}
}
