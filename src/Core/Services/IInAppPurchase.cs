/*
 * Holds an in-app purchase product identifier that can be read and set.
 */
namespace CelebGame.Core.Services
{
	public interface IInAppPurchase
	{
		string ProductId { get; set; }
	}
}
