using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Media;
using AppUtilities;
using Audio;
using AudioPlayback2;
using Nb4W4rDicAHvwKk6dq7;

namespace LegacyAudio
{
    // The music/long-sound player of Audio.SoundEffect2 on Android 4.2 and older (API 17 and
    // lower): one MediaPlayer on the asset, started again when it completes, so the sound loops
    // until stopped like the gapless player used on newer systems. A file that cannot be opened
    // plays the silence asset instead.
    internal class LegacyAudioPlayer : Java.Lang.Object, IAudioPlayer, MediaPlayer.IOnCompletionListener
    {
        private readonly SoundEffect2 owner;
        private MediaPlayer player;
        private Action<SoundEffect2> readyCallback;
        private bool loadFailed;
        private bool started;
        private bool stopped;
        private float volume;
        private float numberOfLoops;
        private bool enableRate;

        public LegacyAudioPlayer(SoundEffect2 owner)
        {
            this.owner = owner;
            volume = 1f;
        }

        public Action<SoundEffect2> readyListener
        {
            set
            {
                if (IsPlaying)
                {
                    value(owner);
                    return;
                }
                readyCallback = value;
            }
        }

        public float Volume
        {
            get
            {
                return volume;
            }
            set
            {
                volume = value < 0f ? 0f : value;
                if (player != null)
                {
                    player.SetVolume(volume, volume);
                }
            }
        }

        public float NumberOfLoops
        {
            get { return numberOfLoops; }
            set { numberOfLoops = value; }
        }

        public bool EnableRate
        {
            get { return enableRate; }
            set { enableRate = value; }
        }

        public bool IsPlaying
        {
            get { return player != null && player.IsPlaying; }
        }

        public void LoadFile(string path)
        {
            string fileName = Path.GetFileNameWithoutExtension(path) + RedK47D6Q0EhlUjlpLq.ReadResourceString(32220);
            AppHelper.InitLogging("LegacyAudioPlayer loading " + fileName);
            Release();
            loadFailed = false;
            started = false;
            player = Open(RedK47D6Q0EhlUjlpLq.ReadResourceString(32232) + fileName);
            if (player == null)
            {
                AppHelper.InitLogging("LegacyAudioPlayer cannot play " + fileName);
                loadFailed = true;
                player = Open(RedK47D6Q0EhlUjlpLq.ReadResourceString(39532));
            }
        }

        public float CurrentTime
        {
            get
            {
                if (loadFailed || player == null)
                {
                    return 0f;
                }
                return player.CurrentPosition / 1000f;
            }
            set
            {
                if (loadFailed || player == null)
                {
                    return;
                }
                player.SeekTo((int)(value * 1000f));
            }
        }

        // Length in seconds (1 when the file could not be loaded).
        public float Duration
        {
            get
            {
                if (loadFailed || player == null)
                {
                    return 1f;
                }
                return player.Duration / 1000f;
            }
        }

        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }
            stopped = false;
            if (player != null)
            {
                player.SetVolume(volume, volume);
                player.Start();
                started = true;
            }
            if (readyCallback != null)
            {
                readyCallback(owner);
            }
            readyCallback = null;
        }

        public void Stop()
        {
            stopped = true;
            if (player != null && started)
            {
                player.Pause();
            }
        }

        public void Release()
        {
            if (player != null)
            {
                player.Release();
                player = null;
            }
            started = false;
        }

        public void OnCompletion(MediaPlayer mp)
        {
            if (mp == player && !stopped)
            {
                mp.Start();
            }
        }

        private MediaPlayer Open(string assetPath)
        {
            AssetFileDescriptor descriptor = null;
            MediaPlayer opened = new MediaPlayer();
            try
            {
                descriptor = Application.Context.Assets.OpenFd(assetPath);
                opened.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                opened.Prepare();
                opened.SetOnCompletionListener(this);
                return opened;
            }
            catch (Exception e)
            {
                AppHelper.InitLogging(e.Message);
                opened.Release();
                return null;
            }
            finally
            {
                if (descriptor != null)
                {
                    descriptor.Close();
                }
            }
        }
    }
}
