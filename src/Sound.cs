/*
 * Plays sound effects through an audio engine, wave bank and sound bank, all loaded from fixed
 * files on first use of the class. Music plays on repeat through MediaPlayer. Volumes are kept in
 * fields and pushed to the player or to the Default category whenever they are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Timeslip
{
	static class Sound
	{
		static AudioEngine audioEngine;
		static WaveBank waveBank;
		static SoundBank soundBank;

		/// <summary>
		/// Last position given to SetListener; positional sounds measure their distance from it.
		/// </summary>
		static Vector listener;

		static float musicvolume = 0.5f;
		static float soundvolume = 0.5f;

		static Sound()
		{
			audioEngine = new AudioEngine("Content/sfx/sfx.xgs");
			waveBank = new WaveBank(audioEngine, "Content/sfx/Wave Bank.xwb");
			soundBank = new SoundBank(audioEngine, "Content/sfx/Sound Bank.xsb");

			// initial setup
			MediaPlayer.IsRepeating = true;
			// Sending the 0.5 defaults through the setters applies them to the engine and player,
			// not just to the fields.
			SoundVolume = soundvolume;
			MusicVolume = musicvolume;
		}

		public static void PlayMusic()
		{
			MediaPlayer.Play(ContentStore.music);
		}

		public static float MusicVolume
		{
			get { return musicvolume; }
			set
			{
				musicvolume = value;
				MediaPlayer.Volume = musicvolume;
			}
		}

		public static float SoundVolume
		{
			get { return soundvolume; }
			set
			{
				soundvolume = value;
				audioEngine.GetCategory("Default").SetVolume(soundvolume);
			}
		}

		public static void SetListener(Vector listenerpos)
		{
			listener = listenerpos;
		}

		// sound has no distance
		public static Cue PlaySound(string effect)
		{
			// Each call takes a fresh cue, plays it and returns it so the caller can keep control
			// of it.
			Cue sound = soundBank.GetCue(effect);
			sound.Play();

			return sound;
		}

		// sound with distance
		public static Cue PlaySound(string effect, Vector pos)
		{
			Cue sound = soundBank.GetCue(effect);

			Vector dist = pos - listener;
			// The cue's Distance variable gets MainDist of the offset from the listener, divided
			// by 40, before playback starts.
			sound.SetVariable("Distance", dist.MainDist() / 40);
			
			sound.Play();

			return sound;
		}

		// same as play sound, but lets you offset the pitch of a sound
		public static Cue PlaySoundPitch(string effect, float pitchoff)
		{
			Cue sound = soundBank.GetCue(effect);

			// Pitch is set before Play so the offset applies from the start.
			sound.SetVariable("Pitch", pitchoff);			
			sound.Play();

			return sound;
		}

		// must be called regularly to keep the audio engine running
		public static void Update()
		{
			audioEngine.Update();
		}
	}
}
