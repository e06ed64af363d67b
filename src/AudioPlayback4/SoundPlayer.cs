/*
 * Plays a short sound effect decoded from a Vorbis asset, loading it on a background thread and
 * keeping a small round-robin pool of playback instances. CreatePooledPlayer builds the player and
 * starts LoadContext.LoadInBackground, which calls LoadSoundEffect and stores the result. A Play
 * issued before loading finishes only sets playPending, and the loader replays it once the effect
 * is ready. LoadSoundEffect first tries a gzip PCM cache in the app's cache directory; otherwise
 * it decodes the asset to 16-bit PCM and writes that cache. Volume, pitch and looping are stored
 * on the player and copied onto each instance when it starts.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;
using AppUtilities;
using App.Sync;
using Android.Content;
using ExtensionMethods;

namespace AudioPlayback4
{
    internal class SoundPlayer : AudioPlayback.AudioPlayerBase, IDisposable
    {
        /// <summary>
        /// Name used in log messages, set to the rewritten file name ending in .estcb.
        /// </summary>
        protected string assetName;

        /// <summary>
        /// Holds at most its initial capacity of instances (5 or 1). Play adds new ones until Count
        /// reaches Capacity, then reuses them in order.
        /// </summary>
        protected System.Collections.Generic.List<Microsoft.Xna.Framework.Audio.SoundEffectInstance> instancePool;
        /// <summary>
        /// Slot the next Play reuses once the pool is full; advanced modulo the pool capacity after
        /// each started instance.
        /// </summary>
        protected int poolIndex;
        /// <summary>
        /// Instance most recently started by Play; the setters push changes onto this one only, not
        /// onto older pooled instances.
        /// </summary>
        protected Microsoft.Xna.Framework.Audio.SoundEffectInstance currentInstance;

        protected double elapsedSeconds;

        /// <summary>
        /// Null until the background load finishes, and stays null if loading fails or playback is
        /// disabled; Play treats null as not loaded yet.
        /// </summary>
        private Microsoft.Xna.Framework.Audio.SoundEffect soundEffect;

        /// <summary>
        /// True from just before the loader thread starts until LoadInBackground has stored the
        /// effect; lets IsPlaying report a pending request.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Set by Play while the effect is not loaded; LoadInBackground clears it and replays, and
        /// Stop or Dispose clear it to cancel the request.
        /// </summary>
        private bool playPending;
        private bool isLooped;
        private float volume;
        /// <summary>
        /// Kept as the caller's linear factor; converted to a log value only when applied to an
        /// instance.
        /// </summary>
        private float pitch;

        private bool playbackDisabled = false;

        [System.Runtime.CompilerServices.SpecialName()]
       
        public float GetVolume() { return volume; }
        [System.Runtime.CompilerServices.SpecialName()]
       
        public void SetVolume(float value)
        {
            // Clamps to 0..1, so 1.5 becomes 1 and -0.2 becomes 0, before storing and applying.
            if (value < 0f) value = 0f; 
            else if (value > 1f) value = 1f;

            volume = value;
            if (currentInstance != null) { currentInstance.Volume = value; return; }
        }

        [System.Runtime.CompilerServices.SpecialName()]
       
        public bool GetIsLooped() => isLooped;
        [System.Runtime.CompilerServices.SpecialName()]
       
        public void SetIsLooped(bool value) { if (value == isLooped) return; isLooped = value; if (currentInstance != null) { currentInstance.IsLooped = value; }  Stop(); Play(); }

        [System.Runtime.CompilerServices.SpecialName()]
        public float GetPitch() { return pitch; }
        [System.Runtime.CompilerServices.SpecialName()]
       
        public void SetPitch(float value)
        {
            pitch = value;
            if (currentInstance == null) return;
            // The factor maps to instance pitch through its natural log clamped to -1..1: 1 gives
            // 0, 2 gives about 0.693, anything from e (about 2.718) up gives 1, and 0 gives minus
            // infinity, clamped to -1.
            float logPitch = (float)Math.Log(value);
            if (logPitch > 1f) logPitch = 1f; if (logPitch < -1f) logPitch = -1f;
            currentInstance.Pitch = logPitch;
            return;
        }

        /// <summary>
        /// звук загружается и кэшируется в памяти один раз
        /// </summary>
        public static AudioPlayback.AudioPlayerBase CreatePlayer(string fileName, int maxInstances) { return CreatePooledPlayer(fileName, (maxInstances > 1)); }
        /// <summary>
        /// сжатый звук загружается и кэшируется в памяти 
        /// </summary>
        public static AudioPlayback.AudioPlayerBase CreatePooledPlayer(string fileName, bool multipleInstances = true)
        {
            // LoadContext carries the player and file name into the loader thread.
            LoadContext context = new LoadContext();
            context.FilePath = fileName;
            context.Player = new SoundPlayer();
            // Only the bare name is kept: directory and extension are dropped and .estcb appended,
            // e.g. sfx/hit.ogg becomes hit.estcb.
            context.FilePath = Path.GetFileNameWithoutExtension(context.FilePath) + ".estcb";

            AppHelper.InitLogging("SFX загрузка " + context.FilePath);
            context.Player.assetName = context.FilePath;
            context.Player.instancePool = new System.Collections.Generic.List<Microsoft.Xna.Framework.Audio.SoundEffectInstance>(multipleInstances ? 5 : 1);
            // With no instance yet these only store the defaults; Play copies them onto each
            // instance.
            context.Player.SetVolume(1f);
            context.Player.SetPitch(1f);
            // A file whose name matches one read from the resource strings gets a player with
            // playback disabled and no load thread, so soundEffect stays null.
            if (context.FilePath.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(39362)))
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41202));
                context.Player.playbackDisabled = true;
                return context.Player;
            }

            AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41730) + context.FilePath);
            // Raised before the thread starts so an immediate IsPlaying sees the load in progress.
            context.Player.isLoading = true;
            new Thread(context.LoadInBackground).Start();
            return context.Player;
        }

        /// <summary>
        /// Acts as a per-file lock: an entry exists while a thread is loading that name, and each
        /// return in LoadSoundEffect removes it.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, bool> filesInProgress = new ConcurrentDictionary<string, bool>();
        private static Microsoft.Xna.Framework.Audio.SoundEffect LoadSoundEffect(string fileName)
        {
            bool removed;
            // Same rewrite as CreatePooledPlayer, so the lock key and cache name match however the
            // caller spelled the path.
            fileName = Path.GetFileNameWithoutExtension(fileName) + ".estcb";
            // Waits in 10 ms sleeps while another thread holds the same name; if that thread wrote
            // the cache file, this one then reads it instead of decoding again.
            while (!filesInProgress.TryAdd(fileName, true))
            {
                AppHelper.InitLogging(fileName + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42046));
                Thread.Sleep(10);
            }

            string cacheDir = new ContextWrapper((Context)DeviceEnvironment.CurrentActivity).CacheDir.AbsolutePath;
            string cachePath = Path.Combine(cacheDir, fileName);
            try
            {
                // Cache layout: gzip of sample rate (4 bytes), PCM length (4 bytes), channel count
                // (1 byte), then the PCM. Any failure here is swallowed and the asset is decoded
                // again.
                if (File.Exists(cachePath + ".ocby"))
                {
                    Microsoft.Xna.Framework.Audio.SoundEffect cachedEffect = null;
                    using (BinaryReader reader = new BinaryReader(new System.IO.Compression.GZipStream(File.Open(cachePath + ".ocby",
                        FileMode.Open), System.IO.Compression.CompressionMode.Decompress)))
                    {
                        int cachedSampleRate = reader.ReadInt32();
                        int length = reader.ReadInt32();
                        byte cachedChannels = reader.ReadByte();
                        byte[] data = reader.ReadBytes(length);
                        cachedEffect = new Microsoft.Xna.Framework.Audio.SoundEffect(data, cachedSampleRate, cachedChannels == 1 ?
                            Microsoft.Xna.Framework.Audio.AudioChannels.Mono : Microsoft.Xna.Framework.Audio.AudioChannels.Stereo);
                    }
                    filesInProgress.TryRemove(fileName, out removed);
                    return cachedEffect;
                }
            }
            catch { }

            MemoryStream buffer = new MemoryStream();
            try
            {
                // The asset is copied whole into memory in 32 KB chunks, under a folder prefix
                // read from the resource strings. A missing or unreadable asset returns null,
                // leaving the player silent.
                using (BinaryReader asset = new BinaryReader(Android.App.Application.Context.Assets.Open(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32232) + fileName)))
                {
                    byte[] chunk = new byte[32 * 1024];
                    int bytesRead;
                    while ((bytesRead = asset.Read(chunk, 0, chunk.Length)) > 0)
                        buffer.Write(chunk, 0, bytesRead);
                }
            }
            catch
            {
                filesInProgress.TryRemove(fileName, out removed);
                return null;
            }

            buffer.Position = 0;

            int channels, sampleRate;
            byte[] pcm;
            try
            {
            using (NVorbis.VorbisReader vorbis = new NVorbis.VorbisReader(buffer, true))
            {
                channels = vorbis.Channels;
                sampleRate = vorbis.SampleRate;
                // TotalSamples counts per channel, so the float buffer holds one interleaved value
                // per channel per frame.
                long totalSamples = vorbis.TotalSamples * channels;
                float[] samples = new float[totalSamples];
                int offset = 0;
                // For a 44100 Hz stereo file this is 2 * 44100 / 5 = 17640 floats per read; capped
                // for clips shorter than that.
                int count = channels * sampleRate / 5;
                if (count > totalSamples) count = (int)totalSamples;
                int samplesRead;
                //берём по 0.2 сек данных
                while ((samplesRead = vorbis.ReadSamples(samples, offset, count)) > 0)
                {
                    offset += samplesRead;
                    // Shrinks the last request so it never runs past the buffer end; once offset
                    // reaches the total, count drops to 0.
                    if (offset + count > totalSamples) count = (int)(totalSamples - offset);
                }

                pcm = new byte[totalSamples * 2];
                for (long k = 0; k < totalSamples; k++)
                {
                    // Each float is clamped to -1..1 and scaled to a signed 16-bit value, e.g. 0.5
                    // becomes 16383; its two bytes go in the machine's byte order, so pcm is twice
                    // totalSamples long.
                    short sample = (short)(Math.Max(-1f, Math.Min(1f, samples[k])) * 32767f);
                    byte[] sampleBytes = BitConverter.GetBytes(sample);
                    pcm[k * 2] = sampleBytes[0];
                    pcm[k * 2 + 1] = sampleBytes[1];
                }
            }
            }
            catch
            {
                // A decode failure also returns null after releasing the file name.
                filesInProgress.TryRemove(fileName, out removed);
                return null;
            }

            Microsoft.Xna.Framework.Audio.SoundEffect effect = new Microsoft.Xna.Framework.Audio.SoundEffect(pcm, sampleRate, channels == 1 ?
               Microsoft.Xna.Framework.Audio.AudioChannels.Mono : Microsoft.Xna.Framework.Audio.AudioChannels.Stereo);
            buffer.Dispose();

            try
            {
            // Writing the cache is best effort: a failure is ignored and the decoded effect is
            // still returned.
            using (BinaryWriter writer = new BinaryWriter(new System.IO.Compression.GZipStream(File.Open(cachePath + ".ocby",
                FileMode.Create), System.IO.Compression.CompressionMode.Compress)))
            {
                writer.Write((uint)sampleRate); writer.Write((uint)pcm.Length); writer.Write((byte)channels);
                writer.Write(pcm);
            }
            }
            catch { }
            filesInProgress.TryRemove(fileName, out removed);
            return effect;
        }

        public bool CheckIsPlaying() => IsPlaying;

        public bool IsPlaying
        {
            get
            {
                // Only the latest instance is checked, so an older pooled instance still sounding
                // does not count. While loading, a requested play reports true.
                if (currentInstance != null) return currentInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing;
                else if (isLoading) return playPending;
                return false;
            }
        }
        /// <summary>
        /// Reports 1 second until the effect is loaded, or if loading failed.
        /// </summary>
        public float Duration { get { return (soundEffect == null) ? 1f : (float)(soundEffect.Duration.TotalMilliseconds / 1000d); } }
        /// <summary>
        /// Проигрывает загруженный SFX
        /// </summary>
        public void Play()
        {
            if (playbackDisabled) return;
            // Not loaded yet: remember the request; LoadInBackground calls Play again once loading
            // ends.
            if (soundEffect == null)
            {
                playPending = true;
                return;
            }

            // The pool grows until Count reaches capacity, then instances are reused in order,
            // stopping one still playing. With capacity 5, the sixth Play reuses slot 0.
            if (instancePool.Count < instancePool.Capacity)
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41762) + assetName);
                currentInstance = soundEffect.CreateInstance();
                if (currentInstance == null)
                {
                    AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41810) + assetName + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41826));
                    return;
                }
                instancePool.Add(currentInstance);
            }
            else
            {
                currentInstance = instancePool[poolIndex];
                if (currentInstance != null && currentInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing) currentInstance.Stop();
            }

            if (currentInstance == null)
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41890));
                return;
            }

            // Also advances while the pool is growing, so it is back at 0 when the pool first
            // fills.
            poolIndex = (poolIndex + 1) % instancePool.Capacity;
            // MasterVolume applies to all sound effects and is reset to full on each play.
            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = 1f;
            currentInstance.IsLooped = isLooped;
            currentInstance.Volume = volume;
            float logPitch = (float)Math.Log(pitch);
            if (logPitch < -1f) logPitch = -1f; else if (logPitch > 1f) logPitch = 1f;
            currentInstance.Pitch = logPitch;

            // A failure to start is logged and swallowed; the instance stays in the pool for
            // reuse.
            try
            {
                currentInstance.Play();
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41810) + assetName + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41934) + ex.Message);
            }
        }

        /// <summary>
        /// Останавливает проигрывание всех SFX-инстансов
        /// </summary>
        public void Stop()
        {
            // Clears a pending request even when nothing is loaded, so a Play before loading ends
            // is cancelled.
            playPending = false;
            if (soundEffect == null) return;
            if (instancePool == null || instancePool.Count <= 0) return;
            // Stops every pooled instance that is playing, not just the latest one.
            for (int i = 0; i < instancePool.Count; i++)
            {
                Microsoft.Xna.Framework.Audio.SoundEffectInstance instance = instancePool[i];
                if (instance == null) continue;
                if (instance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing) continue;
                instance.Stop();
            }
        }

        public void Dispose()
        {
            playPending = false;
            Dispose2(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose2(bool disposing)
        {
            // Called with false it releases nothing.
            if (!disposing) return;

            AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41972) + assetName);
            Stop();
            for (int i = 0; i < instancePool.Count; i++)
            {
                Microsoft.Xna.Framework.Audio.SoundEffectInstance instance = instancePool[i];
                if (instance == null) continue;
                instance.Dispose();
            }
            instancePool.Clear();
            // soundEffect ends up null either way, so later Play calls only set playPending and
            // Duration returns 1.
            if (soundEffect != null) soundEffect.Dispose(); soundEffect = null;
        }

        private sealed class LoadContext
        {
            public SoundPlayer Player;
            public string FilePath;

            internal void LoadInBackground()
            {
                // Runs on the loader thread: isLoading is cleared only after soundEffect is set,
                // and a Play requested meanwhile is replayed here on this thread.
                Player.soundEffect = LoadSoundEffect(FilePath);
                Player.isLoading = false;
                if (!Player.playPending) return;
                Player.playPending = false;
                Player.Play();
            }
        }
    }
}
