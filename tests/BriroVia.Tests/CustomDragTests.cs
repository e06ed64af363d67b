using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Custom drags: CustomDrags.DoDrag runs, for the whole drag, the handler an object's data
    // names under "drag", found by name. The playroom at grid (130,100) holds a trolley, a drawer
    // (po_drawer), blinds whose bottom slat drags them (blinds) and a girl riding a seesaw (seesaw). More rooms
    // hold one drag a file: a doll there, a dress on a rail in the shop (110,100), a flower in the garden (114,100), a
    // pizza box (120,100), a syringe in the hospital (115,100), a car in the street (132,100), a mop in the bathroom.
    public class CustomDragTests
    {
        // The rectangles (x, y, w, h) of every sprite showing `image` on each screen the run printed.
        private static List<List<int[]>> Sprites(DeviceRun run, string image)
        {
            return run.Output.Split("--- screen").Skip(1)
                .Select(block => block.Split('\n').Select(l => l.Trim().Split(' '))
                    .Where(f => f.Length == 6 && f[1] == image)
                    .Select(f => f.Skip(2).Select(int.Parse).ToArray()).ToList())
                .ToList();
        }

        private static int[] Only(List<int[]> sprites)
        {
            Assert.Single(sprites);
            return sprites[0];
        }

        // The drawer's data says po_drawer: Po_drawer runs instead of the ordinary drag, so however far
        // the finger goes the drawer only slides out 18 px down and to the left.
        [Fact]
        public void DraggingTheDrawerRunsTheHandlerItsDataNames()
        {
            DeviceRun run = DeviceRun.StartInRoom(106, 100, "drag 360 610 360 700 wait 1 screen");
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains("ShearSprite drawer.png 282 598 120 60", run.LastScreen);
        }

        // A name no handler answers to (another app's drag, or a member that is not a drag) leaves the
        // touch to the ordinary drag: DoDrag says false, and says it again from its cache.
        [Fact]
        public void ANameThatNamesNoHandlerLeavesTheTouchToTheOrdinaryDrag()
        {
            Assert.False(CustomDrags.DoDrag("no_such_drag", null));
            Assert.False(CustomDrags.DoDrag("no_such_drag", null));
            Assert.False(CustomDrags.DoDrag("hanger_rail_helper", null));
        }

        // The drawer moves only between shut and open: pushed in it stays shut, a tap without a move
        // opens a shut drawer and shuts an open one.
        [Fact]
        public void TheDrawerStaysBetweenShutAndOpenAndATapTogglesIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(106, 100,
                "drag 360 610 360 500 wait 1 screen tap 360 610 wait 1 screen tap 340 625 wait 1 screen");
            List<List<int[]>> drawer = Sprites(run, "drawer.png");
            Assert.Equal(new[] { 300, 580 }, Only(drawer[0]).Take(2));
            Assert.Equal(new[] { 282, 598 }, Only(drawer[1]).Take(2));
            Assert.Equal(new[] { 300, 580 }, Only(drawer[2]).Take(2));
        }

        // Pulling the bottom slat down lets the blinds down: the twelve slats spread from the top of the
        // frame (220) to where the finger left the bottom one, and stay in the frame.
        [Fact]
        public void PullingTheBottomSlatLetsTheBlindsDown()
        {
            DeviceRun run = DeviceRun.StartInRoom(106, 100, "screen drag 880 238 880 400 wait 1 screen");
            List<List<int[]>> slats = Sprites(run, "slat.png");
            Assert.Equal(12, slats[0].Count);
            Assert.True(slats[0].Max(s => s[1]) < 240, run.Output);
            Assert.Equal(12, slats[1].Count);
            Assert.All(slats[1], s => Assert.Equal(780, s[0]));
            Assert.InRange(slats[1].Max(s => s[1]), 380, 400);
            Assert.InRange(slats[1].Min(s => s[1]), 200, 225);
        }

        // The bottom slat stops at the frame: pulled past its foot (520) it stays there, pushed above
        // its top the blinds stay rolled up.
        [Fact]
        public void TheBlindsStopAtTheEndsOfTheirFrame()
        {
            DeviceRun run = DeviceRun.StartInRoom(106, 100, "drag 880 238 880 100 wait 1 screen drag 880 238 880 760 wait 1 screen");
            List<List<int[]>> slats = Sprites(run, "slat.png");
            Assert.True(slats[0].Max(s => s[1]) < 240, run.Output);
            int[] bottom = slats[1].OrderBy(s => s[1]).Last();
            Assert.Equal(520, bottom[1] + bottom[3] / 2);
        }

        // The girl on the seesaw pulls the seesaw while the finger stays near her (she keeps her seat);
        // pulled further she gets off and follows the finger like any other person.
        [Fact]
        public void TheSeesawRiderKeepsHerSeatUntilPulledOff()
        {
            Func<int[], double> midX = r => r[0] + r[2] / 2.0;
            Func<int[], double> midY = r => r[1] + r[3] / 2.0;

            DeviceRun near = DeviceRun.StartInRoom(106, 100, "drag 460 650 540 650 wait 1 screen");
            int[] rider = Only(Sprites(near, "girl.png")[0].Where(r => r[1] > 200).ToList());
            int[] seat = Only(Sprites(near, "seesaw_seat.png")[0]);
            Assert.InRange(midX(rider) - midX(seat), -30, 30);
            Assert.InRange(midY(seat) - midY(rider), 0, 60);

            DeviceRun far = DeviceRun.StartInRoom(106, 100, "drag 460 650 660 300 wait 1 screen");
            rider = Only(Sprites(far, "girl.png")[0].Where(r => r[1] > 200).ToList());
            seat = Only(Sprites(far, "seesaw_seat.png")[0]);
            Assert.InRange(midX(rider), 640, 680);
            Assert.True(midX(rider) - midX(seat) > 150, far.Output);
        }

        // One handler a file.

        [Fact]
        public void ADressSlidesAlongTheClothesRail()
        {
            // Hanger_rail (CustomDrags.HangerRail): the dress hangs from the rail and follows the finger along it only.
            DeviceRun run = DeviceRun.StartInRoom(110, 100, "down 110 340 move 130 340 move 150 342 move 180 340 screen up 180 340");
            Assert.Equal(new[] { 150, 297 }, Only(Sprites(run, "ia_dress.png")[0]).Take(2));
        }

        [Fact]
        public void AFlowerPulledOutOfTheGardenLeavesANewOneGrowing()
        {
            // Pick_flower (CustomDrags.Garden): it rises a tenth of the pull until it comes out.
            string pull = "";
            for (int y = 600; y >= 330; y -= 30)
            {
                pull += " move 345 " + y;
            }
            DeviceRun run = DeviceRun.StartInRoom(114, 100, "down 345 630" + pull + " move 380 300 up 380 300 wait 1 screen");
            List<int[]> flowers = Sprites(run, "ia_flower.png")[0];
            Assert.Equal(2, flowers.Count);
            Assert.Contains(flowers, f => f[0] == 340 && f[2] == 9);
        }

        [Fact]
        public void ASliceTakenFromThePizzaBoxLeavesTheNextInIt()
        {
            // Pizza (1.1.2-26-gf28e6e9cf-repo): the box counts down and holds a new slice.
            DeviceRun run = DeviceRun.StartInRoom(120, 100, "down 470 620 move 470 580 move 350 500 move 250 450 up 250 450 wait 1 screen");
            Assert.NotNull(DeviceRun.Box(run.LastScreen, "ia_pizza_box_3.png"));
            Assert.Equal(new[] { 445, 225 }, Sprites(run, "ia_pizza_slice.png")[0].Select(s => s[0]).OrderByDescending(x => x));
        }

        [Fact]
        public void ATouchedSyringeComesToTheFinger()
        {
            // Syringe (CustomDrags.Stethoscope): its middle 25 px above the finger.
            DeviceRun run = DeviceRun.StartInRoom(115, 100, "down 350 630 screen up 350 630");
            Assert.Contains(Sprites(run, "ia_syringe.png")[0], s => s[0] == 320 && s[1] == 595);
        }

        [Fact]
        public void ACarDrivesAlongTheRoadAndStaysOnIt()
        {
            // ProcessTouch (CustomDrags.ToyCar): the street is 1024 high, shown at 0.75.
            DeviceRun run = DeviceRun.StartInRoom(132, 100, "down 300 610 move 320 610 move 340 610 move 360 610 move 400 500 up 400 500 wait 1 screen");
            Assert.Equal(new[] { 270, 570 }, Only(Sprites(run, "ia_toy_car.png")[0]).Take(2));
        }

        [Fact]
        public void TheMopLeansTheWayItIsPushed()
        {
            // Mop (CustomDrags.IceCream).
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "down 580 600 move 590 600 move 600 600 move 610 600 screen move 600 600 move 590 600 move 580 600 screen up 580 600");
            Assert.Single(Sprites(run, "ia_mop_right.png")[0]);
            Assert.Single(Sprites(run, "ia_mop_left.png")[1]);
        }

        [Fact]
        public void ACarriedDollLooksAbout()
        {
            // Doll (CustomDrags.Spatula): "neutral" away from the dressing corner.
            DeviceRun run = DeviceRun.StartInRoom(106, 100, "down 260 600 move 280 580 move 300 560 move 320 540 screen up 320 540");
            Assert.Single(Sprites(run, "ia_doll_neutral.png")[0]);
        }
    }
}
