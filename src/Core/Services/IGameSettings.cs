/*
 * Persisted player settings and progress; on Android, GameSettings keeps each one in shared
 * preferences under its own key.
 */
namespace CelebGame.Core.Services
{
	public interface IGameSettings
	{
		// 0..1
		float MusicVolumeSetting { get; set; }

		float SoundVolumeSetting { get; set; }

		bool IsDefaultLanguageSetting { get; set; }

		int ShareCountSetting { get; set; }

		bool IsAdsVisibleSetting { get; set; }

		int UserCoinsSetting { get; set; }

		int PurchasedCoinsSetting { get; set; }

		// from 1
		int LevelSetting { get; set; }

		// from 0
		int QuestionNoSetting { get; set; }

		bool IsFreeCoinsButtonClickedSetting { get; set; }
	}
}
