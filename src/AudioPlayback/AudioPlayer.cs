using Android.Media;
using System;

namespace AudioPlayback
{
    class AudioPlayer : IDisposable
    {
        QnIJHXHyM8V8VdFR2IR.AudioPlayerBase player;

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
        
        public static AudioPlayer Create(string path, int loopCount)
        {
            return Create(path, loopCount > 1);
        }
        
        public static AudioPlayer Create(string path, bool looping = true)
        {
            var audioPlayer = new AudioPlayer();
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
        
        public void Dispose()
        {
            player.Dispose();
        }
    }
}
