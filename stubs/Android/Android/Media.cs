// Stand-in for Xamarin.Android's Android.Media: no audio device; players keep load and play state and complete after the sound's length.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace Android.Media
{
    // Length in seconds of an Ogg (Vorbis or Opus) or WAV file, read from its headers; null when the data is not a sound.
    internal static class SoundLength
    {
        public static double? Measure(byte[] data)
        {
            if (Starts(data, 0, "RIFF") && Starts(data, 8, "WAVE"))
            {
                return MeasureWav(data);
            }
            if (Starts(data, 0, "OggS"))
            {
                return MeasureOgg(data);
            }
            return null;
        }

        private static bool Starts(byte[] data, int at, string tag)
        {
            if (at < 0 || at + tag.Length > data.Length)
            {
                return false;
            }
            for (int i = 0; i < tag.Length; i++)
            {
                if (data[at + i] != tag[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static int Find(byte[] data, string tag, int from, int to)
        {
            for (int i = from; i < to; i++)
            {
                if (Starts(data, i, tag))
                {
                    return i;
                }
            }
            return -1;
        }

        private static double? MeasureWav(byte[] data)
        {
            int byteRate = 0;
            for (int at = 12; at + 8 <= data.Length; at += 8 + BitConverter.ToInt32(data, at + 4) + (BitConverter.ToInt32(data, at + 4) & 1))
            {
                int size = BitConverter.ToInt32(data, at + 4);
                if (Starts(data, at, "fmt ") && at + 20 <= data.Length)
                {
                    byteRate = BitConverter.ToInt32(data, at + 16);
                }
                else if (Starts(data, at, "data") && byteRate > 0)
                {
                    return Math.Min(size, data.Length - at - 8) / (double)byteRate;
                }
                if (size < 0)
                {
                    break;
                }
            }
            return null;
        }

        private static double? MeasureOgg(byte[] data)
        {
            int head = Math.Min(data.Length, 512);
            double rate;
            long skip = 0;
            int vorbis = Find(data, "\u0001vorbis", 0, head);
            int opus = Find(data, "OpusHead", 0, head);
            if (vorbis >= 0 && vorbis + 16 <= data.Length)
            {
                rate = BitConverter.ToUInt32(data, vorbis + 12);
            }
            else if (opus >= 0 && opus + 12 <= data.Length)
            {
                rate = 48000;
                skip = BitConverter.ToUInt16(data, opus + 10);
            }
            else
            {
                return null;
            }
            for (int at = data.Length - 27; at >= 0; at--)
            {
                if (Starts(data, at, "OggS"))
                {
                    long granule = BitConverter.ToInt64(data, at + 6);
                    if (granule >= 0 && rate > 0)
                    {
                        return Math.Max(0, granule - skip) / rate;
                    }
                }
            }
            return null;
        }
    }

    public enum Stream
    {
        Music = 3
    }

    public enum AudioUsageKind
    {
        Media = 1
    }

    public enum AudioContentType
    {
        Music = 2
    }

    public enum AudioSource
    {
        Default = 0
    }

    public enum ChannelIn
    {
        Mono = 16,
        Stereo = 12
    }

    public enum Encoding
    {
        Pcm16bit = 2,
        Pcm8bit = 3
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1
    }

    public enum RecordState
    {
        Stopped = 1,
        Recording = 3
    }

    public class AudioAttributes : Java.Lang.Object
    {
        internal AudioAttributes()
        {
        }

        public class Builder : Java.Lang.Object
        {
            public Builder SetUsage(AudioUsageKind usage)
            {
                return this;
            }

            public Builder SetContentType(AudioContentType contentType)
            {
                return this;
            }

            public AudioAttributes Build()
            {
                return new AudioAttributes();
            }
        }
    }

    public class SoundPool : Java.Lang.Object
    {
        private readonly int maxStreams;
        private readonly Dictionary<int, double> samples = new Dictionary<int, double>();
        private readonly HashSet<int> loaded = new HashSet<int>();
        private readonly List<(int id, double end)> streams = new List<(int id, double end)>();
        private IOnLoadCompleteListener listener;
        private int nextSample = 1;
        private int nextStream = 1;
        private bool released;

        public SoundPool(int maxStreams, Stream streamType, int srcQuality)
        {
            this.maxStreams = Math.Max(1, maxStreams);
        }

        // Loads in the background: the sample is ready (and the listener told) when the main looper next runs.
        public int Load(AssetFileDescriptor afd, int priority)
        {
            int sampleId = nextSample++;
            double? length = SoundLength.Measure(afd.FileDescriptor.ReadRange(afd.StartOffset, afd.Length));
            ActivityThread.Post(() =>
            {
                if (released)
                {
                    return;
                }
                if (length.HasValue)
                {
                    samples[sampleId] = length.Value;
                    loaded.Add(sampleId);
                }
                listener?.OnLoadComplete(this, sampleId, length.HasValue ? 0 : 1);
            });
            return sampleId;
        }

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (released || !loaded.Contains(soundID))
            {
                return 0;
            }
            double now = DeviceClock.Seconds;
            streams.RemoveAll(s => s.end <= now);
            if (streams.Count >= maxStreams)
            {
                streams.RemoveAt(0);
            }
            double end = loop < 0 ? double.MaxValue : now + samples[soundID] * (loop + 1) / Math.Max(0.5f, Math.Min(2f, rate));
            int streamId = nextStream++;
            streams.Add((streamId, end));
            return streamId;
        }

        public void Stop(int streamID)
        {
            streams.RemoveAll(s => s.id == streamID);
        }

        public void SetVolume(int streamID, float left, float right)
        {
        }

        public void SetRate(int streamID, float rate)
        {
        }

        public void SetOnLoadCompleteListener(IOnLoadCompleteListener listener)
        {
            this.listener = listener;
        }

        public void Release()
        {
            released = true;
            streams.Clear();
            loaded.Clear();
        }

        public interface IOnLoadCompleteListener
        {
            void OnLoadComplete(SoundPool soundPool, int sampleId, int status);
        }

        public class Builder : Java.Lang.Object
        {
            private int maxStreams = 1;

            public Builder SetAudioAttributes(AudioAttributes attributes)
            {
                return this;
            }

            public Builder SetMaxStreams(int maxStreams)
            {
                this.maxStreams = maxStreams;
                return this;
            }

            public SoundPool Build()
            {
                return new SoundPool(maxStreams, Stream.Music, 0);
            }
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private enum Phase
        {
            Idle,
            Initialized,
            Prepared,
            Started,
            Paused,
            Completed,
            Released
        }

        private static readonly List<MediaPlayer> playing = new List<MediaPlayer>();
        private static readonly Action tick = Tick;

        private Phase phase = Phase.Idle;
        private byte[] source;
        private double length;
        private double position;
        private double startedAt;
        private MediaPlayer next;
        private IOnCompletionListener completionListener;

        // No raw resources are packaged with this app: Android answers null when the player cannot be created.
        public static MediaPlayer Create(Context context, int resid)
        {
            return null;
        }

        public bool IsPlaying => phase == Phase.Started && Position() < length;

        public int Duration => phase >= Phase.Prepared && phase != Phase.Released ? (int)Math.Round(length * 1000) : -1;

        public int CurrentPosition => (int)Math.Round(Math.Min(Position(), length) * 1000);

        private double Position()
        {
            return phase == Phase.Started ? position + DeviceClock.Seconds - startedAt : position;
        }

        private void Require(string call, params Phase[] allowed)
        {
            if (Array.IndexOf(allowed, phase) < 0)
            {
                throw new Java.Lang.IllegalStateException("MediaPlayer." + call + " called in state " + phase);
            }
        }

        public void Reset()
        {
            Require("reset", Phase.Idle, Phase.Initialized, Phase.Prepared, Phase.Started, Phase.Paused, Phase.Completed);
            Stopped();
            phase = Phase.Idle;
            source = null;
            position = 0;
            next = null;
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            Require("setDataSource", Phase.Idle);
            source = fd.ReadRange(offset, length);
            phase = Phase.Initialized;
        }

        public void Prepare()
        {
            Require("prepare", Phase.Initialized);
            double? measured = SoundLength.Measure(source);
            if (!measured.HasValue)
            {
                throw new Java.IO.IOException("Prepare failed.: status=0x1");
            }
            length = measured.Value;
            position = 0;
            phase = Phase.Prepared;
        }

        public void Start()
        {
            Require("start", Phase.Prepared, Phase.Started, Phase.Paused, Phase.Completed);
            StartAt(DeviceClock.Seconds);
        }

        private void StartAt(double time)
        {
            if (phase == Phase.Started)
            {
                return;
            }
            if (phase == Phase.Completed)
            {
                position = 0;
            }
            startedAt = time;
            phase = Phase.Started;
            lock (playing)
            {
                playing.Add(this);
            }
            ActivityThread.AddTicker(tick);
        }

        public void Pause()
        {
            Require("pause", Phase.Started, Phase.Paused, Phase.Completed);
            if (phase == Phase.Started)
            {
                position = Math.Min(Position(), length);
                phase = Phase.Paused;
                Stopped();
            }
        }

        public void SeekTo(int msec)
        {
            Require("seekTo", Phase.Prepared, Phase.Started, Phase.Paused, Phase.Completed);
            double target = Math.Max(0, Math.Min(length, msec / 1000.0));
            if (phase == Phase.Started)
            {
                startedAt = DeviceClock.Seconds;
            }
            position = target;
        }

        public void SetVolume(float left, float right)
        {
            Require("setVolume", Phase.Idle, Phase.Initialized, Phase.Prepared, Phase.Started, Phase.Paused, Phase.Completed);
        }

        public void SetNextMediaPlayer(MediaPlayer next)
        {
            if (next != null && next.phase != Phase.Prepared)
            {
                throw new Java.Lang.IllegalStateException("next player is not prepared");
            }
            this.next = next;
        }

        public void SetOnCompletionListener(IOnCompletionListener l)
        {
            completionListener = l;
        }

        public void Release()
        {
            Stopped();
            phase = Phase.Released;
            source = null;
            next = null;
            completionListener = null;
        }

        public override void Dispose()
        {
            if (phase != Phase.Released)
            {
                Release();
            }
        }

        private void Stopped()
        {
            lock (playing)
            {
                playing.Remove(this);
            }
        }

        // On the main looper: a player past its end completes, hands over to its next player at that moment, and tells its listener.
        private static void Tick()
        {
            double now = DeviceClock.Seconds;
            MediaPlayer[] current;
            lock (playing)
            {
                current = playing.ToArray();
            }
            foreach (MediaPlayer player in current)
            {
                if (player.phase != Phase.Started || player.Position() < player.length)
                {
                    continue;
                }
                double endedAt = player.startedAt + player.length - player.position;
                player.Stopped();
                player.position = player.length;
                player.phase = Phase.Completed;
                if (player.next != null && player.next.phase == Phase.Prepared)
                {
                    player.next.StartAt(Math.Min(endedAt, now));
                }
                player.completionListener?.OnCompletion(player);
            }
        }

        public interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }
    }

    // The microphone hears what DeviceSettings.Microphone holds (the phone's --mic), from its start, then silence: a recorder
    // initializes only at that sound's rate and channels, 16-bit. With nothing there it takes any rate the hardware offers and hears silence.
    public class AudioRecord : Java.Lang.Object
    {
        private readonly short[] heard;
        private int position;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            int min = GetMinBufferSize(sampleRateInHz, channelConfig, audioFormat);
            SampleRate = sampleRateInHz;
            ChannelCount = channelConfig == ChannelIn.Stereo ? 2 : 1;
            (short[] samples, int rate, int channels) = DeviceSettings.Microphone;
            bool takes = samples == null || (rate == SampleRate && channels == ChannelCount && audioFormat == Encoding.Pcm16bit);
            State = min > 0 && bufferSizeInBytes >= min && takes ? State.Initialized : State.Uninitialized;
            RecordingState = RecordState.Stopped;
            heard = samples ?? new short[0];
        }

        public int SampleRate { get; private set; }

        public int ChannelCount { get; private set; }

        public State State { get; private set; }

        public RecordState RecordingState { get; private set; }

        // A tenth of a second of samples for the rates audio hardware offers; -2 (ERROR_BAD_VALUE) otherwise.
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat)
        {
            if (sampleRateInHz < 4000 || sampleRateInHz > 48000)
            {
                return -2;
            }
            int channels = channelConfig == ChannelIn.Stereo ? 2 : 1;
            int bytes = audioFormat == Encoding.Pcm8bit ? 1 : 2;
            return sampleRateInHz / 10 * channels * bytes;
        }

        public void StartRecording()
        {
            if (State != State.Initialized)
            {
                throw new Java.Lang.IllegalStateException("startRecording() called on an uninitialized AudioRecord.");
            }
            RecordingState = RecordState.Recording;
        }

        // The next samples of what the microphone hears, silence past its end (-3, ERROR_INVALID_OPERATION, when not recording).
        public int Read(short[] audioData, int offsetInShorts, int sizeInShorts)
        {
            if (RecordingState != RecordState.Recording)
            {
                return -3;
            }
            int count = Math.Min(sizeInShorts, heard.Length - position);
            Array.Copy(heard, position, audioData, offsetInShorts, count);
            Array.Clear(audioData, offsetInShorts + count, sizeInShorts - count);
            position += count;
            return sizeInShorts;
        }

        public void Stop()
        {
            if (State != State.Initialized)
            {
                throw new Java.Lang.IllegalStateException("stop() called on an uninitialized AudioRecord.");
            }
            RecordingState = RecordState.Stopped;
        }

        public void Release()
        {
            RecordingState = RecordState.Stopped;
            State = State.Uninitialized;
        }
    }
}
