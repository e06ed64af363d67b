/*
 * Wraps a platform audio player to play one sound effect for a SoundEffect2 owner. LoadFile swaps
 * in a looping player created from the path, and Play starts it and then fires any stored ready
 * listener once. One specific path is marked special: it reports a one-second duration and Play
 * never starts it.
 */
using AppUtilities;
using Audio;
using AudioPlayback2;
using System;

namespace AudioPlayback5
{
	class AudioPlayer : IAudioPlayer
	{
		AudioPlayback.AudioPlayer mediaPlayer;
		Android.Content.Res.AssetFileDescriptor afd;
		private float volume;
		private Action<SoundEffect2> completeListener;
		private SoundEffect2 soundObj;
		private bool isSpecialSound;
		private bool forceStop;
		private string tempFileName;
		private float _numberOfLoops;
		private bool rate;
		/// <summary>
		/// If already playing, the listener runs at once; otherwise it waits for the next Play,
		/// which calls and clears it.
		/// </summary>
		public Action<SoundEffect2> readyListener
		{
			set
			{
				if (IsPlaying)
				{
					value(soundObj);
				}
				else
				{
					completeListener = value;
				}
			}
		}
		public void Release()
		{
			this.mediaPlayer.Dispose();
		}
		public float Volume
		{
			get
			{
				return volume;
			}
			set
			{
				// Negative values clamp to 0, with no upper bound.
				if (value < 0)
				{
					value = 0;
				}
				if (volume != value)
				{
					volume = value;
					mediaPlayer.Volume = volume;
				}
			}
		}

		public float NumberOfLoops
		{
			get
			{
				return _numberOfLoops;
			}
			set
			{
				this._numberOfLoops = value;
			}
		}

		public bool EnableRate
		{
			get
			{
				return this.rate;
			}
			set
			{
				this.rate = value;
			}
		}

		public bool IsPlaying
		{
			get { return mediaPlayer.IsPlaying; }
		}


		public AudioPlayer(SoundEffect2 obj)
		{
			AppHelper.InitLogging("SoundEffect");
			mediaPlayer = new AudioPlayback.AudioPlayer();
			volume = 1f;
			soundObj = obj;
		}
		public void LoadFile(string filePath)
		{
			var assetManager = Android.App.Application.Context.Assets;
			if (filePath.Equals("DefaultFiles/Sounds/TypingA.ogg"))
			{
				isSpecialSound = true;
			}
			AppHelper.InitLogging($"Loading {filePath}");
			tempFileName = filePath;
			mediaPlayer = AudioPlayback.AudioPlayer.Create(filePath, false);
			mediaPlayer.Looping = true;
		}
		/// <summary>
		/// Reads always return 0 and writes are ignored.
		/// </summary>
		public float CurrentTime { get => 0; set { } }
		public float Duration
		{
			get
			{
				if (isSpecialSound)
				{
					return 1f;
				}
				// Converts milliseconds to seconds, e.g. 2500 becomes 2.5.
				return (float)this.mediaPlayer.Duration / 1000f;
			}
		}
		public void Play()
		{
			// Returning early here leaves a stored listener in place for a later Play.
			if (IsPlaying)
				return;
			forceStop = true;
			if (!isSpecialSound)
				mediaPlayer.Play();
			if (completeListener != null)
			{
				completeListener(soundObj);
			}
			completeListener = null;
		}

		public void Stop()
		{
			forceStop = false;
			if (mediaPlayer != null)
			{
				try
				{
					if (mediaPlayer.IsPlaying)
					{
						mediaPlayer.Stop();
					}
				}
				catch (Exception ex)
				{
					// Stop failures are logged, not rethrown.
					AppHelper.InitLogging("Failed to stop sound: " + ex.Message);
				}
			}
		}

		~AudioPlayer()
		{
			this.Release();
		}
	}
}
