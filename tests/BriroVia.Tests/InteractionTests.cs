using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Object-on-object interactions (issues 14 and 15): an object's data lists its interactions, each an
    // Interactions method found by name and run while a thing is dragged over its partner or dropped on it.
    // The rooms are in the house data at grid x 140-147, y 100: shop, food court, bedroom, living room,
    // garden, hospital, school, playground. A dragged thing rides with its bottom 45 px above the finger
    // (a person with its centre on the finger); a drag moves it in 10 frames.
    public class InteractionTests
    {


        private static int[] Box(DeviceRun run, string image)
        {
            return DeviceRun.Box(run.LastScreen, image);
        }

        private static int[] Centre(DeviceRun run, string image)
        {
            int[] box = Box(run, image);
            Assert.True(box != null, image + " is not on the screen:\n" + run.Output + run.Errors);
            return new[] { box[0] + box[2] / 2, box[1] + box[3] / 2 };
        }

        // Shop (issue 14).

        [Fact]
        public void MoneyDroppedOnTheTillIsPaidAndGoesIntoIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(140, 100, "drag 550 625 700 560 wait 2 screen");
            Assert.Null(Box(run, "ia_money.png"));
            Assert.NotNull(Box(run, "ia_till.png"));
        }

        [Fact]
        public void MoneyThrownOntoTheTillIsNotPaid()
        {
            // Dropped still moving fast (more than about 22 px a frame) a thing does not interact.
            DeviceRun run = DeviceRun.StartInRoom(140, 100, "drag 550 625 800 560 wait 2 screen");
            Assert.NotNull(Box(run, "ia_money.png"));
        }

        [Fact]
        public void TheShoppingBagTakesTheNotebookDroppedIntoIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(140, 100, "drag 270 615 440 620 wait 1 screen");
            int[] box = Box(run, "ia_notebook.png");
            Assert.Equal(new[] { 32, 40 }, box.Skip(2));
            Assert.InRange(box[1] + box[3], 520, 580);
        }

        // Food court (issue 14).

        [Fact]
        public void TheScoopLowersItsIceCreamOntoTheCone()
        {
            DeviceRun run = DeviceRun.StartInRoom(141, 100, "screen drag 320 530 320 540 wait 1 screen");
            Assert.NotNull(DeviceRun.Box(run.Screens[0], "ia_ic_ball.png"));
            Assert.Null(Box(run, "ia_ic_ball.png"));
            Assert.Equal(320, Centre(run, "ia_ic_ball_filled.png")[0]);
        }

        [Fact]
        public void KetchupTippedOverTheFriesPutsKetchupOnThem()
        {
            DeviceRun run = DeviceRun.StartInRoom(141, 100, "drag 535 600 690 560 wait 1 screen");
            Assert.NotNull(Box(run, "ia_fries_ketchup.png"));
            Assert.Null(Box(run, "ia_fries.png"));
        }

        [Fact]
        public void FoodHeldStillAtAMouthIsBitten()
        {
            DeviceRun run = DeviceRun.StartInRoom(141, 100, "drag 700 555 710 555 wait 1 screen");
            Assert.NotNull(Box(run, "ia_sandwich_eaten1.png"));
            Assert.Null(Box(run, "ia_sandwich.png"));
        }

        [Fact]
        public void TheConeStandsRuleTakesConesOnlyAndOthersFallPast()
        {
            // The stand's placement rule Ic_scoop_rest, with Ic_scoop_rest_test choosing what may rest on it.
            DeviceRun cone = DeviceRun.StartInRoom(141, 100, "drag 320 600 450 500 wait 1 screen");
            int[] box = Box(cone, "ia_ic_cone.png");
            Assert.Equal(508, box[1] + box[3]);
            DeviceRun bottle = DeviceRun.StartInRoom(141, 100, "drag 535 600 450 500 wait 1 screen");
            box = Box(bottle, "ia_ketchup.png");
            Assert.InRange(box[0], 400, 470);
            Assert.Equal(640, box[1] + box[3]);
        }

        // House (issue 15).

        [Fact]
        public void APersonLaidOnTheBedSleeps()
        {
            DeviceRun run = DeviceRun.StartInRoom(142, 100, "drag 465 530 680 540 wait 1 screen");
            Assert.NotNull(Box(run, "ia_girl_sleep.png"));
            Assert.Null(Box(run, "ia_girl.png"));
        }

        [Fact]
        public void ABabySeatDroppedOnTheBabyItFitsIsPutOn()
        {
            DeviceRun run = DeviceRun.StartInRoom(142, 100, "drag 290 600 140 640 wait 1 screen");
            Assert.Null(Box(run, "ia_baby_seat.png"));
            Assert.NotNull(Box(run, "ia_baby.png"));
        }

        [Fact]
        public void AHatDroppedOnAHeadIsWorn()
        {
            // The boy's head (eyeX, eyeY) is at (505, 450) in the room.
            DeviceRun run = DeviceRun.StartInRoom(143, 100, "drag 355 625 505 530 wait 1 screen");
            Assert.Equal(new[] { 505, 450 }, Centre(run, "ia_cap.png"));
        }

        [Fact]
        public void GlassesDroppedOnAFaceAreWorn()
        {
            DeviceRun run = DeviceRun.StartInRoom(143, 100, "drag 410 632 503 540 wait 1 screen");
            int[] at = Centre(run, "ia_glasses.png");
            Assert.InRange(at[0], 495, 515);
            Assert.InRange(at[1], 480, 500);
        }

        [Fact]
        public void ThingsDroppedOnAHandAreHeldInTheLeftOrRightHand()
        {
            // The hands (leftX, leftY) and (rightX, rightY) are at (470, 530) and (540, 530) in the room.
            DeviceRun left = DeviceRun.StartInRoom(143, 100, "drag 665 620 470 595 wait 1 screen");
            Assert.Equal(new[] { 470, 530 }, Centre(left, "ia_mug.png"));
            DeviceRun right = DeviceRun.StartInRoom(143, 100, "drag 720 620 540 595 wait 1 screen");
            Assert.Equal(new[] { 540, 530 }, Centre(right, "ia_ball.png"));
        }

        [Fact]
        public void APersonWhoseHandReachesTheFruitPicksIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(144, 100, "drag 445 530 610 430 wait 1 screen");
            Assert.NotNull(Box(run, "ia_boy_pick.png"));
        }

        [Fact]
        public void APersonCarriedPastTheFruitStopsReachingForIt()
        {
            // On the way the hand passes the fruit (the reaching pose); Pick_stop ends it when it leaves.
            DeviceRun run = DeviceRun.StartInRoom(144, 100, "drag 445 530 775 330 wait 1 screen");
            Assert.NotNull(Box(run, "ia_boy.png"));
            Assert.Null(Box(run, "ia_boy_reach.png"));
        }

        // Hospital (issue 15).

        [Fact]
        public void APatientPutOnTheXrayBedLiesDown()
        {
            DeviceRun run = DeviceRun.StartInRoom(145, 100, "drag 465 530 640 540 wait 1 screen");
            Assert.NotNull(Box(run, "ia_girl_lie.png"));
        }

        [Fact]
        public void ASyringeHeldStillOnAnArmInjects()
        {
            // Inject counts the frames the syringe stays on the arm (about 50) while the hand is slow.
            string hand = "down 260 630 move 200 625 move 150 620";
            for (int y = 621; y <= 626; y++)
            {
                hand += " move 150 " + y;
            }
            DeviceRun run = DeviceRun.StartInRoom(145, 100, hand + " screen wait 1.5 screen up 150 626 wait 0.5 screen");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "ia_syringe.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "ia_syringe_used.png"));
            Assert.NotNull(DeviceRun.Box(screens[2], "ia_syringe_used.png"));
        }

        // School (issue 15).

        [Fact]
        public void TheEraserRubsOnTheBlackboardAndStopsWhenTakenOff()
        {
            DeviceRun run = DeviceRun.StartInRoom(146, 100,
                "down 175 625 move 250 550 move 330 450 move 400 400 move 420 400 wait 0.3 screen move 420 560 move 420 600 wait 0.3 screen up 420 600");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "ia_eraser_box.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "ia_eraser.png"));
            Assert.Null(DeviceRun.Box(screens[1], "ia_eraser_box.png"));
        }

        // Playground (issue 15).

        [Fact]
        public void AChildPutOnTheRockingHorseRidesIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(147, 100, "drag 425 530 630 530 wait 1 screen");
            int[] at = Centre(run, "ia_girl_ride.png");
            Assert.Equal(new[] { 640, 520 }, at);
        }

        // Scribble (issue 31): in the school (146,100), the pencil taken from its pot and moved about over the
        // exercise book scribbles: after a few strokes it makes its sound (chalk). Away from the book it does not.
        [Fact]
        public void ThePencilScribblesOnlyOverTheBook()
        {
            string over = "", away = "";
            for (int i = 1; i <= 12; i++)
            {
                over += " move " + (470 + i * 4) + " 680 move " + (520 - i * 4) + " 680";
                away += " move " + (270 + i * 4) + " 680 move " + (320 - i * 4) + " 680";
            }
            DeviceRun book = DeviceRun.StartInRoom(146, 100, "drag 625 590 600 560 wait 1 down 600 640" + over + " up 480 680 wait 1");
            Assert.True(File.Exists(Path.Combine(book.DataDir, "cache", "chalk.estcb.ocby")), book.Output);

            DeviceRun floor = DeviceRun.StartInRoom(146, 100, "drag 625 590 600 560 wait 1 down 600 640" + away + " up 280 680 wait 1");
            Assert.False(File.Exists(Path.Combine(floor.DataDir, "cache", "chalk.estcb.ocby")));
        }
    }
}
