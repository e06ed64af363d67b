using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Custom drags (issue 13): CustomDrags.DoDrag runs, for the whole drag, the handler an object's data
    // names under "drag", found by name. The playroom at grid (106,100) holds a trolley, a drawer
    // (po_drawer), blinds whose bottom slat drags them (blinds) and a girl riding a seesaw (seesaw).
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
    }
}
