using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Drag and drop, and a person seated. The hall (101,100) has a table with a cup and a
    // shelf with two stacked plates; the kitchen (102,100) a girl and a chair.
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
        public void APersonDroppedOnTheChairSitsOnItsSeat()
        {
            DeviceRun run = DeviceRun.StartInRoom(102, 100, "drag 345 500 235 470 wait 2 screen");
            Assert.Contains("ShearSprite girl.png 185 440 90 220", run.LastScreen);
        }

        // Drag variants. The playground (117,100) swing hangs from its top (on_rails): dragged,
        // it turns about its top toward the finger, and let go it swings from there to the other side.
        [Fact]
        public void TheSwingTurnsAboutItsTopTowardTheFingerAndSwingsOn()
        {
            DeviceRun run = DeviceRun.StartInRoom(117, 100, "drag 170 450 260 440 wait 0.1 screen wait 1 screen");
            int[] dragged = DeviceRun.Box(run.Screens[0], "swing.png");
            Assert.InRange(dragged[2], 150, 260);
            Assert.InRange(dragged[1], 75, 100);
            Assert.True(dragged[0] > 110, run.Output);
            Assert.True(DeviceRun.Box(run.LastScreen, "swing.png")[0] < 60, run.Output);
        }

        // The bathroom (107,100) shower curtain is hinged on its left side: its right edge follows the finger
        // and it keeps its place.
        [Fact]
        public void TheShowerCurtainFoldsToItsHingedSide()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "drag 590 300 450 300 wait 1 screen");
            Assert.Contains("ShearSprite shower_curtain.png 380 100 100 380", run.LastScreen);
        }

        // The living room (103,100): the toy car stops at its bound (maxX 400), the train pulls its linked
        // carriage as far as it goes and pushes the ball it runs into.
        [Fact]
        public void AToyStopsAtItsBoundAndTheTrainPullsItsCarriageAndPushesTheBall()
        {
            DeviceRun run = DeviceRun.StartInRoom(103, 100, "drag 140 615 700 560 wait 1 drag 560 605 820 660 screen");
            Assert.Equal(400, Rect(run, "toy_car.png", 80, 50)[0]);
            Assert.Equal(630 + 260, Rect(run, "train_carriage.png", 100, 60)[0]);
            Assert.True(DeviceRun.Box(run.LastScreen, "beach_ball.png")[0] > 860, run.Output);
        }

        // Doors. The kitchen's (102,100) two wall cupboard flaps (style horizontal) are paired:
        // opening one closes the other, so the jar behind the first can no more be taken.
        [Fact]
        public void OpeningOneCupboardFlapClosesThePairedOne()
        {
            DeviceRun open = DeviceRun.StartInRoom(102, 100, "tap 630 210 wait 1 drag 630 240 400 500 wait 1 screen");
            Assert.DoesNotContain("ShearSprite spice_jar.png 610 200 40 60", open.LastScreen);

            DeviceRun closed = DeviceRun.StartInRoom(102, 100, "tap 630 210 wait 1 tap 770 210 wait 1 drag 630 240 400 500 wait 1 screen");
            Assert.Contains("ShearSprite spice_jar.png 610 200 40 60", closed.LastScreen);
        }

        // The bedroom's (112,100) wardrobe doors are linked: the left one opens the right one too, and the
        // dress behind the right one can be taken out.
        [Fact]
        public void TheWardrobeDoorsOpenTogether()
        {
            DeviceRun run = DeviceRun.StartInRoom(112, 100, "tap 910 450 wait 1 drag 989 455 700 600 wait 1 screen");
            Assert.True(DeviceRun.Box(run.LastScreen, "dress.png")[0] < 900, run.Output);
        }

        // The shop's (110,100) door sweeps open; open, it lets the tap through (style toggle) to the way out,
        // which leads to the room on its right, the food court.
        [Fact]
        public void TheShopDoorSweepsOpenOntoTheWayOut()
        {
            DeviceRun run = DeviceRun.StartInRoom(110, 100, "tap 940 450 wait 1 tap 940 450 wait 2 screen");
            Assert.Contains("ShearSprite ia_room_foodcourt.png 0 0 1024 768", run.LastScreen);
        }

        // Holders: a part named after a layout of Holders lays out what it holds. The hospital bed
        // (121,100) lays its patient on it at 0.8; the playroom (106,100) trolley draws its blocks front to back.
        [Fact]
        public void TheHospitalBedAndTheTrolleyLayOutWhatTheyHold()
        {
            DeviceRun bed = DeviceRun.StartInRoom(121, 100, "screen");
            Assert.Contains("ShearSprite patient.png 400 492 72 176", bed.LastScreen);

            List<string> images = DeviceRun.StartInRoom(106, 100, "screen").LastScreen.Select(l => l.Split(' ')[1]).ToList();
            Assert.True(images.IndexOf("toy_block_b.png") < images.IndexOf("trolley.png") && images.IndexOf("trolley.png") < images.IndexOf("toy_block_a.png"), string.Join("\n", images));
        }

        // The canteen cart (120,100) holds a double cone, a stack of cups and one of trays; each, taken from
        // the cart, lays out what it holds (Holders.Cone, Cupstack, Traystack): scoops 13 px apart, cups 4 px,
        // trays 7 px.
        [Fact]
        public void AStackTakenFromTheCartLaysOutWhatItHolds()
        {
            DeviceRun run = DeviceRun.StartInRoom(120, 100, "drag 680 510 200 600 wait 1 drag 785 510 400 600 wait 1 drag 910 506 620 620 wait 1 screen");
            foreach (var stack in new[] { ("ia_ic_ball.png", 13), ("stack_cup.png", 4), ("stack_tray.png", 7) })
            {
                List<int> ys = run.LastScreen.Where(l => l.Split(' ')[1] == stack.Item1).Select(l => int.Parse(l.Split(' ')[3])).ToList();
                Assert.Equal(2, ys.Count);
                Assert.Equal(stack.Item2, Math.Abs(ys[0] - ys[1]));
            }
        }

        // Restocking: the school's (116,100) pencil pot keeps its pencil (keep). At the start it
        // shows the one pencil it holds; taken out and left, the pencil is back in the pot once the room is
        // shown again after more than 30 s. The school bag shows what it holds at 0.68 (Holders.Schoolbag).
        [Fact]
        public void ThePencilPotGetsItsPencilBackWhenTheRoomIsShownAgainLater()
        {
            DeviceRun run = DeviceRun.StartInRoom(116, 100, "screen drag 625 590 300 560 wait 1 screen tap 10 300 wait 2 pace 31 tap 990 300 wait 2 screen");
            Assert.Single(run.Screens[0], l => l.Split(' ')[1] == "pencil.png");
            Assert.Contains("ShearSprite pencil.png 620 560 10 60", run.Screens[0]);
            Assert.Contains("ShearSprite school_book.png 723 580 54 41", run.Screens[0]);
            Assert.Contains("ShearSprite pencil.png 295 610 10 60", run.Screens[1]);
            Assert.Contains("ShearSprite pencil.png 620 560 10 60", run.LastScreen);
        }
    }
}
