/*
 * Plays short effects through a SoundPool of up to 10 streams and music through one MediaPlayer
 * per name, reading volumes from IGameSettings on each play. LoadAllSounds and LoadAllMusic must
 * run first. PlaySound returns false for an unknown name, while the music methods throw for one.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Media;
using CelebGame.Core.Services;
using Cirrious.CrossCore;

namespace TekaArtisKorea.Droid
{
	public class SoundManager : ISoundManager
	{
		private Context context;
		private SoundPool soundPool;
		private IGameSettings settings;

		public string DeviceModel { get; set; }

		public Dictionary<string, int> Sounds
		{
			get { return sounds; }
		}

		private Dictionary <string, int> sounds = new Dictionary<string, int>();

		Dictionary<string, MediaPlayer> musicList = new Dictionary<string, MediaPlayer>();

		public SoundManager(Context context)
		{
			this.context = context;
			soundPool = new SoundPool(10, Stream.Music, 0);
			settings = Mvx.Resolve<IGameSettings>();
		}

		public void PlayMusic(string music)
		{
			// No music starts while its volume setting is zero, and a track that is already
			// playing is not restarted.
			if (settings.MusicVolumeSetting > 0 && !musicList[music].IsPlaying)
			{
				musicList[music].SetVolume(settings.MusicVolumeSetting, settings.MusicVolumeSetting);

				// On model "A0001" the Looping flag is left untouched; on other devices only
				// "sneakycat" loops.
				if (DeviceModel != "A0001")
				{
					musicList[music].Looping = music == "sneakycat";
				}
					

				// Rewinding means that playing after PauseMusic starts over rather than resuming.
				musicList[music].SeekTo(0);
				musicList[music].Start();
			}
		}

		public void PauseMusic(string music)
		{

			if (musicList[music].IsPlaying)
			{
				musicList[music].Pause();
			}

		}

		public void DisposeMusic(string music)
		{
			musicList[music].Dispose();
		}

		public void DisposeAllMusic()
		{
			foreach (var musicPair in musicList)
			{
				musicList[musicPair.Key].Dispose();
			}
			// Entries cannot be removed while enumerating, so the map is cleared after all players
			// are disposed; LoadAllMusic can then create fresh ones.
			musicList.Clear();
		}

		public void AdjustMusicVolume(float vol)
		{
			settings.MusicVolumeSetting = vol;
		}

		public bool PlaySound(string sound)
		{
			try
			{
				// Priority 1, loop 0 (play once) and normal rate; an unloaded name throws here and
				// is caught below.
				soundPool.Play(sounds[sound], settings.SoundVolumeSetting, settings.SoundVolumeSetting, 1, 0, 1f);

				return true;
			}
			catch
			{
				//didn't call load sounds!!
			}

			return false;
		}

		public void AdjustSoundVolume(float vol)
		{
			settings.SoundVolumeSetting = vol;
		}

		public void LoadAllSounds(Dictionary<string, int> soundlist)
		{
			foreach (var soundPair in soundlist)
			{

				if (!sounds.ContainsKey(soundPair.Key))
				{
					// Keeps the sample id that Load returns; a name already present keeps its
					// first id.
					sounds.Add (soundPair.Key, soundPool.Load(context, soundPair.Value, 1));
				}

			}


		}

		public void ClearAllSounds()
		{
			// Only the name map is emptied; a later LoadAllSounds loads the samples again under
			// new ids.
			sounds.Clear();
		}

		public void LoadAllMusic(Dictionary<string, int> musiclist)
		{

			foreach (KeyValuePair<string, int> musicPair in musiclist)
			{
				if (!musicList.ContainsKey(musicPair.Key))
					musicList.Add(musicPair.Key, MediaPlayer.Create(context, musicPair.Value));
			}
		}
	}
}
