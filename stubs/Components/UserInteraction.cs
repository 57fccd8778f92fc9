// The interface of Chance's MvvmCross UserInteraction plugin; the app implements it.
using System;
using System.Threading.Tasks;

namespace Chance.MvvmCross.Plugins.UserInteraction
{
	public interface IUserInteraction
	{
		Task<bool> ConfirmAsync (string message, string title = "", string okButton = "OK", string cancelButton = "Cancel");

		void Alert (string message, Action done = null, string title = "", string okButton = "OK");

		Task AlertAsync (string message, string title = "", string okButton = "OK");
	}
}
