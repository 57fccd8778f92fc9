/*
 * Wraps one run of the game for a test: the constructor starts a Host on the GameView assembly
 * with a data directory, and the properties reach into the running GameView, its view model and
 * the settings resolved through Mvx. Do and Type drive the game by sending text commands to the
 * host, each returning the last screen text, while Ui runs an action through the host. Restart
 * stops the host and builds a new Game on the same directory, so saved progress carries over.
 */
using System;
using System.IO;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CelebGame.Core.Services;
using CelebGame.Core.ViewModels;
using Cirrious.CrossCore;
using TekaArtisKorea.Droid;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

namespace TekaArtisKorea.Tests
{
	// The game started from its launcher in the host, as the start command starts it; a restart keeps its data.
	public sealed class Game : IDisposable
	{
		private readonly string dataDir;

		public Game (string dataDir = null)
		{
			// Each new game gets its own GUID-named directory, which keeps tests apart; only
			// Restart passes an existing one back in.
			this.dataDir = dataDir ?? Path.Combine (Path.GetTempPath (), "teka-tests-" + Guid.NewGuid ());
			Host = Host.Start (typeof(GameView).Assembly, this.dataDir);
		}

		public Host Host { get; private set; }

		public GameView View => (GameView)Host.Activities.First (a => a is GameView);

		public GameViewModel Vm => View.ViewModel;

		public IGameSettings Settings => Mvx.Resolve<IGameSettings> ();

		public string Answer => string.Join ("", Vm.CurrentAnswer);

		/// <summary>
		/// Returns the screen text from the last command only, or null when no commands are given.
		/// </summary>
		public string Do (params string[] commands)
		{
			string screen = null;
			foreach (var command in commands)
				screen = Host.Command (command);
			return screen;
		}

		public void Ui (Action action) => Host.Run (action);

		// Taps, for each letter, a visible tile that shows it.
		public string Type (string letters)
		{
			string screen = null;
			foreach (var letter in letters.Select (c => c.ToString ())) {
				// Scans tiles textView1 to textView18 on the host and takes the first visible one
				// showing the letter; First throws if no tile matches, which fails the test.
				var tile = Host.Run (() => Enumerable.Range (1, 18).First (i => {
					var tv = View.FindViewById<TextView> (Host.Resources.GetIdentifier ("textView" + i, "id", null));
					return tv.Visibility == ViewStates.Visible && tv.Text == letter;
				}));
				screen = Host.Command ("tap textView" + tile);
			}
			return screen;
		}

		public Game Restart ()
		{
			Host.Stop ();
			return new Game (dataDir);
		}

		public void Dispose ()
		{
			Host.Stop ();
		}
	}
}
