using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Drag and drop, taps, doors, and objects held, worn and seated (issue 12). The hall (101,100) has
    // a table with a cup and a shelf with two stacked plates; the kitchen (102,100) a girl with hands
    // and head, a chair, a hat and a mug; the bedroom (101,101) a door to the balcony (102,101).
    // A device drag moves in ten even steps, so a long one is a throw (no drop interactions): things
    // are taken near their goal first and then put down with a short drag.
    public class PlayTests
    {
        // The rectangle of the first sprite of this image and size: x, y, w, h.
        private static int[] Rect(DeviceRun run, string image, int w, int h)
        {
            string line = run.LastScreen.FirstOrDefault(l => l.StartsWith("ShearSprite " + image + " ") && l.EndsWith(" " + w + " " + h));
            Assert.True(line != null, image + " not on the screen:\n" + run.Output);
            return line.Split(' ').Skip(2).Select(int.Parse).ToArray();
        }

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
        public void TheHatGoesOnThePerson()
        {
            DeviceRun run = DeviceRun.StartInRoom(102, 100, "drag 440 620 400 500 wait 1 drag 400 500 345 460 wait 2 screen");
            int[] girl = Rect(run, "girl.png", 90, 220);
            int[] hat = Rect(run, "hat.png", 60, 40);
            Assert.True(hat[0] >= girl[0] - 10 && hat[0] + hat[2] <= girl[0] + girl[2] + 10, run.Output);
            Assert.True(hat[1] >= girl[1] - 20 && hat[1] + hat[3] <= girl[1] + girl[3], run.Output);
        }

        [Fact]
        public void APersonDroppedOnTheChairSitsOnItsSeat()
        {
            DeviceRun run = DeviceRun.StartInRoom(102, 100, "drag 345 500 235 470 wait 2 screen");
            Assert.Contains("ShearSprite girl.png 185 440 90 220", run.LastScreen);
        }

        [Fact]
        public void AThingDroppedOnAHandIsHeldThereAndGoesWhereThePersonGoes()
        {
            DeviceRun held = DeviceRun.StartInRoom(102, 100, "drag 840 615 500 615 wait 1 drag 500 615 330 600 wait 2 screen");
            Assert.Contains("ShearSprite cup.png 290 505 40 50", held.LastScreen);

            DeviceRun moved = DeviceRun.StartInRoom(102, 100, "drag 840 615 500 615 wait 1 drag 500 615 330 600 wait 1 drag 345 620 445 620 wait 2 screen");
            int[] girl = Rect(moved, "girl.png", 90, 220);
            int[] cup = Rect(moved, "cup.png", 40, 50);
            Assert.NotEqual(300, girl[0]);
            Assert.Equal(girl[0] - 10, cup[0]);
            Assert.Equal(girl[1] + 85, cup[1]);
        }

        [Fact]
        public void TappingAClosedDoorOpensItAndShowsTheWayItHid()
        {
            DeviceRun run = DeviceRun.StartInRoom(101, 101, "tap 940 490 wait 2 screen tap 940 490 wait 2 screen");
            string[] first = run.Output.Split("--- screen")[1].Split('\n').Select(l => l.Trim()).ToArray();
            Assert.Contains("ShearSprite room_bedroom.png 0 0 1024 768", first);
            Assert.Contains("ShearSprite room_balcony.png 0 0 1024 768", run.LastScreen);
        }
    }
}
