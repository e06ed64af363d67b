/*
 * Contract that SoundEffect2 forwards to, covering volume, loop, rate and time properties, a
 * write-only ready callback, and the load, play, stop and release steps.
 */
using System;
using CocosSharp;
using Audio;
using BriroVia;

namespace AudioPlayback2
{
    internal interface IAudioPlayer
    {
        float Volume { get; set; }
        float NumberOfLoops { get; set; }
        bool EnableRate { get; set; }
        Action<SoundEffect2> readyListener { set; }
        bool IsPlaying { get; }

        void LoadFile(string path);

        float CurrentTime { get; set; }
        float Duration { get; }

        void Play();

        void Stop();

        void Release();
    }
}
