using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Object animations: an object's data names an init animation ("animation", run when
    // its view is made), a per-frame animator ("animator_method", run by the GameClock every frame) and
    // a touch handler ("drag_handler_id", run on a tap), each an Animations method found by name. The
    // rooms are in the house data at grid x 118-123, y 100.
    public class AnimationTests
    {


        private static int Count(IEnumerable<string> screen, string image)
        {
            return screen.Count(l => l.Split(' ')[1] == image);
        }


        // House.

        [Fact]
        public void TheDogWalksAboutOnItsOwn()
        {
            // Its animator wakes it, then within some seconds of wall-clock time (its timers read the
            // clock) sends it walking, or eating and then standing to sniff (its own picture).
            DeviceRun run = DeviceRun.StartInRoom(118, 100, "screen pace 8 screen pace 8 screen");
            List<string> dog = run.Screens.Select(screen => screen.Single(l => l.Contains(" an_dog")).Split(' ')[1] + " " + screen.Single(l => l.Contains(" an_dog")).Split(' ')[2]).ToList();
            Assert.True(dog.Distinct().Count() > 1, string.Join(",", dog));
        }

        [Fact]
        public void TheLightSwitchTurnsTheLampOffAndOn()
        {
            DeviceRun run = DeviceRun.StartInRoom(118, 100, "tap 80 330 wait 0.5 screen tap 80 330 wait 0.5 screen");
            var screens = run.Screens;
            Assert.Null(DeviceRun.Box(screens[0], "an_lamp_light.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "an_lamp_light.png"));
        }

        [Fact]
        public void TheToasterToastsTheBreadItIsTappedOnAndPopsItUp()
        {
            // The tap lowers the bread and starts it; its animator pops the toast up after 5 s of clock time.
            DeviceRun run = DeviceRun.StartInRoom(118, 100, "screen tap 360 610 wait 0.5 screen pace 6 screen");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "an_toaster.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "an_toaster_on.png"));
            Assert.Equal(DeviceRun.Box(screens[0], "an_bread.png")[1] + 13, DeviceRun.Box(screens[1], "an_bread.png")[1]);
            Assert.NotNull(DeviceRun.Box(screens[2], "an_toaster.png"));
            Assert.Null(DeviceRun.Box(screens[2], "an_bread.png"));
            Assert.Equal(2, Count(screens[2], "an_toast.png"));
        }

        // Shops and food court.

        [Fact]
        public void TheConveyorBeltRunsFrameByFrame()
        {
            DeviceRun run = DeviceRun.StartInRoom(119, 100, "screen wait 0.1 screen");
            var screens = run.Screens;
            Assert.NotEqual(DeviceRun.Box(screens[0], "an_conveyer_stripes.png")[0], DeviceRun.Box(screens[1], "an_conveyer_stripes.png")[0]);
        }

        [Fact]
        public void TheCupStackInitFillsTheDispenserWithCups()
        {
            // Ten cups on the dispenser, the one from the data hidden under the copies.
            DeviceRun run = DeviceRun.StartInRoom(119, 100, "screen");
            Assert.Equal(9, Count(run.LastScreen, "an_ic_cup.png"));
        }

        [Fact]
        public void TheScalesSinkUnderTheirLoadAndTheTillDrawerOpensAndCloses()
        {
            DeviceRun run = DeviceRun.StartInRoom(119, 100, "screen tap 800 470 wait 1.5 screen tap 800 470 wait 1.5 screen");
            var screens = run.Screens;
            Assert.Equal(467, DeviceRun.Box(screens[0], "an_scales.png")[1]);
            Assert.Equal(540, DeviceRun.Box(screens[0], "an_till_drawer.png")[1]);
            Assert.Equal(580, DeviceRun.Box(screens[1], "an_till_drawer.png")[1]);
            Assert.Equal(540, DeviceRun.Box(screens[2], "an_till_drawer.png")[1]);
        }

        [Fact]
        public void ThePizzaOvenFireFlickersAndBakesThePizza()
        {
            DeviceRun run = DeviceRun.StartInRoom(120, 100, "screen wait 0.1 screen wait 10 screen");
            var screens = run.Screens;
            string fire0 = screens[0].Single(l => l.Contains(" an_fire")).Split(' ')[1];
            string fire1 = screens[1].Single(l => l.Contains(" an_fire")).Split(' ')[1];
            Assert.NotEqual(fire0, fire1);
            Assert.NotNull(DeviceRun.Box(screens[0], "an_pizza_dough.png"));
            Assert.NotNull(DeviceRun.Box(screens[2], "an_pizza_baked.png"));
        }

        // Hospital, school, street.

        [Fact]
        public void TheSchoolBellSwingsWhenTapped()
        {
            DeviceRun run = DeviceRun.StartInRoom(122, 100, "screen tap 145 185 wait 0.3 screen wait 3 screen");
            var screens = run.Screens;
            Assert.Equal(new[] { 100, 140, 90, 90 }, DeviceRun.Box(screens[0], "an_school_bell.png"));
            Assert.NotEqual(90, DeviceRun.Box(screens[1], "an_school_bell.png")[2]);
            Assert.NotEqual(10, DeviceRun.Box(screens[1], "an_bell_stick.png")[2]);
            Assert.Equal(new[] { 100, 140, 90, 90 }, DeviceRun.Box(screens[2], "an_school_bell.png"));
        }

        [Fact]
        public void TheClockInitPutsTheHandsOnTheClockAndTheyTurnAboutItsCentre()
        {
            // The hands start in a corner of the room; the clock's init takes them in and their
            // animators turn them about the clock's centre (510, 150).
            DeviceRun run = DeviceRun.StartInRoom(122, 100, "screen");
            foreach (string hand in new[] { "an_hour_hand.png", "an_minute_hand.png", "an_second_hand.png" })
            {
                int[] box = DeviceRun.Box(run.LastScreen, hand);
                Assert.True(box[0] <= 510 && 510 <= box[0] + box[2] && box[1] <= 150 && 150 <= box[1] + box[3], hand + " " + string.Join(",", box));
            }
        }

        [Fact]
        public void WithTheHospitalAppTheAmbulanceShowsAndItsAnimatorRuns()
        {
            // Its init seats the parts it holds in the car; its animator hides the marker of an empty car.
            DeviceRun run = DeviceRun.StartInRoom(121, 100, "screen", null, "--install", "com.brirovia.hospital,1,1.0.0.15980");
            Assert.NotNull(DeviceRun.Box(run.LastScreen, "an_ambulance.png"));
            Assert.Equal(2, Count(run.LastScreen, "an_ambulance_wheel.png"));
            Assert.Null(DeviceRun.Box(run.LastScreen, "an_ambulance_marker.png"));
            Assert.DoesNotContain("Handled error", run.Log);
        }

        [Fact]
        public void TheRopeInitHangsItsLinksFromTheHook()
        {
            // The street's rope: its init builds a chain of links between the hook and the ball.
            DeviceRun run = DeviceRun.StartInRoom(123, 100, "wait 1 screen");
            Assert.Equal(6, Count(run.LastScreen, "an_rope_link.png"));
        }

        // The handlers of the other animation files, each named by an object of a room that fits
        // it; a run goes through several rooms, opened as another app opens one (grid places as noted).

        private static string OpenRoom(int x, int y)
        {
            return " open launchData=room/" + x + "/" + y + " wait 2 tap 824 568 wait 2 ";
        }

        [Fact]
        public void FoodCourtStacksFillTheBurgerScreenChangesAndTheShopBasketFills()
        {
            // Food court (120,100): Init_stack, Init_fork_stack, Init_fries_stack, Burgerscreens; shop (119,100): Init_lollipops.
            DeviceRun run = DeviceRun.StartInRoom(120, 100, "screen wait 12 screen" + OpenRoom(119, 100) + "screen");
            var screens = run.Screens;
            Assert.Equal(10, Count(screens[0], "an_hotdog_bun.png"));
            Assert.Equal(9, Count(screens[0], "an_fork.png"));
            Assert.Equal(15, Count(screens[0], "an_fries_box.png"));
            Assert.InRange(Enumerable.Range(1, 5).Sum(i => Count(screens[1], "an_burger_picture" + i + ".png")), 1, 2);
            Assert.Equal(8, Count(screens[2], "an_lollipop.png"));
        }

        [Fact]
        public void KitchenAndHospitalThingsAnswerATap()
        {
            // Kitchen (102,100): Stoveinit and Stove, Microwave; hospital (121,100): Toggle_lightbox.
            DeviceRun run = DeviceRun.StartInRoom(102, 100, "tap 930 540 wait 1 screen tap 370 245 wait 0.5 screen" + OpenRoom(121, 100) + "tap 120 120 wait 0.5 screen");
            var screens = run.Screens;
            Assert.Contains(screens[0], l => l.StartsWith("RainParticle "));
            Assert.NotNull(DeviceRun.Box(screens[1], "an_microknob_on.png"));
            Assert.NotNull(DeviceRun.Box(screens[2], "an_lightbox_on.png"));
        }

        [Fact]
        public void BedroomLightsLampAndBlankets()
        {
            // Bedroom (101,101): Bed_light, Blanket_init_blue; living room (103,100): Lamp; bedroom (112,100): Blanket_top_bunk.
            DeviceRun run = DeviceRun.StartInRoom(101, 101, "tap 485 350 wait 0.5 screen" + OpenRoom(103, 100) + "tap 230 560 wait 0.5 screen" + OpenRoom(112, 100) + "screen");
            var screens = run.Screens;
            Assert.NotNull(DeviceRun.Box(screens[0], "an_ceiling_light_on.png"));
            Assert.Equal(new[] { 475, 585, 80, 30 }, DeviceRun.Box(screens[0], "an_blanket_blue.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "an_lamp_shade_on.png"));
            Assert.Equal(new[] { 600, 201, 140, 48 }, DeviceRun.Box(screens[2], "an_bunk.png"));
        }

        [Fact]
        public void GardenPlayroomAndPlaygroundAnimatorsRun()
        {
            // Garden (114,100): Flag, Create_footprints, Snowball; playroom (106,100): Bouncer; playground (117,100): ApplyCarBlend.
            DeviceRun run = DeviceRun.StartInRoom(114, 100, "screen wait 0.1 screen wait 0.1 screen wait 0.1 screen" + OpenRoom(106, 100) + "wait 2 screen" + OpenRoom(117, 100) + "wait 1");
            var screens = run.Screens;
            Assert.True(screens.Take(4).Select(screen => screen.Single(l => l.Contains(" an_flag")).Split(' ')[1]).Distinct().Count() > 1);
            Assert.Contains(screens[0], l => l.Split(' ')[1].StartsWith("footprint_"));
            Assert.Null(DeviceRun.Box(screens[0], "an_snowball.png"));
            Assert.Equal(590, DeviceRun.Box(screens[4], "an_bouncy_ball.png")[1]);
            Assert.Contains("Playing sound effect: car.estcb", run.Log);
        }

        [Fact]
        public void BathroomOfficeAndStreetMachines()
        {
            // Bathroom (107,100): Washing_machine, Hairdryer; copy room (127,100): Printer_init, Change_monitor; street (123,100): Car_init.
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "tap 80 600 wait 0.55 screen" + OpenRoom(127, 100) + "tap 850 390 wait 0.3 screen" + OpenRoom(123, 100) + "screen");
            var screens = run.Screens;
            Assert.NotEqual(new[] { 110, 520, 80, 60 }, DeviceRun.Box(screens[0], "an_washing_drum.png"));
            Assert.NotNull(DeviceRun.Box(screens[0], "an_hairdryer_on.png"));
            Assert.Null(DeviceRun.Box(screens[1], "an_label_page.png"));
            Assert.NotNull(DeviceRun.Box(screens[1], "an_monitor2.png"));
            Assert.Equal(new[] { 560, 578, 951, 577 }, screens[2].Where(l => l.Contains(" an_car_wheel.png ")).SelectMany(l => l.Split(' ').Skip(2).Take(2).Select(int.Parse)));
        }

        // Dispatch rules.

        // Dispatch rules, in a room of the test's own copy of the assets.

        [Fact]
        public void NamesThatAreNoAnimationAreSkippedAndLogged()
        {
            // An unknown init, animator and touch handler, and an animator naming a method that returns
            // a value (Animations.CreateSmokePuff): none runs, the animators are dropped with a log line.
            string[] assets = DeviceRun.AssetsWithRoom("an_room_house.png",
                DeviceRun.Thing(4037, "unknown_names", "an_bread.png", 100, 400, 100, 100, "animation", "no_such_init", "animator_method", "no_such_animator", "drag_handler_id", "no_such_handler")
                + DeviceRun.Thing(4038, "not_an_animation", "an_toast.png", 300, 400, 100, 100, "animator_method", "createSmokePuff"));
            DeviceRun run = DeviceRun.StartInRoom(166, 100, "tap 150 450 wait 0.5 screen", null, assets);
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.NotNull(DeviceRun.Box(run.LastScreen, "an_bread.png"));
            string log = run.Log;
            Assert.Contains("GameClock: no animator no_such_animator for unknown_names", log);
            Assert.Contains("GameClock: no animator createSmokePuff for not_an_animation", log);
        }

        [Fact]
        public void AFailingAnimatorIsReportedOnceAndStoppedWhileTheOthersGoOn()
        {
            string fires = "<dict><key>0</key><string>an_fire0.png</string><key>1</key><string>an_fire1.png</string><key>2</key><string>an_fire2.png</string><key>3</key><string>an_fire3.png</string></dict>";
            string[] assets = DeviceRun.AssetsWithRoom("an_room_house.png",
                DeviceRun.Thing(4039, "failing_animator", "an_bread.png", 500, 400, 100, 100, "animator_method", "sm_conveyer")
                + DeviceRun.Thing(4040, "rules_fire", "an_fire.png", 700, 400, 180, 40, "animator_method", "pizzafire", "dic_images", fires));
            DeviceRun run = DeviceRun.StartInRoom(166, 100, "screen wait 0.1 screen", null, assets);
            var screens = run.Screens;
            Assert.Single(run.Log.Split('\n'), l => l.Contains("Handled error") && l.Contains("{Animator=sm_conveyer}"));
            string fire0 = screens[0].Single(l => l.Contains(" an_fire")).Split(' ')[1];
            string fire1 = screens[1].Single(l => l.Contains(" an_fire")).Split(' ')[1];
            Assert.NotEqual(fire0, fire1);
        }

        [Fact]
        public void ADoorTapFindsEntranceByNameThoughItTakesAnyObject()
        {
            // Animations.Entrance(object): the lookup by name takes a method whose parameter an ObjectView fits.
            DeviceRun run = DeviceRun.StartInRoom(101, 100, "tap 940 490 wait 3 screen");
            Assert.Contains("ShearSprite room_kitchen.png 0 0 1024 768", run.LastScreen);
        }

        // Named elsewhere. The bedroom (112,100): both curtains drawn (Curtain_parents) and the
        // room's dark layer and the window background go.
        [Fact]
        public void DrawingBothCurtainsLightsTheRoom()
        {
            DeviceRun run = DeviceRun.StartInRoom(112, 100, "screen drag 420 100 700 100 wait 1 screen drag 420 250 700 250 wait 1 screen");
            Assert.Equal(1, Count(run.Screens[0], "big_curtain_layer.png"));
            Assert.Equal(1, Count(run.Screens[1], "background_base.png"));
            Assert.Equal(0, Count(run.LastScreen, "big_curtain_layer.png"));
            Assert.Equal(0, Count(run.LastScreen, "background_base.png"));
        }

        // The playroom (106,100) shade darkens as its two blinds come down (Classroom_darkness).
        [Fact]
        public void LoweringTheBlindsDarkensThePlayroom()
        {
            DeviceRun run = DeviceRun.StartInRoom(106, 100, "screen drag 880 238 880 500 wait 1 drag 660 238 660 500 wait 1 screen");
            Assert.Equal(0, Count(run.Screens[0], "classroom_shade.png"));
            Assert.Equal(1, Count(run.LastScreen, "classroom_shade.png"));
        }

        // The shop (130,100) is shaded by day with its light off; tapping the light (Flourescentswitch)
        // takes the shade away (Storesdaynight).
        [Fact]
        public void TheShopLightTakesAwayTheShade()
        {
            DeviceRun run = DeviceRun.StartInRoom(130, 100, "screen tap 520 40 wait 1 screen");
            Assert.Equal(1, Count(run.Screens[0], "shop_shade.png"));
            Assert.Equal(0, Count(run.LastScreen, "shop_shade.png"));
        }
    }
}
