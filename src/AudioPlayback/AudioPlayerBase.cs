using System;
using AudioPlayback3;
using AudioPlayback4;

namespace AudioPlayback
{
    // A sound effect player as AudioPlayback.AudioPlayer uses it: AudioPlayback4.SoundPlayer (XNA
    // sound effects, API 26 and later) or AudioPlayback3.SoundEffect2 (SoundPool). The two declare
    // their members without override (they hide, not override, these), so each member here hands
    // the call to the member of the player this is. Rate is SoundPlayer's pitch value.
    internal abstract class AudioPlayerBase : IDisposable
    {
        public float Volume
        {
            get
            {
                SoundPlayer effect = this as SoundPlayer;
                return effect != null ? effect.GetVolume() : Pool().Volume;
            }
            set
            {
                SoundPlayer effect = this as SoundPlayer;
                if (effect != null)
                {
                    effect.SetVolume(value);
                }
                else
                {
                    Pool().Volume = value;
                }
            }
        }

        public bool Looping
        {
            get
            {
                SoundPlayer effect = this as SoundPlayer;
                return effect != null ? effect.GetIsLooped() : Pool().Looping;
            }
            set
            {
                SoundPlayer effect = this as SoundPlayer;
                if (effect != null)
                {
                    effect.SetIsLooped(value);
                }
                else
                {
                    Pool().Looping = value;
                }
            }
        }

        public float Rate
        {
            get
            {
                SoundPlayer effect = this as SoundPlayer;
                return effect != null ? effect.GetPitch() : Pool().Rate;
            }
            set
            {
                SoundPlayer effect = this as SoundPlayer;
                if (effect != null)
                {
                    effect.SetPitch(value);
                }
                else
                {
                    Pool().Rate = value;
                }
            }
        }

        // Length of the sound in milliseconds (SoundPlayer gives seconds, SoundEffect2 milliseconds).
        public float Duration
        {
            get
            {
                SoundPlayer effect = this as SoundPlayer;
                return effect != null ? effect.Duration * 1000f : Pool().Duration;
            }
        }

        public bool IsPlaying
        {
            get
            {
                SoundPlayer effect = this as SoundPlayer;
                return effect != null ? effect.IsPlaying : Pool().IsPlaying;
            }
        }

        public bool CheckIsPlaying()
        {
            SoundPlayer effect = this as SoundPlayer;
            return effect != null ? effect.CheckIsPlaying() : Pool().CheckIsPlaying();
        }

        public void Play()
        {
            SoundPlayer effect = this as SoundPlayer;
            if (effect != null)
            {
                effect.Play();
            }
            else
            {
                Pool().Play();
            }
        }

        public void Stop()
        {
            SoundPlayer effect = this as SoundPlayer;
            if (effect != null)
            {
                effect.Stop();
            }
            else
            {
                Pool().Stop();
            }
        }

        public void Dispose()
        {
            SoundPlayer effect = this as SoundPlayer;
            if (effect != null)
            {
                effect.Dispose();
            }
            else
            {
                Pool().Dispose();
            }
        }

        private SoundEffect2 Pool()
        {
            SoundEffect2 pool = this as SoundEffect2;
            if (pool == null)
            {
                throw new NotSupportedException(GetType().FullName + " is not a player AudioPlayerBase knows.");
            }
            return pool;
        }
    }
}
