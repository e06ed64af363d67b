/*
 * Wraps one IAudioPlayer chosen when a file is loaded and forwards volume, time, playback and
 * release calls to it. LoadFile reduces the path to a bare name ending in ".ogg", looks that name
 * up in a cache shared by all instances to decide whether the asset is small, and then picks the
 * player type from that result and the Android SDK level. Every player-backed call needs LoadFile
 * to have run first, because player stays null until then. The loop count and rate flag are kept
 * only in this object and are not passed to the player here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AudioPlayback2;

namespace Audio
{
    internal class SoundEffect2
    {

        private IAudioPlayer player;
        private float numberOfLoops;
        private bool enableRate = false;
		/// <summary>
		/// Static, so the size check runs once per file name for the whole process; later loads of
		/// the same name reuse the stored answer.
		/// </summary>
		private static Dictionary<string, bool> isSmallFile = new Dictionary<string, bool>();

        #region Getters/Setters

        public void SetReadyListener(Action<SoundEffect2> listener)
        {
            player.readyListener = listener;
        }

        public float GetVolume()
        {
            return player.Volume;
        }

        public void SetVolume(float value)
        {
            player.Volume = value;
        }

        public float GetNumberOfLoops()
        {
            return numberOfLoops;
        }

        public void SetNumberOfLoops(float value)
        {
            numberOfLoops = value;
        }

        public bool GetEnableRate()
        {
            return enableRate;
        }

        public void SetEnableRate(bool value)
        {
            enableRate = value;
        }

        public bool IsPlaying()
        {
            return player.IsPlaying;
        }
        #endregion

        public void LoadFile(string path)
        {
            // The directory and original extension are dropped, so "sfx/door.wav" becomes
            // "door.ogg" and is looked up at the top of the asset folder.
            path = Path.GetFileNameWithoutExtension(path) + ".ogg";

			if (!isSmallFile.ContainsKey(path))
			{
				// The asset length is only measured above SDK 26; on older versions every file
				// counts as not small, so the first player branch is never taken there.
				if ((int)Android.OS.Build.VERSION.SdkInt > 26)
				{
					// Small means under 100000 bytes, so a 99999-byte asset gets the first player
					// type and a 100000-byte asset does not.
					isSmallFile[path] = AppUtilities.AppHelper.GetAssetLength("file:///android_asset/" + path) < 100000L;
				}
				else
				{
					isSmallFile[path] = false;
				}
			}

			if (isSmallFile[path])
			{
				player = new AudioPlayback5.AudioPlayer(this);
			}
			else if ((int)Android.OS.Build.VERSION.SdkInt <= 17)
			{
				player = new LegacyAudio.LegacyAudioPlayer(this);
			}
			else
			{
				player = new App.Audio.Android.AndroidAudioPlayer(this);
			}

			player.LoadFile(path);
        }

        public float GetCurrentTime()
        {
            return player.CurrentTime;
        }

        public void SetCurrentTime(float value)
        {
            player.CurrentTime = value;
        }

        public float GetDuration()
        {
            return player.Duration;
        }

        public void Play()
        {
            player.Play();
        }

        public void Stop()
        {
            player.Stop();
        }

        public void Release()
        {
            player.Release();
        }

    }
}
