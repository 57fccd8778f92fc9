/*
 * Implements IGameSettings on Android shared preferences in the private file GameSettings. Each
 * property reads its own key, with a default when the key is absent, and writes it with Apply,
 * which updates memory at once and disk in the background. A fresh install therefore starts at
 * level 1, question 0, with 100 user coins, no purchased coins, full volumes, the default
 * language, ads shown, a share count of 3 and the free-coins button not yet clicked.
 */
using Android.Content;
using CelebGame.Core.Services;

namespace TekaArtisKorea.Droid
{
	public class GameSettings : IGameSettings
	{
		private ISharedPreferences prefs;

		public GameSettings (Context context)
		{
			prefs = context.GetSharedPreferences ("GameSettings", FileCreationMode.Private);
		}

		public float MusicVolumeSetting {
			get { return prefs.GetFloat ("MusicVolume", 1f); }
			// Each setter opens a fresh editor, so two properties written one after the other are
			// saved separately.
			set { prefs.Edit ().PutFloat ("MusicVolume", value).Apply (); }
		}

		public float SoundVolumeSetting {
			get { return prefs.GetFloat ("SoundVolume", 1f); }
			set { prefs.Edit ().PutFloat ("SoundVolume", value).Apply (); }
		}

		public bool IsDefaultLanguageSetting {
			get { return prefs.GetBoolean ("IsDefaultLanguage", true); }
			set { prefs.Edit ().PutBoolean ("IsDefaultLanguage", value).Apply (); }
		}

		public int ShareCountSetting {
			get { return prefs.GetInt ("ShareCount", 3); }
			set { prefs.Edit ().PutInt ("ShareCount", value).Apply (); }
		}

		public bool IsAdsVisibleSetting {
			get { return prefs.GetBoolean ("IsAdsVisible", true); }
			set { prefs.Edit ().PutBoolean ("IsAdsVisible", value).Apply (); }
		}

		public int UserCoinsSetting {
			get { return prefs.GetInt ("UserCoins", 100); }
			set { prefs.Edit ().PutInt ("UserCoins", value).Apply (); }
		}

		public int PurchasedCoinsSetting {
			get { return prefs.GetInt ("PurchasedCoins", 0); }
			set { prefs.Edit ().PutInt ("PurchasedCoins", value).Apply (); }
		}

		public int LevelSetting {
			get { return prefs.GetInt ("Level", 1); }
			set { prefs.Edit ().PutInt ("Level", value).Apply (); }
		}

		public int QuestionNoSetting {
			get { return prefs.GetInt ("QuestionNo", 0); }
			set { prefs.Edit ().PutInt ("QuestionNo", value).Apply (); }
		}

		public bool IsFreeCoinsButtonClickedSetting {
			get { return prefs.GetBoolean ("IsFreeCoinsButtonClicked", false); }
			set { prefs.Edit ().PutBoolean ("IsFreeCoinsButtonClicked", value).Apply (); }
		}
	}
}
