/*
 * Read-only coin amounts and a duration for the game; GameHelper returns each one as a constant.
 */
namespace CelebGame.Core.Services
{
	public interface IGameHelper
	{
		// seconds
		int FreeCoinsDuration { get; }

		int AwardedCoins { get; }

		int ExposeALetterCoins { get; }

		int RemoveLettersCoins { get; }

		int SolveQuestionCoins { get; }

		int FreeCoins { get; }

		int FreeCoinsForShare { get; }

		int CoinsForSale1 { get; }

		int CoinsForSale2 { get; }

		int CoinsForSale3 { get; }

		int CoinsForSale4 { get; }
	}
}
