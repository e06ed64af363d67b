using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // The photocopier, the TV, play money and drawing: rooms at grid (127..130, 100) of the house data.
    public class MediaTests
    {

        private static int Count(string text, string part)
        {
            return text.Split(part).Length - 1;
        }

        private static string S(int id)
        {
            return RedK47D6Q0EhlUjlpLq.ReadResourceString(id);
        }

        // The copier copies the note it holds once per tap, but not while its sound (2 s) still plays (2 s).
        [Fact]
        public void ANoteInThePhotocopierComesOutTwice()
        {
            DeviceRun run = DeviceRun.StartInRoom(127, 100, "screen tap 500 540 wait 4 tap 500 540 wait 1 screen pace 2.2 tap 500 540 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.DoesNotContain("note.png", screens[1]);
            Assert.Equal(1, Count(screens[2], "ShearSprite note.png "));
            Assert.Equal(2, Count(screens[3], "ShearSprite note.png "));
        }

        [Fact]
        public void ThePrinterPrintsACopyOfItsPage()
        {
            DeviceRun run = DeviceRun.StartInRoom(127, 100, "screen tap 885 590 wait 7 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(1, Count(screens[1], "ShearSprite page.png "));
            Assert.Equal(2, Count(screens[2], "ShearSprite page.png "));
            Assert.Contains("ShearSprite page.png 800 530 50 60", screens[2]);
        }

        // A coin dropped gently on the gumball machine is taken and a gumball rolls out onto the floor. The
        // machine shows its balls at half size, the one waiting to fall hidden (Holders.Gumball).
        [Fact]
        public void ACoinInTheGumballMachineBuysAGumball()
        {
            DeviceRun run = DeviceRun.StartInRoom(130, 100, "screen drag 190 610 120 540 wait 2 screen");
            Assert.Single(run.Screens[0], line => line.StartsWith("ShearSprite gumball.png ") && line.EndsWith(" 10 10"));
            Assert.DoesNotContain(run.LastScreen, line => line.StartsWith("ShearSprite coin.png "));
            Assert.Contains(run.LastScreen, line => line.StartsWith("ShearSprite gumball.png 3"));
        }

        // Five taps enter the PIN; the sixth pays out a copy of the note the machine holds.
        [Fact]
        public void TheAtmPaysOutAfterThePin()
        {
            string taps = string.Concat(Enumerable.Repeat("tap 850 400 wait 0.3 ", 5));
            DeviceRun run = DeviceRun.StartInRoom(130, 100, taps + "screen tap 850 400 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(2, Count(screens[1], "ShearSprite money.png "));
            Assert.Equal(3, Count(screens[2], "ShearSprite money.png "));
        }

        // A tap on the vending machine shakes its product loose: a copy drops into the tray below.
        [Fact]
        public void TheVendingMachineDropsAProductIntoItsTray()
        {
            DeviceRun run = DeviceRun.StartInRoom(130, 100, "screen tap 360 340 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(1, Count(screens[1], "ShearSprite snack.png "));
            Assert.Equal(2, Count(screens[2], "ShearSprite snack.png "));
            Assert.Contains(screens[2].Split('\n'), line => line.StartsWith("ShearSprite snack.png ") && int.Parse(line.Split(' ')[3]) >= 550);
        }

        // The line of the first sprite drawn from pixels (a canvas, a TV frame) in each screen the run printed.
        private static string[] PixelSprites(DeviceRun run, string at)
        {
            return run.Output.Split("--- screen").Skip(1).Select(screen => screen.Split('\n').First(line => line.StartsWith("CCSprite #") && line.EndsWith(at))).ToArray();
        }

        // A chalk stroke dragged across the blackboard is drawn on its canvas (800x500 pixels: twice the board, shown over
        // it), whose pixels go into the play state with the board at the next save.
        [Fact]
        public void AChalkDragOnTheBlackboardIsKeptWithThePlayState()
        {
            DeviceRun run = DeviceRun.StartInRoom(129, 100, "screen drag 300 450 450 500 wait 1 screen pace 15.2 pause wait 1 pace 0.5");
            string[] board = PixelSprites(run, " 200 390 400 250");
            Assert.Equal("CCSprite #0 200 390 400 250", board[0]);
            Assert.NotEqual(board[0], board[1]);
            Match saved = Regex.Match(run.SavedState(), "<key>" + S(14312) + "</key>\\s*<dict>(.*?)</dict>", RegexOptions.Singleline);
            Match pixels = Regex.Match(saved.Groups[1].Value, "<key>" + S(40834) + "</key>\\s*<data>([^<]*)</data>");
            Assert.True(pixels.Success, run.SavedState());
            byte[] data = Convert.FromBase64String(Regex.Replace(pixels.Groups[1].Value, "\\s", ""));
            Assert.Equal(800 * 500 * 4, data.Length);
            Assert.Contains(data, b => b != 0);
        }

        // Switched off, the TV shows nothing of its video; switched on, it shows its frames in turn (24 a second) to the
        // end and starts it again.
        [Fact]
        public void TheTvShowsTheFramesOfItsVideoInTurnWhenOn()
        {
            DeviceRun run = DeviceRun.StartInRoom(128, 100, "pace 0.2 screen tap 480 440 wait 0.1 pace 0.2 screen pace 0.1 screen pace 0.3");
            string[] tv = PixelSprites(run, " 400 380 160 120");
            Assert.Equal("CCSprite #0 400 380 160 120", tv[0]);
            Assert.NotEqual(tv[0], tv[1]);
            Assert.NotEqual(tv[1], tv[2]);
            Assert.Contains(S(13096), run.Log);
        }

        // Ten seconds of a 16-bit PCM WAV file: a sine of `hz` on each channel.
        private static string Wav(int rate, int channels, int hz)
        {
            string path = Path.Combine(DeviceRun.NewDataDir(), "mic.wav");
            int count = rate * 10 * channels;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + count * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)channels);
                writer.Write(rate);
                writer.Write(rate * channels * 2);
                writer.Write((short)(channels * 2));
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count * 2);
                for (int i = 0; i < count; i++)
                {
                    writer.Write((short)(8000 * Math.Sin(2 * Math.PI * hz * (i / channels) / rate)));
                }
            }
            return path;
        }

        // The oscilloscope traces what the microphone hears: silence here, so the same flat line at each refresh
        // (without the microphone it draws random noise); the sound of the phone's --mic, a trace of its own, the
        // recorder taking the file's rate and channels.
        [Fact]
        public void TheOscilloscopeTracesTheMicrophone()
        {
            DeviceRun run = DeviceRun.StartInRoom(129, 100, "screen wait 0.5 screen");
            string[] trace = PixelSprites(run, " 69 57");
            Assert.DoesNotContain("#0 ", trace[0]);
            Assert.Equal(trace[0], trace[1]);
            Assert.Contains("Passed params: 8000", run.Log);

            DeviceRun tone = DeviceRun.StartInRoom(129, 100, "screen", null, "--mic", Wav(8000, 1, 440));
            DeviceRun stereo = DeviceRun.StartInRoom(129, 100, "screen", null, "--mic", Wav(11025, 2, 150));
            Assert.Contains("Passed params: 11025 ; Pcm16bit ; Stereo", stereo.Log);
            Assert.DoesNotContain("Passed params: 22050", stereo.Log);
            Assert.Equal(3, new[] { trace[0], PixelSprites(tone, " 69 57")[0], PixelSprites(stereo, " 69 57")[0] }.Distinct().Count());
        }

        // The concert hall's (131,100) microphone records an announcement when tapped (Record_announcement).
        [Fact]
        public void TheMicrophoneRecordsWhenTapped()
        {
            DeviceRun run = DeviceRun.StartInRoom(131, 100, "screen tap 500 540 wait 1 screen");
            Assert.Contains("ShearSprite microphone.png 480 440 40 200", run.Screens[0]);
            Assert.Contains("ShearSprite microphone_on.png 480 440 40 200", run.LastScreen);
        }
    }
}
