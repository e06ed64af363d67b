using Xunit;

namespace BriroVia.Tests
{
    // Drag and drop, and a person seated (issue 12). The hall (101,100) has a table with a cup and a
    // shelf with two stacked plates; the kitchen (102,100) a girl and a chair.
    // A device drag moves in ten even steps, so a long one is a throw (no drop interactions): things
    // are taken near their goal first and then put down with a short drag.
    public class PlayTests
    {
        [Fact]
        public void ACupDroppedOverTheFloorFallsThereAndDroppedOnTheTableStaysOnIt()
        {
            DeviceRun floor = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 500 460 300 560 wait 2 screen");
            Assert.Contains("ShearSprite cup.png 280 590 40 50", floor.LastScreen);

            DeviceRun table = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 500 460 300 560 wait 1 drag 300 600 420 470 wait 2 screen");
            Assert.Contains("ShearSprite cup.png 400 438 40 50", table.LastScreen);
        }

        [Fact]
        public void APlateTakenOffTheStackGoesBackOnTopOfIt()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 770 356 600 600 wait 1 screen drag 600 637 770 420 wait 2 screen");
            Assert.Contains("ShearSprite plate.png 570 629 60 16", run.Output.Split("--- screen")[1]);
            Assert.Contains("ShearSprite plate.png 740 368 60 16", run.LastScreen);
            Assert.Contains("ShearSprite plate.png 740 352 60 16", run.LastScreen);
        }

        [Fact]
        public void APersonDroppedOnTheChairSitsOnItsSeat()
        {
            DeviceRun run = DeviceRun.StartInRoom(102, 100, "drag 345 500 235 470 wait 2 screen");
            Assert.Contains("ShearSprite girl.png 185 440 90 220", run.LastScreen);
        }
    }
}
