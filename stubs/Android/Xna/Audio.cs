// Stand-in for MonoGame's Microsoft.Xna.Framework.Audio: no audio device; a sound knows its length from its PCM data and plays for that long (on the device's clock).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioChannels
    {
        Mono = 1,
        Stereo = 2
    }

    public enum SoundState
    {
        Playing = 0,
        Stopped = 2
    }

    public sealed class SoundEffect : IDisposable
    {
        private static float masterVolume = 1f;

        // 16-bit PCM, as MonoGame takes it.
        public SoundEffect(byte[] buffer, int sampleRate, AudioChannels channels)
        {
            if (sampleRate < 8000 || sampleRate > 48000)
            {
                throw new ArgumentOutOfRangeException(nameof(sampleRate));
            }
            if (channels != AudioChannels.Mono && channels != AudioChannels.Stereo)
            {
                throw new ArgumentOutOfRangeException(nameof(channels));
            }
            int blockAlign = 2 * (int)channels;
            if (buffer == null || buffer.Length % blockAlign != 0)
            {
                throw new ArgumentException("Buffer length does not match format alignment.", nameof(buffer));
            }
            Duration = TimeSpan.FromSeconds(buffer.Length / (double)(blockAlign * sampleRate));
        }

        public TimeSpan Duration { get; }

        private bool disposed;

        public static float MasterVolume
        {
            get => masterVolume;
            set
            {
                if (value < 0f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                masterVolume = value;
            }
        }

        public SoundEffectInstance CreateInstance()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(SoundEffect));
            }
            return new SoundEffectInstance(this);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        private readonly SoundEffect effect;
        private float volume = 1f;
        private float pitch;
        private double startedAt = -1;
        private double rate = 1;

        internal SoundEffectInstance(SoundEffect effect)
        {
            this.effect = effect;
        }

        public virtual bool IsLooped { get; set; }

        // -1..1 octave, as MonoGame.
        public float Pitch
        {
            get => pitch;
            set
            {
                if (value < -1f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                pitch = value;
            }
        }

        public float Volume
        {
            get => volume;
            set
            {
                if (value < 0f || value > 1f)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                volume = value;
            }
        }

        public virtual SoundState State
        {
            get
            {
                if (startedAt < 0)
                {
                    return SoundState.Stopped;
                }
                if (IsLooped || (Android.DeviceClock.Seconds - startedAt) * rate < effect.Duration.TotalSeconds)
                {
                    return SoundState.Playing;
                }
                startedAt = -1;
                return SoundState.Stopped;
            }
        }

        public virtual void Play()
        {
            if (State == SoundState.Playing)
            {
                return;
            }
            rate = Math.Pow(2.0, float.IsNaN(pitch) ? 0 : pitch);
            startedAt = Android.DeviceClock.Seconds;
        }

        public virtual void Stop()
        {
            startedAt = -1;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
