/*
 * Holds the guessing screen's state. Level, question and coins are read from and written to
 * IGameSettings on each access, while the 18 letter tiles, the exposed slots and the typed answer
 * live only in this instance. Answers come from IAnswers under level{L}_{n} keys and are looked up
 * again on each access. GetDrawableString must run for each question first: it moves past a
 * finished level, builds the tiles, and resets the typed answer and exposed slots that CheckAnswer
 * and the letter methods then use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using CelebGame.Core.Services;

namespace CelebGame.Core.ViewModels
{
	public class GameViewModel : MvxViewModel
	{
		private static readonly Random random = new Random ();
		private IGameSettings settings;
		private ISoundManager soundManager;
		private IGameHelper gameHelper;
		private IAnswers answers;
		/// <summary>
		/// Starts as 18 empty strings, so indexes 0..17 exist before GetDrawableString replaces the
		/// list.
		/// </summary>
		private List<string> scrambledAnswer = Enumerable.Repeat ("", 18).ToList ();
		/// <summary>
		/// Positions in answerLetters already revealed by GetLetterIndexInAnswer; findSlot skips
		/// them, and they are cleared for each new question.
		/// </summary>
		private List<int> exposed = new List<int> ();
		private string userAnswer;
		private bool isWrongAnswer;

		public GameViewModel (IGameSettings settings, ISoundManager soundManager, IGameHelper gameHelper, IAnswers answers)
		{
			this.settings = settings;
			this.soundManager = soundManager;
			this.gameHelper = gameHelper;
			this.answers = answers;
		}

		public int Level { get { return settings.LevelSetting; } }

		public int QuestionNo
		{
			get { return settings.QuestionNoSetting; }
			set
			{
				settings.QuestionNoSetting = value;
				RaisePropertyChanged ();
				RaisePropertyChanged ("LevelName");
			}
		}

		public string LevelName { get { return string.Format ("{0} - {1}", Level, QuestionNo + 1); } }

		// LevelAnswers [q]: the accepted answers of question q, each as its words
		public List<List<List<string>>> LevelAnswers { get { return answersOf (Level); } }

		public int GetLevelImageCount { get { return LevelAnswers.Count; } }

		/// <summary>
		/// Tiles and slots are built from the first accepted answer only; the others count only in
		/// CheckAnswer. The indexer throws once QuestionNo is past the level's last question.
		/// </summary>
		public List<string> CurrentAnswer { get { return LevelAnswers [QuestionNo] [0]; } }

		public string CurrentFileName { get { return string.Format ("level{0}_{1}", Level, QuestionNo + 1); } }

		public List<string> ScrambledAnswer { get { return scrambledAnswer; } }

		public string UserAnswer
		{
			get { return userAnswer; }
			set
			{
				userAnswer = value;
				RaisePropertyChanged ();
			}
		}

		public bool IsWrongAnswer
		{
			get { return isWrongAnswer; }
			set
			{
				isWrongAnswer = value;
				RaisePropertyChanged ();
			}
		}

		public bool IsHintClicked { get; set; }

		public bool LettersRemoved { get; set; }

		public string AnswerRemoveLetters { get; set; }

		/// <summary>
		/// Answer letters with the exposed positions dropped: answer ABBA with position 1 exposed
		/// gives ABA.
		/// </summary>
		public string AnswerExcludingExposed
		{
			get { return new string (answerLetters.Where ((c, i) => !exposed.Contains (i)).ToArray ()); }
		}

		public int UserCoins
		{
			get { return settings.UserCoinsSetting; }
			set
			{
				settings.UserCoinsSetting = value;
				RaisePropertyChanged ();
				RaisePropertyChanged ("TotalCoins");
			}
		}

		public int PurchasedCoins
		{
			get { return settings.PurchasedCoinsSetting; }
			set
			{
				settings.PurchasedCoinsSetting = value;
				RaisePropertyChanged ();
				RaisePropertyChanged ("TotalCoins");
			}
		}

		public int TotalCoins { get { return UserCoins + PurchasedCoins; } }

		public int AwardedCoins { get { return gameHelper.AwardedCoins; } }

		public int ExposeALetterCoins { get { return gameHelper.ExposeALetterCoins; } }

		public int RemoveLettersCoins { get { return gameHelper.RemoveLettersCoins; } }

		public int SolveQuestionCoins { get { return gameHelper.SolveQuestionCoins; } }

		public int FreeCoins { get { return gameHelper.FreeCoins; } }

		public int FreeCoinsForShare { get { return gameHelper.FreeCoinsForShare; } }

		public int CoinsForSale1 { get { return gameHelper.CoinsForSale1; } }

		public int CoinsForSale2 { get { return gameHelper.CoinsForSale2; } }

		public int CoinsForSale3 { get { return gameHelper.CoinsForSale3; } }

		public int CoinsForSale4 { get { return gameHelper.CoinsForSale4; } }

		public int ShareCountSetting { get { return settings.ShareCountSetting; } }

		public bool IsFreeCoinsButtonClicked
		{
			get { return settings.IsFreeCoinsButtonClickedSetting; }
			set { settings.IsFreeCoinsButtonClickedSetting = value; }
		}

		// 0..100
		public int SoundVolume
		{
			// The stored 0..1 setting, scaled and rounded: 0.456 gives 46.
			get { return (int)Math.Round (settings.SoundVolumeSetting * 100); }
			set
			{
				// Passes value / 100 to the sound manager (75 gives 0.75); the setting that the
				// getter reads is not written here.
				soundManager.AdjustSoundVolume (value / 100f);
				RaisePropertyChanged ();
			}
		}

		// The current question's drawable name, or null when no question is left.
		public string GetDrawableString ()
		{
			// Past the level's last question: go to the next level if it has a level{L+1}_1
			// answer, else back to level 1, and restart at question 0.
			if (QuestionNo >= GetLevelImageCount) {
				// after the last level the next start begins again at 1 - 1
				settings.LevelSetting = answersOf (Level + 1).Count == 0 ? 1 : Level + 1;
				QuestionNo = 0;
				// On this null path the tiles, typed answer and exposed slots stay as they were.
				if (Level == 1)
					return null;
			}
			var letters = answerLetters;
			var scrambled = letters.Select (c => c.ToString ()).ToList ();
			// Pads with random A–Z letters up to 18 tiles: a 7-letter answer gets 11, and an
			// answer of 18 or more letters gets none.
			while (scrambled.Count < 18)
				scrambled.Add (((char)('A' + random.Next (26))).ToString ());
			scrambled.Shuffle ();
			scrambledAnswer = scrambled;
			RaisePropertyChanged ("ScrambledAnswer");
			UserAnswer = new string (' ', letters.Length);
			exposed.Clear ();
			LettersRemoved = false;
			return CurrentFileName;
		}

		public bool CheckAnswer ()
		{
			// UserAnswer is null until GetDrawableString has run. Spaces are dropped and the rest
			// is compared, case-sensitively, with each accepted answer's words joined: words AB
			// and CD accept a typed ABCD.
			var given = UserAnswer.Replace (" ", "");
			return LevelAnswers [QuestionNo].Any (words => string.Join ("", words) == given);
		}

		// The first slot holding the letter that isn't exposed yet, now exposed; else -1.
		public int GetLetterIndexInAnswer (string letter)
		{
			var index = findSlot (letter);
			// Marking the slot makes the next call for that letter find the following one: for
			// ABBA, B gives 1, then 2, then -1.
			if (index != -1)
				exposed.Add (index);
			return index;
		}

		public bool CheckLetterInAnswer (string letter)
		{
			return findSlot (letter) != -1;
		}

		// False (and one such letter taken out of AnswerRemoveLetters) while the letter is needed.
		public bool HideTextView (string letter)
		{
			var index = AnswerRemoveLetters.IndexOf (letter, StringComparison.Ordinal);
			if (index == -1)
				return true;
			// Only the first match is removed, so a letter listed twice keeps two tiles shown: AAB
			// with A leaves AB.
			AnswerRemoveLetters = AnswerRemoveLetters.Remove (index, letter.Length);
			return false;
		}

		public void Back ()
		{
			Close (this);
		}

		private string answerLetters { get { return string.Join ("", CurrentAnswer); } }

		private int findSlot (string letter)
		{
			var letters = answerLetters;
			for (int i = 0; i < letters.Length; i++) {
				if (letters [i].ToString () == letter && !exposed.Contains (i))
					return i;
			}
			return -1;
		}

		private List<List<List<string>>> answersOf (int level)
		{
			var result = new List<List<List<string>>> ();
			List<string> accepted;
			// Collects level{L}_1, level{L}_2 and so on, stopping at the first missing key, so a
			// gap ends the level and a level without level{L}_1 has no questions; each answer is
			// split on single spaces into words.
			while (answers.AllAnswers.TryGetValue (string.Format ("level{0}_{1}", level, result.Count + 1), out accepted))
				result.Add (accepted.Select (answer => answer.Split (' ').ToList ()).ToList ());
			return result;
		}
	}
}
