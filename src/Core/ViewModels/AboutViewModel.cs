/*
 * A view model with no properties or commands of its own.
 */
using Cirrious.MvvmCross.ViewModels;

namespace CelebGame.Core.ViewModels
{
	public class AboutViewModel : MvxViewModel
	{
	}
}
