using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // Object-on-object interactions: an object's data lists its interactions, each an
    // Interactions method found by name and run while a thing is dragged over its partner or dropped on it.
    // The rooms are in the house data at grid x 110-117, y 100: shop, food court, bedroom, living room,
    // garden, hospital, school, playground. A dragged thing rides with its bottom 45 px above the finger
    // (a person with its centre on the finger); a drag moves it in 10 frames. One object a
    // file (and its partner) is in the living room, food court, balcony (102,101), bathroom (107,100), school and shop.
    public class InteractionTests
    {
        // A thing carried to (x2, y2) and let go there when it has come to rest.
        private static string Put(int x1, int y1, int x2, int y2)
        {
            string end = " move " + x2 + " " + y2;
            return "down " + x1 + " " + y1 + " move " + (x1 + x2) / 2 + " " + (y1 + y2) / 2 + end + end + end + " up " + x2 + " " + y2 + " ";
        }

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

        // Shop.

        [Fact]
        public void MoneyDroppedOnTheTillIsPaidAndGoesIntoIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(110, 100, "drag 550 625 700 560 wait 2 screen");
            Assert.Null(Box(run, "ia_money.png"));
            Assert.NotNull(Box(run, "ia_till.png"));

            // A continuous pay (the till of the play-money room, 130,100) takes the note while it is held there and rings.
            DeviceRun held = DeviceRun.StartInRoom(130, 100, "drag 230 615 580 520 wait 3 pace 0.3 screen");
            Assert.DoesNotContain(held.LastScreen, line => line.StartsWith("ShearSprite money.png 5"));
            Assert.Equal(1, held.LastScreen.Count(line => line.StartsWith("ShearSprite money.png ")));
            Assert.True(File.Exists(Path.Combine(held.DataDir, "cache", RedK47D6Q0EhlUjlpLq.ReadResourceString(21856) + ".estcb.ocby")), held.Log);
        }

        [Fact]
        public void MoneyThrownOntoTheTillIsNotPaid()
        {
            // Dropped still moving fast (more than about 22 px a frame) a thing does not interact.
            DeviceRun run = DeviceRun.StartInRoom(110, 100, "drag 550 625 800 560 wait 2 screen");
            Assert.NotNull(Box(run, "ia_money.png"));
        }

        [Fact]
        public void TheShoppingBagTakesTheNotebookDroppedIntoIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(110, 100, "drag 270 615 440 620 wait 1 screen");
            int[] box = Box(run, "ia_notebook.png");
            Assert.Equal(new[] { 32, 40 }, box.Skip(2));
            Assert.InRange(box[1] + box[3], 520, 580);
        }

        // Food court.

        [Fact]
        public void TheScoopLowersItsIceCreamOntoTheCone()
        {
            DeviceRun run = DeviceRun.StartInRoom(111, 100, "screen drag 320 530 320 540 wait 1 screen");
            Assert.NotNull(DeviceRun.Box(run.Screens[0], "ia_ic_ball.png"));
            Assert.Null(Box(run, "ia_ic_ball.png"));
            Assert.Equal(320, Centre(run, "ia_ic_ball_filled.png")[0]);
        }

        [Fact]
        public void KetchupTippedOverTheFriesPutsKetchupOnThem()
        {
            DeviceRun run = DeviceRun.StartInRoom(111, 100, "drag 535 600 690 560 wait 1 screen");
            Assert.NotNull(Box(run, "ia_fries_ketchup.png"));
            Assert.Null(Box(run, "ia_fries.png"));
        }

        // Hand speeds are measured by the wall clock, so a slow hand is moved at wall-clock pace.
        [Fact]
        public void FoodHeldStillAtAMouthIsBitten()
        {
            DeviceRun run = DeviceRun.StartInRoom(111, 100, "down 700 555 pace 0.2 move 705 555 pace 0.2 move 710 555 pace 0.2 up 710 555 wait 1 screen");
            Assert.NotNull(Box(run, "ia_sandwich_eaten1.png"));
            Assert.Null(Box(run, "ia_sandwich.png"));
        }

        // Each bite takes 30 from the eater's hunger, which grows by one a second between bites (saved with the play state).
        [Fact]
        public void HungerGrowsByTheSecondsBetweenBites()
        {
            string bite = "down 700 555 pace 0.2 move 705 555 pace 0.2 move 710 555 pace 0.2 up 710 555 wait 1 ";
            DeviceRun run = DeviceRun.StartInRoom(111, 100, bite + bite + "screen pause wait 1");
            Assert.NotNull(Box(run, "ia_sandwich_eaten2.png"));
            double hunger = double.Parse(System.Text.RegularExpressions.Regex.Match(run.SavedState(), @"<key>hunger</key>\s*<real>([^<]*)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(hunger, 40.5, 45);
        }

        [Fact]
        public void TheConeStandsRuleTakesConesOnlyAndOthersFallPast()
        {
            // The stand's placement rule Ic_scoop_rest, with Ic_scoop_rest_test choosing what may rest on it.
            DeviceRun cone = DeviceRun.StartInRoom(111, 100, "drag 320 600 450 500 wait 1 screen");
            int[] box = Box(cone, "ia_ic_cone.png");
            Assert.Equal(508, box[1] + box[3]);
            DeviceRun bottle = DeviceRun.StartInRoom(111, 100, "drag 535 600 450 500 wait 1 screen");
            box = Box(bottle, "ia_ketchup.png");
            Assert.InRange(box[0], 400, 470);
            Assert.Equal(640, box[1] + box[3]);
        }

        // House.

        [Fact]
        public void APersonLaidOnTheBedSleeps()
        {
            DeviceRun run = DeviceRun.StartInRoom(112, 100, "drag 465 530 680 540 wait 1 screen");
            Assert.NotNull(Box(run, "ia_girl_sleep.png"));
            Assert.Null(Box(run, "ia_girl.png"));
        }

        [Fact]
        public void ABabySeatDroppedOnTheBabyItFitsIsPutOn()
        {
            DeviceRun run = DeviceRun.StartInRoom(112, 100, "drag 290 600 140 640 wait 1 screen");
            Assert.Null(Box(run, "ia_baby_seat.png"));
            Assert.NotNull(Box(run, "ia_baby.png"));
        }

        [Fact]
        public void AHatDroppedOnAHeadIsWornAndGlassesOnTheFace()
        {
            // The boy's head (eyeX, eyeY) is at (505, 450) in the room; glasses sit on the face below it.
            DeviceRun run = DeviceRun.StartInRoom(113, 100, "drag 355 625 505 530 wait 1 drag 410 632 503 540 wait 1 screen");
            Assert.Equal(new[] { 505, 450 }, Centre(run, "ia_cap.png"));
            int[] at = Centre(run, "ia_glasses.png");
            Assert.InRange(at[0], 495, 515);
            Assert.InRange(at[1], 480, 500);
        }

        [Fact]
        public void ThingsDroppedOnAHandAreHeldInTheLeftOrRightHandAndGoWhereThePersonGoes()
        {
            // The hands (leftX, leftY) and (rightX, rightY) are at (470, 530) and (540, 530) in the room.
            DeviceRun left = DeviceRun.StartInRoom(113, 100, "drag 665 620 470 595 wait 1 screen");
            Assert.Equal(new[] { 470, 530 }, Centre(left, "ia_mug.png"));
            DeviceRun right = DeviceRun.StartInRoom(113, 100, "drag 720 620 540 595 wait 1 screen drag 505 600 350 600 wait 1 drag 350 600 330 600 wait 2 screen");
            int[] held = DeviceRun.Box(right.Screens[0], "ia_ball.png");
            Assert.Equal(new[] { 540, 530 }, new[] { held[0] + held[2] / 2, held[1] + held[3] / 2 });
            int[] boy = Box(right, "ia_boy.png");
            int[] ball = Box(right, "ia_ball.png");
            Assert.NotEqual(460, boy[0]);
            Assert.Equal(new[] { boy[0] + 60, boy[1] + 90 }, ball.Take(2));
        }

        [Fact]
        public void APersonWhoseHandReachesTheFruitPicksIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(114, 100, "drag 445 530 610 430 wait 1 screen");
            Assert.NotNull(Box(run, "ia_boy_pick.png"));
        }

        // Hospital.

        [Fact]
        public void APatientPutOnTheXrayBedLiesDown()
        {
            DeviceRun run = DeviceRun.StartInRoom(115, 100, "drag 465 530 640 540 wait 1 screen");
            Assert.NotNull(Box(run, "ia_girl_lie.png"));
        }

        [Fact]
        public void ASyringeHeldStillOnAnArmInjects()
        {
            // Inject counts the frames the syringe stays on the arm (about 50) while the hand is slow (by the wall clock: its last steps are paced).
            string hand = "down 260 630 move 200 625 move 150 620";
            for (int y = 621; y <= 626; y++)
            {
                hand += " pace 0.1 move 150 " + y;
            }
            DeviceRun run = DeviceRun.StartInRoom(115, 100, hand + " screen wait 1.5 screen up 150 626 wait 0.5 screen");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "ia_syringe.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "ia_syringe_used.png"));
            Assert.NotNull(DeviceRun.Box(screens[2], "ia_syringe_used.png"));
        }

        // School.

        [Fact]
        public void TheEraserRubsOnTheBlackboardAndStopsWhenTakenOff()
        {
            DeviceRun run = DeviceRun.StartInRoom(116, 100,
                "down 175 625 move 250 550 move 330 450 move 400 400 move 420 400 wait 0.3 screen move 420 560 move 420 600 wait 0.3 screen up 420 600");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "ia_eraser_box.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "ia_eraser.png"));
            Assert.Null(DeviceRun.Box(screens[1], "ia_eraser_box.png"));
        }

        // Playground.

        [Fact]
        public void AChildPutOnTheRockingHorseRidesIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(117, 100, "drag 425 530 630 530 wait 1 screen");
            int[] at = Centre(run, "ia_girl_ride.png");
            Assert.Equal(new[] { 640, 520 }, at);
        }

        // One handler a file.

        [Fact]
        public void TheVaseTheBookshelfAndTheBinTakeWhatIsPutOnThem()
        {
            // Vase (Interactions.FishFood), Open_book (Interactions.cs), Bin (Interactions.FryingPan).
            DeviceRun run = DeviceRun.StartInRoom(113, 100, Put(215, 610, 890, 640) + Put(265, 625, 670, 360) + Put(790, 632, 970, 660) + "wait 1 screen");
            Assert.Equal(new[] { 875, 540 }, Box(run, "ia_flower_in_vase.png").Take(2));
            Assert.NotNull(Box(run, "ia_book_open.png"));
            Assert.Null(Box(run, "ia_banana_peel.png"));
        }

        [Fact]
        public void ChopsticksRestingOnSushiPickItUpAndTheCanteenBasketTakesFruit()
        {
            // Stick_sushi (Interactions.Food) wants the tips slow on the sushi; Canteen_place_in_basket (Interactions.Canteen) is a surface rule.
            string slow = "";
            for (int x = 151; x <= 158; x++)
            {
                slow += " pace 0.05 move " + x + " 730";
            }
            DeviceRun run = DeviceRun.StartInRoom(111, 100, "down 60 620 move 100 680 move 140 720" + slow + " move 300 600 up 300 600 " + Put(220, 620, 930, 560) + "wait 1 screen");
            Assert.InRange(Box(run, "ia_sushi.png")[0] - Box(run, "ia_chopsticks.png")[0], -10, 10);
            Assert.Null(Box(run, "ia_apple.png"));
        }

        [Fact]
        public void AChildHeldOverTheHammockLiesDown()
        {
            // Sleep_hover (NativeContentProject).
            DeviceRun run = DeviceRun.StartInRoom(102, 101, "down 245 530 move 450 525 move 660 520 move 660 520 screen up 660 520");
            Assert.NotNull(DeviceRun.Box(run.Screens[0], "ia_boy_lying.png"));
        }

        [Fact]
        public void ANewToiletRollFillsTheEmptyHolder()
        {
            // Replace_toilet_roll (PelneTix, bathroom).
            DeviceRun run = DeviceRun.StartInRoom(107, 100, Put(360, 620, 300, 465) + "wait 1 screen");
            Assert.NotNull(Box(run, "ia_roll_holder.png"));
        }

        [Fact]
        public void TheCrayonGoesBackInItsBoxAndThePaperIntoTheInTray()
        {
            // Return_pencil (Interactions.Tableware); Intray (Interactions.Trays), where the tray lays the paper.
            DeviceRun run = DeviceRun.StartInRoom(116, 100, Put(660, 630, 850, 670) + Put(585, 632, 950, 670) + "wait 1 screen");
            Assert.Null(Box(run, "ia_crayon.png"));
            Assert.Equal(new[] { 913, 608 }, Box(run, "ia_paper.png").Take(2));
        }

        [Fact]
        public void ShoppingPutOnTheConveyorStandsOnItsBelt()
        {
            // Sm_conveyer_place (BriroVia/Interactions.Supermarket.cs): on the belt, up to 19 px into it.
            DeviceRun run = DeviceRun.StartInRoom(110, 100, Put(340, 610, 110, 660) + "wait 1 screen");
            int[] milk = Box(run, "ia_milk.png");
            Assert.InRange(milk[1] + milk[3], 560, 579);
        }

        // Scribble: in the school (116,100), the pencil taken from its pot and moved about over the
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
            DeviceRun book = DeviceRun.StartInRoom(116, 100, "drag 625 590 600 560 wait 1 down 600 640" + over + " up 480 680 wait 1");
            Assert.True(File.Exists(Path.Combine(book.DataDir, "cache", "chalk.estcb.ocby")), book.Output);

            DeviceRun floor = DeviceRun.StartInRoom(116, 100, "drag 625 590 600 560 wait 1 down 600 640" + away + " up 280 680 wait 1");
            Assert.False(File.Exists(Path.Combine(floor.DataDir, "cache", "chalk.estcb.ocby")));
        }
    }
}
