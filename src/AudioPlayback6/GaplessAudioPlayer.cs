/*
 * Loops one audio source without gaps by rotating three Android MediaPlayer instances, built from
 * either an asset file descriptor or a raw resource id. StartAssetPlayback or LoadResource stops
 * earlier playback, builds all three players, chains 0 to 1 to 2 and starts player 0. Each time a
 * player finishes, OnCompletion moves currentIndex to its successor and rebuilds the player after
 * that from the stored source, so the chain never runs out. Pause, resume, seek, position and
 * duration act on the player at currentIndex, and volume is kept in a field so rebuilt players
 * inherit it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Media;
using AppUtilities;
using Microsoft.AppCenter.Crashes;
using System;

namespace AudioPlayback6
{
    internal class GaplessAudioPlayer : Java.Lang.Object, MediaPlayer.IOnCompletionListener
    {
        public GaplessAudioPlayer(Context context)
        {
            this.context = context;
            volume = 1f;
        }

        public void StartAssetPlayback(AssetFileDescriptor descriptor)
        {
            // The descriptor is kept because OnCompletion rebuilds players from it for as long as
            // playback loops.
            assetDescriptor = descriptor;
            sourceType = GaplessAudioPlayer.SourceFile;
            Stop();
            for (int i = 0; i < players.Length; i ++)
            {
                players[i] = new MediaPlayer();
                players[i].SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                players[i].Prepare();
                players[i].SetOnCompletionListener(this);
                players[i].SetVolume(volume, volume);
            }
            // Only 0 to 1 to 2 is chained here; the link from 2 back to 0 appears once player 1
            // finishes and OnCompletion rebuilds slot 0 after slot 2.
            players[0].SetNextMediaPlayer(players[1]);
            players[1].SetNextMediaPlayer(players[2]);
            players[0].Start();
            currentIndex = 0;
            state = GaplessAudioPlayer.StatePlaying;
        }

        public void LoadResource(int resourceId)
        {
            this.resourceId = resourceId;
            sourceType = GaplessAudioPlayer.SourceResource;
            Stop();
            for (int i = 0; i < players.Length; i ++)
            {
                // MediaPlayer.Create returns an already prepared player, so no Prepare call is
                // needed, unlike the asset path.
                players[i] = MediaPlayer.Create(context, resourceId);
                players[i].SetOnCompletionListener(this);
                players[i].SetVolume(volume, volume);
            }
            players[0].SetNextMediaPlayer(players[1]);
            players[1].SetNextMediaPlayer(players[2]);
            players[0].Start();
            currentIndex = 0;
            state = GaplessAudioPlayer.StatePlaying;
        }

        public void Resume()
        {
            // Calling this while stopped or playing does nothing.
            if (state != GaplessAudioPlayer.StatePaused)
            {
                return;
            }
            players[currentIndex].Start();
            state = GaplessAudioPlayer.StatePlaying;
        }

        public void Pause2()
        {
            if (state != GaplessAudioPlayer.StatePlaying)
            {
                return;
            }
            try
            {
                players[currentIndex].Pause();
            }
            catch (global::System.Exception ex)
            {
                AppHelper.InitLogging(ex.ToString());
            }
            // The paused state is set even when Pause threw, so a later Resume still calls Start.
            state = GaplessAudioPlayer.StatePaused;
        }

        public int GetPlaybackState()
        {
            return state;
        }

        public void Stop()
        {
            for (int i = 0; i < players.Length; i ++)
            {
                if (players[i] != null)
                {
                    try
                    {
                        players[i].Release();
                    }
                    catch (global::System.Exception ex)
                    {
                        AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32264));
                        Crashes.TrackError(ex, null, Array.Empty<ErrorAttachmentLog>());
                    }
                    // Each slot is nulled even if Release threw, and the state becomes stopped in
                    // every case.
                    players[i] = null;
                }
            }
            state = GaplessAudioPlayer.StateStopped;
        }

        /// <summary>
        /// The stored volume reaches players created later, but only players playing now get it
        /// immediately; a waiting player keeps its old level until OnCompletion reapplies the
        /// stored value.
        /// </summary>
        public void SetVolume2(float volume)
        {
            this.volume = volume;
            for (int i = 0; i < players.Length; i ++)
            {
                if (players[i] != null)
                {
                    if (players[i].IsPlaying)
                    {
                        players[i].SetVolume(volume, volume);
                    }
                }
            }
        }

        public float GetDuration()
        {
            // Duration and CurrentPosition are in milliseconds, so 2500 becomes 2.5 seconds.
            return players[currentIndex].Duration / 1000f;
        }

        public float GetPosition()
        {
            return players[currentIndex].CurrentPosition / 1000f;
        }

        public void SeekTo2(float seconds)
        {
            // Truncates to whole milliseconds: 1.2345 seconds seeks to 1234.
            players[currentIndex].SeekTo((int)(seconds * 1000f));
        }

        public void OnCompletion(MediaPlayer player)
        {
            int current = 0;
            int next = 0;
            if (pendingError != null)
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32294) + pendingError);
            }
            // When slot i ends, the chain has already started slot i+1, so current is i+1 and next
            // is i+2 modulo 3; for example, when slot 1 ends, slot 2 plays and slot 0, which ended
            // earlier, is released and rebuilt.
            if (player == players[0])
            {
                current = 1;
                next = 2;
            }
            else
            {
                if (player == players[1])
                {
                    current = 2;
                    next = 0;
                }
                else
                {
                    if (player == players[2])
                    {
                        current = 0;
                        next = 1;
                    }
                }
            }
            currentIndex = current;
            // Failures here are logged and reported rather than thrown out of the callback, which
            // can leave current without a chained successor.
            try
            {
                if (players[next] != null)
                {
                    players[next].Release();
                }
                players[next] = null;
                if (sourceType == GaplessAudioPlayer.SourceFile)
                {
                    players[next] = new MediaPlayer();
                    players[next].SetDataSource(assetDescriptor.FileDescriptor, assetDescriptor.StartOffset, assetDescriptor.Length);
                    players[next].Prepare();
                }
                else
                {
                    players[next] = MediaPlayer.Create(context, resourceId);
                }
                players[next].SetOnCompletionListener(this);
                players[next].SetVolume(volume, volume);
                // Chaining must follow the rebuild so current hands off to the fresh player.
                players[current].SetNextMediaPlayer(players[next]);
                players[current].SetVolume(volume, volume);
            }
            catch (global::System.Exception ex)
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32332));
                Crashes.TrackError(ex, null, Array.Empty<ErrorAttachmentLog>());
            }
        }

        public static int SourceFile = 1;

        public static int SourceResource = 2;

        public static int StatePlaying = 1;

        public static int StatePaused = 2;

        public static int StateStopped = 3;

        private Context context;

        private AssetFileDescriptor assetDescriptor;

        private int resourceId;

        /// <summary>
        /// Its text is logged at each completion while set; nothing here clears it.
        /// </summary>
        public string pendingError;

        private int state = GaplessAudioPlayer.StateStopped;

        private int sourceType;

        /// <summary>
        /// Stays -1 until playback first starts.
        /// </summary>
        private int currentIndex = -1;

        private MediaPlayer[] players = new MediaPlayer[3];

        private float volume;
    }
}
