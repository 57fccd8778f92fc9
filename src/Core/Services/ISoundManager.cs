/*
 * Plays and controls music and sound effects by name; the Load methods take maps from names to
 * ints, and Setup registers an Android SoundManager for it.
 */
using System.Collections.Generic;

namespace CelebGame.Core.Services
{
	public interface ISoundManager
	{
		void PlayMusic (string music);

		void PauseMusic (string music);

		void DisposeMusic (string music);

		void DisposeAllMusic ();

		void AdjustMusicVolume (float vol);

		bool PlaySound (string sound);

		void AdjustSoundVolume (float vol);

		void LoadAllSounds (Dictionary<string, int> soundlist);

		void ClearAllSounds ();

		void LoadAllMusic (Dictionary<string, int> musiclist);
	}
}
