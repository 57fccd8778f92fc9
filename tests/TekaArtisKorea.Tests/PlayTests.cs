/*
 * Each test starts a fresh Game, drives it with tap, seek, wait and back commands, and checks the
 * screen text, the host's output log, the view model and the saved settings. Several tests restart
 * the game on the same data to show that coins, level, language and ad state persist.
 * PlayStore.Approves and PlayStore.Owned are static, so tests that change them reset or empty them
 * before finishing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CelebGame.Core.Services;
using Cirrious.CrossCore;
using TekaArtisKorea.Droid;
using Xamarin.InAppBilling;
using Xunit;

namespace TekaArtisKorea.Tests
{
	// One test for each thing the player does, from the launcher through the views the player taps.
	public class PlayTests
	{
		/// <summary>
		/// Counts regex matches; the tests use it to count letter tiles, answer slots and repeated
		/// log lines.
		/// </summary>
		private static int count (string text, string pattern) => Regex.Matches (text, pattern).Count;

		[Fact]
		public void StartShowsTheGameScreen ()
		{
			using var g = new Game ();
			var screen = g.Do ("screen");
			Assert.StartsWith ("== GameView\n", screen);
			Assert.Contains ("imageViewLevels [level1_1 200x200]", screen);
			Assert.Contains ("textViewImagesLevelName \"1 - 1\"", screen);
			Assert.Contains ("buttonCoins \"100\"", screen);
			// Every one of the 18 letter tiles is shown with a single capital letter at the start.
			Assert.Equal (18, count (screen, "TextView textView\\d+ \"[A-Z]\"\n"));
			// The screen lists one EditText per character of the answer.
			Assert.Equal (g.Answer.Length, count (screen, "EditText \\d+\n"));
			Assert.Contains ("AdView", screen);
			Assert.StartsWith ("activity: SplashScreen started\nactivity: GameView started\n", g.Host.Output);
			Assert.Contains ("sound: start", g.Host.Output);
			// A game screen that finds the sounds gone loads them again, and its tiles still take taps.
			g.Ui (() => {
				Mvx.Resolve<ISoundManager> ().ClearAllSounds ();
				g.View.StartActivity (new Android.Content.Intent (g.View, typeof(GameView)));
			});
			g.Host.WaitIdle ();
			// A tapped tile stays listed but is marked invisible, so exactly one line matches.
			Assert.Equal (1, count (g.Do ("tap textView1"), "textView1 \"[A-Z]\" invisible"));
			Assert.Empty (g.Host.Errors);
		}

		[Fact]
		public void RightAnswerMovesOnAndIsKept ()
		{
			using var g = new Game ();
			var screen = g.Type (g.Answer);
			// The answer dialog awards 5 coins, so the balance goes from 100 to 105 after OK.
			Assert.Contains ("textViewAnswer \"YURI SNSD\"", screen);
			Assert.Contains ("txtAwardedCoins \"+ 5\"", screen);
			screen = g.Do ("tap dialogButtonOK");
			Assert.Contains ("imageViewLevels [level1_2 200x200]", screen);
			Assert.Contains ("buttonCoins \"105\"", screen);
			using var again = g.Restart ();
			screen = again.Do ("screen");
			Assert.Contains ("textViewImagesLevelName \"1 - 2\"", screen);
			Assert.Contains ("buttonCoins \"105\"", screen);
		}

		[Fact]
		public void WrongAnswerIsRefusedAndTilesGoBack ()
		{
			using var g = new Game ();
			// The reversed answer, for example DSNSIRUY, has the same letters in the wrong order.
			var screen = g.Type (new string (g.Answer.Reverse ().ToArray ()));
			Assert.DoesNotContain ("textViewAnswer", screen);
			Assert.True (g.Vm.IsWrongAnswer);
			Assert.Contains ("sound: wrong", g.Host.Output);
			// Tapping the first answer slot, id 1000, empties it and puts its tile back on the
			// board.
			screen = g.Do ("tap 1000");
			Assert.False (g.Vm.IsWrongAnswer);
			Assert.Contains ("EditText 1000\n", screen);
			// After a full wrong answer only 18 minus the answer length tiles remain; emptying one
			// slot adds one back.
			Assert.Equal (18 - g.Answer.Length + 1, count (screen, "TextView textView\\d+ \"[A-Z]\"\n"));
		}

		[Fact]
		public void HintsChargeTheirPrices ()
		{
			using var g = new Game ();
			g.Do ("tap btnHint", "tap linearLayoutExposeALetter");
			// Exposing a letter costs 10, so 100 falls to 90.
			Assert.Equal (90, g.Vm.TotalCoins);
			// Exactly one slot of UserAnswer holds a letter after the hint; the rest are blank.
			Assert.Single (g.Vm.UserAnswer.Trim ());
			var slot = g.Vm.UserAnswer.IndexOf (g.Vm.UserAnswer.Trim ());
			Assert.Equal (g.Answer [slot], g.Vm.UserAnswer [slot]);

			var screen = g.Do ("tap btnHint", "tap linearLayoutRemoveLetters");
			// Removing letters costs 20, so 90 falls to 70; the board keeps only the answer's
			// letters, minus the one already placed.
			Assert.Equal (70, g.Vm.TotalCoins);
			Assert.Equal (g.Answer.Length - 1, count (screen, "TextView textView\\d+ \"[A-Z]\"\n"));

			screen = g.Do ("tap btnHint", "tap linearLayoutSolveQuestion");
			// Solving costs 60, leaving 10, and then the level's awarded coins are added.
			Assert.Equal (10 + g.Vm.AwardedCoins, g.Vm.TotalCoins);
			Assert.Contains ("textViewAnswer \"YURI SNSD\"", screen);
			g.Do ("tap dialogButtonOK");

			g.Do ("tap btnHint", "tap linearLayoutAskFacebook");
			Assert.Contains ("media: picture level1_2", g.Host.Output);
			Assert.Contains ("intent: android.intent.action.CHOOSER INTENT=[android.intent.action.SEND type=image/* STREAM=content://media/", g.Host.Output);

			// After Cancel, nothing but the header comes before the first RelativeLayout line.
			Assert.Equal ("== GameView\n", g.Do ("tap btnHint", "tap textViewHintCancel").Split ("RelativeLayout") [0]);
			Assert.Empty (g.Host.Errors);
		}

		[Fact]
		public void GetCoinsShowsPricesAndBuysOnlyWhenPaid ()
		{
			using var g = new Game ();
			var screen = g.Do ("tap buttonCoins");
			Assert.Contains ("buttonBtnCoinsForSale1 \"RM 3.90\"", screen);
			g.Do ("tap buttonBtnCoinsForSale1");
			Assert.Contains ("billing: tekaartiskorea.coinsforsale1 not paid", g.Host.Output);
			Assert.Equal (100, g.Vm.TotalCoins);
			Assert.True (g.Settings.IsAdsVisibleSetting);

			// Approves is static; the finally resets it even if the tap throws, so later tests see
			// purchases refused again.
			PlayStore.Approves = true;
			try {
				g.Do ("tap buttonBtnCoinsForSale2");
			} finally {
				PlayStore.Approves = false;
			}
			// A paid purchase adds 300 purchased coins and turns ads off, and the product is
			// consumed, so Owned stays empty.
			Assert.Equal (300, g.Vm.PurchasedCoins);
			Assert.False (g.Settings.IsAdsVisibleSetting);
			Assert.Empty (PlayStore.Owned);
			using var again = g.Restart ();
			// With ads turned off in the saved settings, the restarted game logs no ad activity.
			Assert.DoesNotContain ("ads:", again.Host.Output);
		}

		[Fact]
		public void SharingPaysWhileSharesAreLeft ()
		{
			using var g = new Game ();
			g.Do ("tap buttonCoins", "tap buttonFreeCoinsForShareShare");
			// One share pays 10 coins (100 to 110) and takes the remaining share count down to 2.
			Assert.Equal (110, g.Vm.TotalCoins);
			Assert.Equal (2, g.Settings.ShareCountSetting);
			Assert.Contains ("SEND type=text/plain TEXT=http://play.google.com/store/apps/details?id=com.weldeno.tekaartiskorea", g.Host.Output);
			// With no shares left, the Get Coins dialog no longer offers the share button.
			g.Ui (() => g.Settings.ShareCountSetting = 0);
			Assert.DoesNotContain ("buttonFreeCoinsForShareShare", g.Do ("tap buttonCoins"));
		}

		/// <summary>
		/// Passes every value through to GameHelper except FreeCoinsDuration, which is 2 so the
		/// timer test can finish with a wait of 3.
		/// </summary>
		private class ShortTimer : IGameHelper
		{
			private readonly GameHelper game = new GameHelper ();
			public int FreeCoinsDuration => 2;
			public int AwardedCoins => game.AwardedCoins;
			public int ExposeALetterCoins => game.ExposeALetterCoins;
			public int RemoveLettersCoins => game.RemoveLettersCoins;
			public int SolveQuestionCoins => game.SolveQuestionCoins;
			public int FreeCoins => game.FreeCoins;
			public int FreeCoinsForShare => game.FreeCoinsForShare;
			public int CoinsForSale1 => game.CoinsForSale1;
			public int CoinsForSale2 => game.CoinsForSale2;
			public int CoinsForSale3 => game.CoinsForSale3;
			public int CoinsForSale4 => game.CoinsForSale4;
		}

		[Fact]
		public void FreeCoinsTimerCountsDownAndPaysAtZero ()
		{
			using var g = new Game ();
			// Registered after start, so the free-coins timer started by the tap below uses the
			// short duration.
			Mvx.RegisterSingleton<IGameHelper> (new ShortTimer ());
			var screen = g.Do ("tap buttonCoins", "tap buttonGetFreeCoinsTimerClick");
			Assert.Contains ("buttonGetFreeCoinsTimerClick \"Get Free Coins\" invisible", screen);
			screen = g.Do ("wait 3");
			Assert.Contains ("textViewGetFreeCoinsTimerText \"0d:0h:0m:0s\"", screen);
			Assert.Contains ("buttonGetFreeCoinsTimerClick \"Get Free Coins\"\n", screen);
			// The timer pays 20 coins once at zero: 100 becomes 120, with one freecoins sound.
			Assert.Equal (120, g.Vm.TotalCoins);
			Assert.Equal (1, count (g.Host.Output, "sound: freecoins"));
			Assert.False (g.Settings.IsFreeCoinsButtonClickedSetting);
		}

		[Fact]
		public void MenuSetsVolumeLanguageAndOpensTheRest ()
		{
			using var g = new Game ();
			var screen = g.Do ("tap btnMenu", "seek seekBarSoundVolume 30");
			// Exactly one radio button is checked, and it is the default language.
			Assert.Contains ("radioButtonDefault", screen.Split ('\n').Single (l => l.Contains (" checked")));
			Assert.Contains ("textViewSoundVolume \"30\"", screen);
			// The slider value 30 is stored as the volume 0.3.
			Assert.Equal (0.3f, g.Settings.SoundVolumeSetting);
			screen = g.Do ("tap radioButtonSabah");
			Assert.Contains ("\"The language will change the next time you start the game.\"", screen);
			g.Do ("tap OK");
			g.Do ("tap linearLayoutShareThisApp");
			Assert.Contains ("sound: click at volume 0.3", g.Host.Output);
			Assert.Contains ("SEND type=text/plain", g.Host.Output);
			g.Do ("tap btnMenu", "tap linearLayoutRateThisGame");
			Assert.Contains ("intent: android.intent.action.VIEW data=market://details?id=com.weldeno.tekaartiskorea", g.Host.Output);
			Assert.Contains ("textViewLinearLayoutCancel", g.Do ("tap btnMenu", "tap linearLayoutGetCoinsMenu"));
			g.Do ("tap textViewLinearLayoutCancel");
			// OK closes the menu, so the first screen line names no dialog.
			Assert.DoesNotContain ("dialog", g.Do ("tap btnMenu", "tap textViewDialogMenuOK").Split ('\n') [0]);
			using var again = g.Restart ();
			screen = again.Do ("tap btnMenu");
			// The language chosen before the restart is now checked, and the menu shows Bahasa
			// text.
			Assert.Contains ("\"Bahasa\"", screen);
			Assert.Contains ("radioButtonSabah", screen.Split ('\n').Single (l => l.Contains (" checked")));
		}

		[Fact]
		public void BackKeyAsksBeforeExit ()
		{
			using var g = new Game ();
			var screen = g.Do ("back");
			Assert.Contains ("\"Are you sure you want to quit the game?\"", screen);
			Assert.StartsWith ("== GameView\n", g.Do ("tap Cancel"));
			g.Do ("back", "tap OK");
			Assert.True (g.Host.Ended);
		}

		[Fact]
		public void AboutScreenOpensFromTheMenu ()
		{
			using var g = new Game ();
			var screen = g.Do ("tap btnMenu", "tap linearLayoutAbout");
			Assert.StartsWith ("== AboutView\nLinearLayout mainLayout\n", screen);
			Assert.Contains ("flurry: session started (AboutView)", g.Host.Output);
			Assert.StartsWith ("== GameView\n", g.Do ("back"));
			Assert.Contains ("flurry: session ended (AboutView)", g.Host.Output);
		}

		[Fact]
		public void RestorePurchasesTurnsOwnedPurchasesIntoCoins ()
		{
			using var g = new Game ();
			Assert.Contains ("\"There are no purchases to restore.\"", g.Do ("tap buttonCoins", "tap buttonRestorePurchases"));
			g.Do ("tap OK");

			// Owned is seeded with one purchased product; restoring turns it into 300 coins and
			// consumes it.
			PlayStore.Owned.Add (new Purchase { ProductId = "tekaartiskorea.coinsforsale2", PurchaseState = PurchaseState.Purchased });
			g.Do ("tap buttonRestorePurchases");
			Assert.Equal (300, g.Vm.PurchasedCoins);
			Assert.Empty (PlayStore.Owned);
		}

		[Fact]
		public void SoundManagerPlaysSoundsAndMusicAtTheirVolumes ()
		{
			using var g = new Game ();
			var sounds = Mvx.Resolve<ISoundManager> ();
			// Maps the music key sneakycat to the start raw resource, so the log names the
			// resource.
			sounds.LoadAllMusic (new Dictionary<string, int> { { "sneakycat", Resource.Raw.start } });
			sounds.AdjustMusicVolume (0.5f);
			sounds.PlayMusic ("sneakycat");
			Assert.Contains ("music: start plays at volume 0.5, looping", g.Host.Output);
			sounds.PauseMusic ("sneakycat");
			Assert.Contains ("music: start paused", g.Host.Output);
			sounds.AdjustMusicVolume (0f);
			sounds.PlayMusic ("sneakycat");
			// At volume 0 the second PlayMusic logs nothing, so only one plays line exists.
			Assert.Equal (1, count (g.Host.Output, "music: start plays"));

			sounds.AdjustSoundVolume (0.5f);
			Assert.True (sounds.PlaySound ("ting"));
			Assert.Contains ("sound: ting at volume 0.5", g.Host.Output);
			// A sound that was never loaded is not played, and PlaySound returns false.
			Assert.False (sounds.PlaySound ("not loaded"));
		}

		[Fact]
		public void AdsAndAnalyticsRunThroughTheirServices ()
		{
			using var g = new Game ();
			g.Type (g.Answer);
			g.Do ("tap dialogButtonOK");
			// No interstitial is shown after the first right answer; after the second it is, and
			// two loads are logged.
			Assert.DoesNotContain ("shown", g.Host.Output);
			g.Type (g.Answer);
			g.Do ("tap dialogButtonOK");
			Assert.Contains ("ads: interstitial YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID shown", g.Host.Output);
			Assert.Equal (2, count (g.Host.Output, "interstitial \\S+ loaded"));
			Assert.Contains ("flurry: session started (GameView)", g.Host.Output);
		}
	}
}
