/*
 * Sets saved state through the view model or settings, restarts the game so it loads that state,
 * and then plays through the branch under test: the end of a level, the end of the last level,
 * hint payment from two coin pools, too few coins and a free-coins timer left running.
 */
using Xunit;

namespace TekaArtisKorea.Tests
{
	// The rules and branches that the game rests on.
	public class RuleTests
	{
		[Fact]
		public void LastQuestionOfALevelLeadsToTheNextLevel ()
		{
			using var g = new Game ();
			// QuestionNo 49 shows as picture level1_50, so the stored number is one below the
			// shown one.
			g.Ui (() => g.Vm.QuestionNo = 49);
			using var again = g.Restart ();
			Assert.Contains ("imageViewLevels [level1_50 200x200]", again.Do ("screen"));
			var screen = again.Type (again.Answer);
			Assert.Contains ("textViewQuestion \"Congratulations! You have completed this level.\"", screen);
			screen = again.Do ("tap dialogButtonOK");
			Assert.Contains ("imageViewLevels [level2_1 200x200]", screen);
			Assert.Contains ("textViewImagesLevelName \"2 - 1\"", screen);
		}

		[Fact]
		public void AfterTheLastLevelTheGameCloses ()
		{
			using var g = new Game ();
			g.Ui (() => {
				// Level 5 with question 49 is taken here as the last question of the last level;
				// answering it ends the host, and the next start is back at 1 - 1.
				g.Settings.LevelSetting = 5;
				g.Vm.QuestionNo = 49;
			});
			using var again = g.Restart ();
			again.Type (again.Answer);
			again.Do ("tap dialogButtonOK");
			Assert.True (again.Host.Ended);
			using var third = again.Restart ();
			var screen = third.Do ("screen");
			Assert.Contains ("imageViewLevels [level1_1 200x200]", screen);
			Assert.Contains ("textViewImagesLevelName \"1 - 1\"", screen);
			Assert.DoesNotContain ("error:", third.Host.Output);
		}

		[Fact]
		public void HintsSpendPurchasedCoinsFirstAndKeepExposedLetters ()
		{
			using var g = new Game ();
			// With 15 purchased coins, exposing a letter for 10 takes them all from the purchased
			// pool: 15 becomes 5 and the 100 user coins stay.
			g.Ui (() => g.Vm.PurchasedCoins = 15);
			g.Do ("tap btnHint", "tap linearLayoutExposeALetter");
			Assert.Equal (5, g.Vm.PurchasedCoins);
			Assert.Equal (100, g.Vm.UserCoins);
			var exposed = g.Vm.UserAnswer;
			var slot = exposed.IndexOf (exposed.Trim ());
			g.Do ("tap " + (slot < 4 ? 1000 + slot : 1005 + slot)); // YURI SNSD: slots 1000-1003 and 1009-1012
			// Tapping the slot of an exposed letter does not remove it.
			Assert.Equal (exposed, g.Vm.UserAnswer);
			g.Do ("tap btnHint", "tap linearLayoutRemoveLetters");
			// Removing letters costs 20: the last 5 purchased coins, then 15 of the user coins, so
			// 100 becomes 85.
			Assert.Equal (0, g.Vm.PurchasedCoins);
			Assert.Equal (85, g.Vm.UserCoins);
			// Once letters have been removed, the hint dialog no longer offers that hint.
			Assert.DoesNotContain ("linearLayoutRemoveLetters", g.Do ("tap btnHint"));
		}

		[Fact]
		public void HintsWithTooFewCoinsOpenGetCoins ()
		{
			using var g = new Game ();
			// 5 coins is below the price of each hint, so each one opens Get Coins and charges
			// nothing.
			g.Ui (() => g.Vm.UserCoins = 5);
			foreach (var hint in new[] { "linearLayoutExposeALetter", "linearLayoutRemoveLetters", "linearLayoutSolveQuestion" }) {
				Assert.Contains ("textViewLinearLayoutCancel", g.Do ("tap btnHint", "tap " + hint));
				g.Do ("tap textViewLinearLayoutCancel");
				Assert.Equal (5, g.Vm.TotalCoins);
				Assert.Equal ("", g.Vm.UserAnswer.Trim ());
			}
		}

		[Fact]
		public void FreeCoinsLeftRunningArePaidAtTheNextStart ()
		{
			using var g = new Game ();
			// The timer flag is saved while it is still running; the next start pays the 20 coins
			// (100 to 120) and clears the flag.
			g.Ui (() => g.Vm.IsFreeCoinsButtonClicked = true);
			using var again = g.Restart ();
			Assert.Equal (120, again.Vm.TotalCoins);
			Assert.False (again.Vm.IsFreeCoinsButtonClicked);
		}
	}
}
