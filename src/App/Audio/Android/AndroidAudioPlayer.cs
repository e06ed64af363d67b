/*
 * Wraps a GaplessAudioPlayer behind IAudioPlayer. LoadFile opens an asset descriptor, and Play
 * then hands it to the player and fires a one-shot ready callback with the sound effect given to
 * the constructor. Setting the volume to zero pauses playback, and IsPlaying still reports that
 * paused state as playing. A loadFailed flag makes Play, CurrentTime and Duration bypass the
 * player, so LoadFile must run before Play.
 */
using AppUtilities;
using AudioPlayback6;
using AudioPlayback2;
using Audio;
using Android.Content.Res;
using System;
using Android.App;
using Nb4W4rDicAHvwKk6dq7;

namespace App.Audio.Android
{
    internal class AndroidAudioPlayer : IAudioPlayer
    {
        GaplessAudioPlayer player;
        AssetFileDescriptor assetDescriptor;
        Action<SoundEffect2> readyCallback;
        SoundEffect2 soundEffect;
        bool loadFailed;
        float volume;
        float numberOfLoops;
        bool enableRate;
        /// <summary>
        /// If playback is already running, the callback runs at once and is not stored. Otherwise
        /// it waits for the next Play.
        /// </summary>
        public Action<SoundEffect2> readyListener
        {
            set
            {
                if (IsPlaying)
                {
                    value.Invoke(this.soundEffect);
                    return;
                }

                this.readyCallback = value;
            }
        }

        public void Release()
        {
            player.Stop();
        }

        public float Volume
        {
            get
            {
                return volume;
            }

            set
            {
                // Returning on an unchanged value avoids a redundant pause or resume.
                if (volume == value)
                {
                    return;
                }

                volume = value;
                // Any non-positive volume pauses. A positive volume resumes only from the paused
                // state, so setting 0 and then 0.5 pauses and then resumes.
                if (volume <= 0)
                {
                    player.Pause2();
                }
                else if (player.GetPlaybackState() == GaplessAudioPlayer.StatePaused)
                {
                    player.Resume();
                }

                player.SetVolume2(this.volume);
            }
        }

        public float NumberOfLoops
        {
            get
            {
                return numberOfLoops;
            }

            set
            {
                this.numberOfLoops = value;
            }
        }

        public bool EnableRate
        {
            get
            {
                return enableRate;
            }

            set
            {
                enableRate = value;
            }
        }

        public bool IsPlaying
        {
            get
            {
                if (player.GetPlaybackState() == GaplessAudioPlayer.StatePlaying)
                {
                    return true;
                }

                // A pause caused by zero volume still counts as playing, so Play will not restart
                // muted audio. A pause from Stop, or one caused by a negative volume, reports
                // false.
                if (player.GetPlaybackState() == GaplessAudioPlayer.StatePaused)
                {
                    return volume == 0f;
                }

                return false;
            }
        }

        public AndroidAudioPlayer(SoundEffect2 myListener)
        {
            AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(41510));
            player = new GaplessAudioPlayer(Application.Context);
            volume = 1f;
            this.soundEffect = myListener;
        }

        public void LoadFile(string fileName)
        {
            AssetManager assets = default;
            assets = Application.Context.Assets;
            // Names longer than five characters lose their last four characters and get a
            // resource-string suffix, so "boom.wav" becomes "boom" plus that suffix.
            if (fileName != null && fileName.Length > 5)
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
                fileName += RedK47D6Q0EhlUjlpLq.ReadResourceString(32220);
            }

            if (fileName.Equals(RedK47D6Q0EhlUjlpLq.ReadResourceString(39362)))
            {
                this.loadFailed = true;
            }

            AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(39292) + fileName);
            // The final file name is also written into the player's pendingError field.
            this.player.pendingError = fileName;
            try
            {
                assetDescriptor = assets.OpenFd(RedK47D6Q0EhlUjlpLq.ReadResourceString(32232) + fileName);
            }
            catch (Exception)
            {
                AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(39468));
                this.assetDescriptor = assets.OpenFd(RedK47D6Q0EhlUjlpLq.ReadResourceString(39532));
                this.loadFailed = true;
            }
        }

        public float CurrentTime
        {
            get
            {
                if (loadFailed)
                {
                    return 0f;
                }

                return player.GetPosition();
            }

            set
            {
                if (this.loadFailed)
                {
                    return;
                }

                player.SeekTo2(value);
            }
        }

        public float Duration
        {
            get
            {
                // A failed load reports a duration of 1 rather than 0.
                if (loadFailed)
                {
                    return 1f;
                }

                return player.GetDuration();
            }
        }

        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }

            // After a failed load, the ready callback still runs even though nothing plays.
            if (!loadFailed)
            {
                player.StartAssetPlayback(assetDescriptor);
            }

            if (this.readyCallback != null)
            {
                this.readyCallback(this.soundEffect);
            }

            // The callback is cleared so it fires at most once per registration.
            this.readyCallback = null;
        }

        /// <summary>
        /// Stop only pauses the player. Release is the method that calls the player's Stop.
        /// </summary>
        public void Stop()
        {
            player.Pause2();
        }
    }
}
