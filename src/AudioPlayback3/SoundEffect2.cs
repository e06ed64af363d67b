/*
 * Plays a short sound from the app's assets through an Android SoundPool. LoadAsset builds an
 * effect, creates its pool according to the API level, measures the asset's length once with a
 * MediaPlayer and caches it by name, then queues the sample for loading. Play starts a stream. If
 * the pool returns stream 0, Play registers a load listener holding the effect, and that listener
 * calls Play on the effect when a load completes. Volume and rate are sent to the live stream when
 * one exists. Whether the effect is playing is estimated from its start time and cached duration
 * rather than asked of the pool.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Media;
using AppUtilities;
using Nb4W4rDicAHvwKk6dq7;
using AudioPlayback;
using SoundPoolListeners;

namespace SoundPoolListeners
{
    /// <summary>
    /// Links SoundPool load completion to playback. OnLoadComplete ignores sampleId and status and
    /// calls Play on Effect, so Effect must be set before the pool fires.
    /// </summary>
    internal class SoundPoolLoadListener : Java.Lang.Object, SoundPool.IOnLoadCompleteListener
    {
        private static SoundPoolLoadListener instance;
        public AudioPlayerBase Effect;
        public void OnLoadComplete(SoundPool soundPool, int sampleId, int status)
        {
            Effect.Play();
        }

        internal static bool IsInstanceNull()
        {
            return SoundPoolLoadListener.instance == null;
        }

        internal static SoundPoolLoadListener GetInstance()
        {
            return SoundPoolLoadListener.instance;
        }
    }
}

namespace AudioPlayback3
{
    internal class SoundEffect2 : AudioPlayerBase, IDisposable
    {
        /// <summary>
        /// Empties the static name-to-pool map without releasing any pool it holds.
        /// </summary>
        public static void ClearPools()
        {
            SoundEffect2.soundPools.Clear();
        }

        protected void InitializePool()
        {
            // Only the first call builds a pool; later calls keep the existing one.
            if (this.soundPool == null)
            {
                // SoundPool.Builder and AudioAttributes exist from API 21, so older devices use
                // the stream-type constructor.
                if ((int)Android.OS.Build.VERSION.SdkInt < 21)
                {
                    this.CreateLegacyPool();
                }
                else
                {
                    this.CreatePoolWithAttributes();
                }
            }
        }

        protected void CreatePoolWithAttributes()
        {
            AudioAttributes audioAttributes = new AudioAttributes.Builder().SetUsage(AudioUsageKind.Media).SetContentType(AudioContentType.Music).Build();
            // Allows five simultaneous streams, tagged as media usage with music content.
            this.soundPool = new SoundPool.Builder().SetAudioAttributes(audioAttributes).SetMaxStreams(5).Build();
        }

        protected void CreateLegacyPool()
        {
            // Same five-stream limit, played on the music stream.
            this.soundPool = new SoundPool(5, global::Android.Media.Stream.Music, 0);
        }

        public float Volume
        {
            get
            {
                return this.volume;
            }
            set
            {
                // Clamps the value to the range 0 to 0.99, so 1.5 becomes 0.99 and -0.2 becomes 0;
                // the 1f set in LoadAsset is therefore stored as 0.99.
                if (value > 0.99)
                {
                    value = 0.99f;
                }
                else if (value < 0f)
                {
                    value = 0f;
                }
                this.volume = value;
                // Stream 0 means no stream is active, so the value is only stored for the next
                // Play.
                if (this.streamId != 0)
                {
                    this.soundPool.SetVolume(this.streamId, this.volume, this.volume);
                }
            }
        }

        public bool Looping
        {
            get
            {
                return this.looping;
            }
            set
            {
                // Setting the same value does nothing. A change restarts the sound so Play passes
                // the new loop count, and this starts playback even if the effect was stopped.
                if (value == this.looping)
                {
                    return;
                }
                this.looping = value;
                this.Stop();
                this.Play();
            }
        }

        public float Duration
        {
            get
            {
                // Length in milliseconds, or 0 if measuring failed.
                return this.durationMs;
            }
        }

        public float Rate
        {
            get
            {
                return this.rate;
            }
            set
            {
                this.rate = value;
                // As with Volume, the rate only reaches the pool while a stream exists.
                if (this.streamId != 0)
                {
                    this.soundPool.SetRate(this.streamId, this.rate);
                }
            }
        }

        public static SoundEffect2 LoadWithLoopCount(string a, int b)
        {
            // A count of 2 or more passes true, and 0 or 1 passes false.
            return SoundEffect2.LoadAsset(a, b > 1);
        }

        public static SoundEffect2 LoadAsset(string a, bool b = true)
        {
            // Never returns null. Failures while opening, measuring or loading are logged, and the
            // effect is returned with soundId and durationMs possibly left at 0.
            SoundEffect2 effect = new SoundEffect2();
            AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(42076) + a);
            effect.assetName = a;
            effect.Volume = 1f;
            effect.Rate = 1f;
            effect.startTime = null;
            AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(41730) + a);
            effect.InitializePool();
            AssetManager assets = Application.Context.Assets;
            AssetFileDescriptor assetFileDescriptor = null;
            try
            {
                // Only the file name of a, without its extension, goes into the path, so any
                // folder or extension in a is dropped.
                assetFileDescriptor = assets.OpenFd(RedK47D6Q0EhlUjlpLq.ReadResourceString(32232) + System.IO.Path.GetFileNameWithoutExtension(a) + RedK47D6Q0EhlUjlpLq.ReadResourceString(32220));
                // Cache is keyed by the full argument a; a miss leaves durationMs at 0, which
                // triggers measurement.
                SoundEffect2.durations.TryGetValue(a, out effect.durationMs);
                if (effect.durationMs == 0)
                {
                    AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(42116) + a);
                    // A temporary MediaPlayer reads the same descriptor range to get the length; a
                    // measured length of 0 is measured again on every load.
                    using (MediaPlayer mediaPlayer = new MediaPlayer())
                    {
                        mediaPlayer.Reset();
                        mediaPlayer.SetDataSource(assetFileDescriptor.FileDescriptor, assetFileDescriptor.StartOffset, assetFileDescriptor.Length);
                        mediaPlayer.Prepare();
                        effect.durationMs = mediaPlayer.Duration;
                        SoundEffect2.durations[a] = mediaPlayer.Duration;
                        mediaPlayer.Release();
                    }
                }
                // Loading is asynchronous, so the sample may not be ready when Play is first
                // called.
                effect.soundId = effect.soundPool.Load(assetFileDescriptor, 1);
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging(ex.Message);
            }
            finally
            {
                // Runs whether or not loading succeeded, so the descriptor is closed in both
                // cases.
                if (assetFileDescriptor != null)
                {
                    assetFileDescriptor.Close();
                }
            }
            return effect;
        }

        public bool CheckIsPlaying()
        {
            return IsPlaying;
        }

        public bool IsPlaying
        {
            get
            {
                // A missing start time means the effect was never played or was stopped.
                if (!this.startTime.HasValue)
                {
                    return false;
                }
                if (this.looping)
                {
                    return true;
                }
                DateTime now = DateTime.Now;
                TimeSpan timeSpan = now.Subtract(this.startTime.Value);
                // For example, 800 ms elapsed against a 1200 ms duration gives true, and 1300 ms
                // gives false; the comparison does not take Rate into account.
                return timeSpan.TotalMilliseconds < this.durationMs;
            }
        }

        public void Play()
        {
            if (this.soundPool == null)
            {
                return;
            }
            // The loop argument -1 repeats until stopped and 0 plays once; the rate argument here
            // is fixed at 1.
            this.streamId = this.soundPool.Play(this.soundId, this.volume, this.volume, 1, (this.looping ? -1 : 0), 1f);
            // Stream 0 means the pool did not start playback, for instance while the sample is
            // still loading. The listener then calls Play on this effect after the load completes.
            if (this.streamId == 0)
            {
                SoundPoolLoadListener listener = new SoundPoolLoadListener();
                listener.Effect = this;
                this.soundPool.SetOnLoadCompleteListener(listener);
            }
            // Recorded even when the stream is 0, so IsPlaying can report true before any sound is
            // heard.
            this.startTime = DateTime.Now;
        }

        public void Stop()
        {
            this.startTime = null;
            try
            {
                if (this.streamId != 0)
                {
                    this.soundPool.Stop(this.streamId);
                }
                else
                {
                    // With no stream, removes any pending load listener so a late load does not
                    // start playback.
                    this.soundPool.SetOnLoadCompleteListener(null);
                }
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging(ex.Message);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        protected virtual void Dispose(bool a)
        {
            if (this.disposed)
            {
                return;
            }
            // Runs once. Passing true stops playback and releases the pool, and the null pool
            // makes any later Play return at once.
            if (a && this.soundPool != null)
            {
                AppHelper.InitLogging(string.Concat(RedK47D6Q0EhlUjlpLq.ReadResourceString(42160), this.assetName));
                this.Stop();
                this.soundPool.Release();
                this.soundPool = null;
            }
            this.disposed = true;
        }

        static SoundEffect2()
        {
            // The duration cache starts with room for 200 entries and is shared by every effect.
            SoundEffect2.durations = new Dictionary<string, int>(200);
            SoundEffect2.soundPools = new Dictionary<string, SoundPool>();
        }

        internal static bool IsInstanceNull()
        {
            return SoundEffect2.Instance == null;
        }

        internal static SoundEffect2 GetInstance()
        {
            return SoundEffect2.Instance;
        }

        protected string assetName;

        protected int Priority;

        protected double Offset;

        private DateTime? startTime;

        private bool looping;

        private float volume;

        private float rate;

        private int soundId;

        private int durationMs;

        private int streamId;

        private bool disposed;

        private static Dictionary<string, int> durations;

        private static Dictionary<string, SoundPool> soundPools;

        private SoundPool soundPool;

        internal static SoundEffect2 Instance;
    }
}
