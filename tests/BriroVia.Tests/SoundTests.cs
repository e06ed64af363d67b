using System;
using System.IO;
using System.IO.Compression;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // Sound effects and music: the music rooms at grid (124,100) and (125,100) of the house data.
    public class SoundTests
    {
        private const string Room = "tap 340 600 wait 1 pace 0.3";

        // Length in seconds of a decoded sound cache (CacheDir/<name>.ocby: gzip of rate, byte length, channels, 16-bit PCM).
        private static double CachedLength(DeviceRun run, string name)
        {
            string path = Path.Combine(run.DataDir, "cache", name + ".ocby");
            Assert.True(File.Exists(path), name + " was not decoded into the cache:\n" + run.Log);
            using (BinaryReader reader = new BinaryReader(new GZipStream(File.OpenRead(path), CompressionMode.Decompress)))
            {
                int rate = reader.ReadInt32();
                int length = reader.ReadInt32();
                int channels = reader.ReadByte();
                Assert.Equal(length, reader.ReadBytes(length + 1).Length);
                return length / (2.0 * channels * rate);
            }
        }

        // Length in seconds of a sound asset of the app (an Ogg Vorbis file).
        private static double AssetLength(string name)
        {
            using (NVorbis.VorbisReader reader = new NVorbis.VorbisReader(Path.Combine(AppContext.BaseDirectory, "Assets", "Sound", "android", name)))
            {
                return reader.TotalTime.TotalSeconds;
            }
        }


        private static string S(int id)
        {
            return RedK47D6Q0EhlUjlpLq.ReadResourceString(id);
        }

        [Fact]
        public void TappingAnObjectWithASoundDecodesAndPlaysIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(124, 100, Room);
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Equal(AssetLength("bell.estcb"), CachedLength(run, "bell.estcb"), 2);
            Assert.Contains(S(41762) + "bell.estcb", run.Log);
        }

        // The alarm shakes when tapped unless its sound is still playing: it plays for the sound file's length (2.5 s).
        [Fact]
        public void AnObjectsSoundPlaysForTheFilesLength()
        {
            const string Shaking = "ShearSprite alarm.png 113 573 75 75";
            const string Still = "ShearSprite alarm.png 120 580 60 60";
            DeviceRun run = DeviceRun.StartInRoom(124, 100, "tap 150 610 wait 0.5 screen wait 5 tap 150 610 wait 0.5 screen pace 2.7 tap 150 610 wait 0.5 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Contains(Shaking, screens[1]);
            Assert.Contains(Still, screens[2]);
            Assert.Contains(Shaking, screens[3]);
            Assert.Equal(2.5, AssetLength("alarm.estcb"), 2);
        }

        [Fact]
        public void MovingToAnotherRoomSwitchesTheBackgroundMusic()
        {
            DeviceRun run = DeviceRun.StartInRoom(124, 100, "pace 1 tap 940 490 wait 3 pace 0.5 screen");
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains(run.LastScreen, line => line.StartsWith("ShearSprite speaker.png "));
            string log = run.Log;
            int first = log.IndexOf(S(41762) + "music_a.estcb", StringComparison.Ordinal);
            int second = log.IndexOf(S(41762) + "music_b.estcb", StringComparison.Ordinal);
            int firstEnded = log.IndexOf(S(41972) + "music_a.estcb", StringComparison.Ordinal);
            Assert.True(first >= 0 && second > first, log);
            Assert.True(firstEnded > first, "the first room's music did not stop:\n" + log);
            Assert.DoesNotContain(S(41972) + "music_b.estcb", log);
            Assert.Equal(AssetLength("music_b.estcb"), CachedLength(run, "music_b.estcb"), 2);
        }

        // A tapped door plays its open sound; a dropped object its drop sound.
        [Fact]
        public void DoorsAndDropsPlayTheirSounds()
        {
            DeviceRun door = DeviceRun.StartInRoom(125, 100, "tap 80 490 wait 0.5 pace 0.3");
            Assert.Equal(AssetLength("door_open.estcb"), CachedLength(door, "door_open.estcb"), 2);
            DeviceRun drop = DeviceRun.StartInRoom(124, 100, "drag 340 600 200 600 wait 1 pace 0.3");
            Assert.Equal(AssetLength("thud.estcb"), CachedLength(drop, "thud.estcb"), 2);
        }

        // Room music of 100 kB or more streams through the gapless MediaPlayer chain instead of being decoded.
        [Fact]
        public void LongRoomMusicStreamsThroughTheGaplessPlayer()
        {
            DeviceRun run = DeviceRun.StartInRoom(131, 100, "wait 1 pace 0.3");
            Assert.True(run.ExitCode == 0, run.Errors);
            string log = run.Log;
            Assert.Contains(S(39292) + "music_long.ogg", log);
            Assert.DoesNotContain(S(39468), log);
            Assert.DoesNotContain("Handled error", run.Errors + run.Output);
            Assert.False(File.Exists(Path.Combine(run.DataDir, "cache", "music_long.estcb.ocby")));
        }
    }
}
