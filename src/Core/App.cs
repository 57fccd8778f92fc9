/*
 * Registers GameHelper for IGameHelper and makes GameViewModel the first screen when the app
 * starts.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using CelebGame.Core.Services;
using CelebGame.Core.ViewModels;

namespace CelebGame.Core
{
	public class App : MvxApplication
	{
		public override void Initialize ()
		{
			Mvx.RegisterType<IGameHelper, GameHelper> ();
			RegisterAppStart<GameViewModel> ();
		}
	}
}
