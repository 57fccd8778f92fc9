/*
 * Implements IGameHelper with constants, one fixed number per property, so every caller sees the
 * same values; FreeCoinsDuration's 3600 is one hour in the seconds the interface names.
 */
namespace CelebGame.Core.Services
{
	public class GameHelper : IGameHelper
	{
		public int FreeCoinsDuration { get { return 3600; } }

		public int AwardedCoins { get { return 5; } }

		public int ExposeALetterCoins { get { return 10; } }

		public int RemoveLettersCoins { get { return 20; } }

		public int SolveQuestionCoins { get { return 60; } }

		public int FreeCoins { get { return 20; } }

		public int FreeCoinsForShare { get { return 10; } }

		public int CoinsForSale1 { get { return 100; } }

		public int CoinsForSale2 { get { return 300; } }

		public int CoinsForSale3 { get { return 700; } }

		public int CoinsForSale4 { get { return 1500; } }
	}
}
