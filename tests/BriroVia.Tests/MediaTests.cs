using System.IO;
using System.Linq;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // The photocopier, the TV, play money and drawing (issue 24): rooms at grid (183..186, 100) of the house data.
    public class MediaTests
    {
        private static string Log(DeviceRun run)
        {
            string path = Path.Combine(run.DataDir, "cache", "log.txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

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
            DeviceRun run = DeviceRun.StartInRoom(183, 100, "screen tap 500 540 wait 4 tap 500 540 wait 1 screen pace 2.2 tap 500 540 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.DoesNotContain("note.png", screens[1]);
            Assert.Equal(1, Count(screens[2], "ShearSprite note.png "));
            Assert.Equal(2, Count(screens[3], "ShearSprite note.png "));
        }

        [Fact]
        public void ThePrinterPrintsACopyOfItsPage()
        {
            DeviceRun run = DeviceRun.StartInRoom(183, 100, "screen tap 885 590 wait 7 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(1, Count(screens[1], "ShearSprite page.png "));
            Assert.Equal(2, Count(screens[2], "ShearSprite page.png "));
            Assert.Contains("ShearSprite page.png 800 530 50 60", screens[2]);
        }

        [Fact]
        public void MoneyPaidAtTheTillIsTaken()
        {
            DeviceRun run = DeviceRun.StartInRoom(186, 100, "drag 230 615 580 520 wait 3 pace 0.3 screen");
            Assert.DoesNotContain(run.LastScreen, line => line.StartsWith("ShearSprite money.png 5"));
            Assert.Equal(1, run.LastScreen.Count(line => line.StartsWith("ShearSprite money.png ")));
            Assert.True(File.Exists(Path.Combine(run.DataDir, "cache", S(21856) + ".estcb.ocby")), Log(run));
        }

        // A coin dropped gently on the gumball machine is taken and a gumball rolls out onto the floor.
        [Fact]
        public void ACoinInTheGumballMachineBuysAGumball()
        {
            DeviceRun run = DeviceRun.StartInRoom(186, 100, "drag 190 610 120 540 wait 2 screen");
            Assert.DoesNotContain(run.LastScreen, line => line.StartsWith("ShearSprite coin.png "));
            Assert.Contains(run.LastScreen, line => line.StartsWith("ShearSprite gumball.png 3"));
        }

        // Five taps enter the PIN; the sixth pays out a copy of the note the machine holds.
        [Fact]
        public void TheAtmPaysOutAfterThePin()
        {
            string taps = string.Concat(Enumerable.Repeat("tap 850 400 wait 0.3 ", 5));
            DeviceRun run = DeviceRun.StartInRoom(186, 100, taps + "screen tap 850 400 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(2, Count(screens[1], "ShearSprite money.png "));
            Assert.Equal(3, Count(screens[2], "ShearSprite money.png "));
        }

        // A tap on the vending machine shakes its product loose: a copy drops into the tray below.
        [Fact]
        public void TheVendingMachineDropsAProductIntoItsTray()
        {
            DeviceRun run = DeviceRun.StartInRoom(186, 100, "screen tap 360 340 wait 4 screen");
            string[] screens = run.Output.Split("--- screen");
            Assert.Equal(1, Count(screens[1], "ShearSprite snack.png "));
            Assert.Equal(2, Count(screens[2], "ShearSprite snack.png "));
            Assert.Contains(screens[2].Split('\n'), line => line.StartsWith("ShearSprite snack.png ") && int.Parse(line.Split(' ')[3]) >= 550);
        }

        // Switched on, the TV decodes its video frame after frame (24 a second) to the end and starts it again;
        // switched off it stays on its first frame.
        [Fact]
        public void TheTvShowsTheFramesOfItsVideoInTurnWhenOn()
        {
            DeviceRun on = DeviceRun.StartInRoom(184, 100, "tap 480 440 wait 0.1 pace 0.5");
            Assert.True(on.ExitCode == 0, on.Errors);
            Assert.Contains(S(13096), Log(on));
            Assert.True(Count(Log(on), S(12956)) >= 2, Log(on));
            DeviceRun off = DeviceRun.StartInRoom(184, 100, "pace 0.5");
            Assert.Equal(1, Count(Log(off), S(12956)));
            Assert.DoesNotContain(S(13096), Log(off));
        }
    }
}
