using System.Linq;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // The start: the launcher activity, the title screen and its buttons.
    public class StartTests
    {
        private static bool Shows(DeviceRun run, int imageId)
        {
            string image = RedK47D6Q0EhlUjlpLq.ReadResourceString(imageId);
            return run.LastScreen.Any(line => line.Split(' ')[1] == image);
        }

        [Fact]
        public void TheProgramStartsOnTheTitleScreen()
        {
            DeviceRun run = DeviceRun.Start("wait 2 screen");
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.True(Shows(run, 8682), run.Output);
            Assert.True(Shows(run, 8504), run.Output);
            Assert.True(Shows(run, 8528), run.Output);
            Assert.True(Shows(run, 8720), run.Output);
        }

        [Fact]
        public void PlayShowsTheStartRoomFullScreenWithItsObjects()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen");
            Assert.Contains("ShearSprite room_hall.png 0 0 1024 768", run.LastScreen);
            Assert.Contains(run.LastScreen, line => line.StartsWith("ShearSprite table.png "));
            Assert.Contains(run.LastScreen, line => line.StartsWith("ShearSprite cup.png "));
            Assert.False(Shows(run, 8720), run.Output);
        }

        [Fact]
        public void BackOnARoomReturnsToTheTitle()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 back wait 2 screen");
            Assert.True(Shows(run, 8720), run.Output);
            Assert.DoesNotContain("ShearSprite room_hall.png 0 0 1024 768", run.LastScreen);
        }

        [Fact]
        public void GoingToTheBackgroundAndBackShowsTheTitleAgain()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 pause wait 1 resume wait 2 screen");
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.True(Shows(run, 8720), run.Output);
        }

        [Fact]
        public void HoldingTheParentGateOpensItAndAShortPressCancels()
        {
            DeviceRun held = DeviceRun.Start("wait 2 hold 974 50 2.2 wait 0.5 dialog");
            Assert.Contains("dialog \"", held.Output);
            DeviceRun pressed = DeviceRun.Start("wait 2 hold 974 50 0.3 wait 1 dialog");
            Assert.Contains("no dialog", pressed.Output);
        }
    }
}
