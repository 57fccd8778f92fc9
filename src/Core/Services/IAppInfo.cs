/*
 * Declares a single platform action; Setup registers the Android AppInfo for it.
 */
namespace CelebGame.Core.Services
{
	public interface IAppInfo
	{
		void RateThisGame ();
	}
}
