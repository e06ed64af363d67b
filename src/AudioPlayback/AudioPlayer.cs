/*
 * Wraps a platform-specific sound player behind one interface, picking the implementation by
 * Android version when Create builds it. Volume, looping, duration, play and stop calls are
 * forwarded to that player. FadeOut hands a nested helper to the CocosSharp application scheduler,
 * which lowers the volume each frame, then stops playback and restores the original volume.
 */
using Android.Media;
using System;

namespace AudioPlayback
{
    class AudioPlayer : IDisposable
    {
        /// <summary>
        /// Only Create assigns this player, and every member forwards to it, so instances must come
        /// from Create.
        /// </summary>
        AudioPlayback.AudioPlayerBase player;

        public float Volume
        {
            get
            {
                return player.Volume;
            }
            set
            {
                player.Volume = value;
            }
        }

        public bool Looping
        {
            get
            {
                return player.Looping;
            }
            set
            {
                player.Looping = value;
            }
        }

        public float Duration
        {
            get
            {
                return player.Duration;
            }
        }

        public float Position
        {
            get
            {
                return player.Rate;
            }
            set
            {
                player.Rate = value;
            }
        }
        
        /// <summary>
        /// A loopCount of 2 or more gives a looping sound; 1, 0 or a negative count gives false, so
        /// the sound plays once.
        /// </summary>
        public static AudioPlayer Create(string path, int loopCount)
        {
            return Create(path, loopCount > 1);
        }
        
        public static AudioPlayer Create(string path, bool looping = true)
        {
            var audioPlayer = new AudioPlayer();
            // Android 8.0 (API level O) and later get the pooled player; older versions load the
            // sound as an asset.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                audioPlayer.player = AudioPlayback4.SoundPlayer.CreatePooledPlayer(path, looping);
            }
            else
            {
                audioPlayer.player = AudioPlayback3.SoundEffect2.LoadAsset(path, looping);
            }
            return audioPlayer;
        }

        public bool CanPlay()
        {
            return player.CheckIsPlaying();
        }
        
        public bool IsPlaying
        {
            get
            {
                return player.IsPlaying;
            }
        }
        
        public void Play()
        {
            player.Play();
        }
        
        public void Stop()
        {
            player.Stop();
        }

        public void Play(float volume)
        {
            // The volume is set before playback starts so the sound begins at that level.
            Volume = volume;
            Play();
        }

        // Lowers the volume to nothing over the given seconds, then stops the sound and gives it back its volume.
        public void FadeOut(float duration)
        {
            // A zero or negative duration, or no running application to schedule on, stops the
            // sound at once without fading.
            if (duration <= 0f || Effects2.ViewSprite.Application == null)
            {
                Stop();
                return;
            }

            VolumeFade fade = new VolumeFade(this, duration);
            // An interval of 0 runs Update every frame, and the near-maximum repeat count keeps it
            // running until Update unschedules itself.
            Effects2.ViewSprite.Application.Scheduler.Schedule(fade.Update, fade, 0f, uint.MaxValue - 1, 0f, false);
        }

        private sealed class VolumeFade : CocosSharp.ICCUpdatable
        {
            private readonly AudioPlayer audioPlayer;
            private readonly float duration;
            private readonly float startVolume;
            /// <summary>
            /// Total seconds since the fade began, summed from each frame's dt.
            /// </summary>
            private float elapsed;

            public VolumeFade(AudioPlayer audioPlayer, float duration)
            {
                this.audioPlayer = audioPlayer;
                this.duration = duration;
                startVolume = audioPlayer.Volume;
            }

            public void Update(float dt)
            {
                elapsed += dt;
                if (elapsed < duration)
                {
                    // For example, with startVolume 0.8, duration 2 and elapsed 0.5, the volume
                    // becomes 0.8 × (1 − 0.25) = 0.6.
                    audioPlayer.Volume = startVolume * (1f - elapsed / duration);
                    return;
                }

                // Unscheduling first stops further Update calls, and restoring startVolume
                // afterwards lets the next Play use the pre-fade level.
                Effects2.ViewSprite.Application.Scheduler.Unschedule(this);
                audioPlayer.Stop();
                audioPlayer.Volume = startVolume;
            }
        }
        
        public void Dispose()
        {
            // Releases the underlying player, which every member here relies on.
            player.Dispose();
        }
    }
}
