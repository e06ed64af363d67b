using System.IO;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Moving between rooms: the arrows, wide rooms, doors, the lift, rooms of other apps and the
    // character tray. House: hall (101,100), kitchen (102,100), bedroom (101,101), living
    // room (103,100) two screens wide, lift lobby (105,100) and upstairs (105,101), school (100,100)
    // of another app, storage (1000,1000) behind the tray; the street of rooms goes on right of the
    // lobby from (106,100) to the street (132,100). The arrows lead left, right and down; the
    // stairs, doors and the lift lead up.
    public class RoomsTests
    {
        private const string RightArrow = "ShearSprite scrolldown.png 954 260 79 80";
        private const string LeftArrow = "ShearSprite scroll_up.png -10 260 79 80";
        private const string DownArrow = "right_ar.png";

        private static bool Shows(DeviceRun run, string line)
        {
            return run.LastScreen.Any(l => l.StartsWith(line));
        }

        private static string Room(string image)
        {
            return "ShearSprite " + image + " 0 0 1024 768";
        }

        // A grown-up (110x300) in the room, not the half-size one of the tray.
        private static bool ShowsInRoom(DeviceRun run, string image)
        {
            return run.LastScreen.Any(l => l.StartsWith("ShearSprite " + image + " ") && l.EndsWith(" 110 300"));
        }



        [Fact]
        public void TheArrowsGoToTheNeighbouringRoomsAndShowOnlyWhereOneIsAndNoneLeadsUp()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 990 300 wait 2 screen");
            Assert.Contains(Room("room_kitchen.png"), run.LastScreen);
            Assert.True(Shows(run, LeftArrow), run.Output);

            DeviceRun end = DeviceRun.StartInRoom(132, 100, "screen");
            Assert.Contains(Room("ia_room_road.png"), end.LastScreen);
            Assert.False(Shows(end, RightArrow), end.Output);
            Assert.True(Shows(end, LeftArrow), end.Output);
            Assert.DoesNotContain(end.LastScreen, l => l.Contains(DownArrow));

            DeviceRun upstairs = DeviceRun.StartInRoom(105, 101, "screen tap 492 745 wait 2 screen");
            Assert.Contains("ShearSprite right_ar.png 452 709 80 80", upstairs.Screens[0]);
            Assert.DoesNotContain(upstairs.Screens[0], l => l.Contains("left_ar.png"));
            Assert.Contains(Room("room_lobby.png"), upstairs.LastScreen);

            // The balcony's flag (isVisible) closes the way left though the bedroom is there.
            DeviceRun balcony = DeviceRun.StartInRoom(102, 101, "screen");
            Assert.Contains(Room("room_balcony.png"), balcony.LastScreen);
            Assert.False(Shows(balcony, LeftArrow), balcony.Output);
            Assert.Contains(balcony.LastScreen, l => l.Contains(DownArrow));
        }

        [Fact]
        public void EveryRoomIsReachedFromTheHallByTaps()
        {
            string[] street = { "room_kitchen", "room_living", "room_living", "room_living", "room_lobby", "room_playroom",
                "fx_room_bathroom", "fx_room_lab", "fx_room_cellar", "ia_room_shop", "ia_room_foodcourt", "ia_room_house",
                "ia_room_living", "ia_room_garden", "ia_room_hospital", "ia_room_school", "ia_room_street", "an_room_house",
                "an_room_shop", "an_room_foodcourt", "an_room_hospital", "an_room_school", "an_room_street", "room_music",
                "room_music", "room_music", "room_office", "room_office", "room_office", "room_shop", "room_music",
                "ia_room_road" };
            DeviceRun right = DeviceRun.Start("wait 2 tap 824 568 wait 2 " + string.Concat(Enumerable.Repeat("tap 990 300 wait 2 screen ", street.Length)));
            Assert.Equal(street.Length, right.Screens.Count);
            for (int i = 0; i < street.Length; i++)
            {
                Assert.True(right.Screens[i][0].StartsWith("ShearSprite " + street[i] + ".png "), i + ": " + right.Screens[i][0]);
            }

            // Up the stairs and right to the balcony; down to the kitchen, right to the lobby and up in the lift.
            DeviceRun up = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 120 490 wait 2 screen tap 990 300 wait 2 screen tap 492 745 wait 2 "
                + "tap 990 300 wait 2 tap 990 300 wait 2 tap 990 300 wait 2 tap 990 300 wait 2 drag 895 80 500 500 wait 1 tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_bedroom.png"), up.Screens[0]);
            Assert.Contains(Room("room_balcony.png"), up.Screens[1]);
            Assert.Contains(Room("room_upstairs.png"), up.Screens[2]);
        }

        [Fact]
        public void AWideRoomPagesIn512PixelSteps()
        {
            DeviceRun run = DeviceRun.StartInRoom(103, 100, "tap 990 300 wait 2 screen");
            Assert.Contains("ShearSprite room_living.png -512 0 2048 768", run.LastScreen);

            DeviceRun further = DeviceRun.StartInRoom(103, 100, "tap 990 300 wait 2 tap 990 300 wait 2 screen tap 990 300 wait 2 screen tap 10 300 wait 2 screen");
            var screens = further.Screens;
            Assert.Contains("ShearSprite room_living.png -1024 0 2048 768", screens[0]);
            Assert.Contains(Room("room_lobby.png"), screens[1]);
            Assert.Contains("ShearSprite room_living.png -1024 0 2048 768", screens[2]);
        }

        [Fact]
        public void APersonDroppedOnADoorGoesIntoTheRoomBehindIt()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 895 80 300 500 wait 1 drag 300 450 800 400 wait 1 drag 800 400 940 380 wait 2 screen");
            Assert.Contains(Room("room_kitchen.png"), run.LastScreen);
            Assert.True(ShowsInRoom(run, "mommy.png"), run.Output);
        }

        [Fact]
        public void TappingADoorOrTheStairsShowsTheRoomTheyLeadTo()
        {
            DeviceRun door = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 940 490 wait 2 screen");
            Assert.Contains(Room("room_kitchen.png"), door.LastScreen);

            DeviceRun stairs = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 120 490 wait 2 screen");
            Assert.Contains(Room("room_bedroom.png"), stairs.LastScreen);

            // The bedroom's door to the balcony is closed: the first tap opens it, the second goes through.
            DeviceRun closed = DeviceRun.StartInRoom(101, 101, "tap 940 490 wait 2 screen tap 940 490 wait 2 screen");
            Assert.Contains(Room("room_bedroom.png"), closed.Screens[0]);
            Assert.Contains(Room("room_balcony.png"), closed.LastScreen);
        }

        [Fact]
        public void TheLiftTakesWhoIsInItsCabinToTheOtherFloorAndComesWhenCalled()
        {
            DeviceRun run = DeviceRun.StartInRoom(105, 100, "drag 895 80 500 500 wait 1 tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_upstairs.png"), run.LastScreen);
            Assert.Contains("ShearSprite mommy.png 446 355 110 300", run.LastScreen);

            // From above, the cabin is below: pressed, it does not go; called, it comes up and then goes down.
            DeviceRun above = DeviceRun.StartInRoom(105, 101, "tap 595 440 wait 6 screen tap 665 440 wait 4 tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_upstairs.png"), above.Screens[0]);
            Assert.Contains(Room("room_lobby.png"), above.LastScreen);
        }

        [Fact]
        public void ARoomOfAnotherAppTriesToStartThatAppAndWithoutItShowsNoRoom()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 10 300 wait 2 screen");
            Assert.DoesNotContain(run.LastScreen, l => l.Contains("room_school.png") || l.Contains("room_hall.png"));
            Assert.Contains("Launching com.brirovia.school with room/100/100/0", run.Log);
            Assert.True(Shows(run, RightArrow), run.Output);

            DeviceRun after = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 10 300 wait 2 tap 990 300 wait 2 screen");
            Assert.Contains(Room("room_kitchen.png"), after.LastScreen);
        }

        [Fact]
        public void TheTrayHoldsTheFamilyAndItsTabTurnsThePage()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen tap 990 40 wait 1 screen");
            var first = run.Screens[0];
            Assert.Contains("ShearSprite mommy.png 869 10 55 150", first);
            Assert.Contains("ShearSprite daddy.png 809 10 60 160", first);
            Assert.Contains("ShearSprite baby.png 679 10 40 60", first);
            Assert.Equal(3, run.LastScreen.Count(l => l.StartsWith("ShearSprite mommy.png ") && l.EndsWith(" 55 150")));
            Assert.DoesNotContain(run.LastScreen, l => l.StartsWith("ShearSprite daddy.png "));
        }

        [Fact]
        public void TheDogOfThePetsPageStaysInTheRoomWhenLetGo()
        {
            string pets = string.Concat(Enumerable.Repeat("tap 990 40 wait 0.5 ", 7));
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 " + pets + "screen drag 870 50 300 500 wait 2 screen");
            Assert.Contains("ShearSprite pets.png 960 10 64 64", run.Screens[0]);
            Assert.Contains("ShearSprite dog.png 240 550 120 90", run.LastScreen);
        }

        [Fact]
        public void ACharacterDraggedOutLandsInTheRoomAndDraggedBackReturnsToTheTray()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 895 80 300 500 wait 1 screen drag 300 450 800 40 wait 2 screen drag 895 80 600 500 wait 1 screen");
            var screens = run.Screens;
            Assert.Contains("ShearSprite mommy.png 246 355 110 300", screens[0]);
            Assert.DoesNotContain("ShearSprite mommy.png 869 10 55 150", screens[0]);
            Assert.DoesNotContain(screens[1], l => l.StartsWith("ShearSprite mommy.png ") && l.EndsWith(" 110 300"));
            Assert.Contains("ShearSprite mommy.png 869 10 55 150", screens[1]);
            Assert.Contains("ShearSprite mommy.png 546 355 110 300", screens[2]);
        }

        // Arrows to the other apps: the hall's arrow to the school (100,100) and the one to the
        // house app's room below (101,99) show, when tapped, whether that app is there.
        [Fact]
        public void AnArrowToAnotherAppShowsWhetherThatAppIsInstalled()
        {
            DeviceRun alone = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen tap 30 180 wait 1 tap 640 720 wait 1 screen");
            Assert.Contains("ShearSprite arrow.png 0 150 80 60", alone.Screens[0]);
            Assert.Contains("ShearSprite arrow_normal.png 0 150 80 60", alone.LastScreen);
            Assert.Contains("ShearSprite arrow_normal.png 600 690 80 60", alone.LastScreen);

            DeviceRun withSchool = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 30 180 wait 1 screen", null, "--install", "com.brirovia.school,1,1.0.0.15980");
            Assert.Contains("ShearSprite arrow_down.png 0 150 80 60", withSchool.LastScreen);
        }

        // The street arrows of the playground (117,100): tapped, the one to the street rises to the menu's
        // height and the one to the mall's street goes below the room.
        [Fact]
        public void TheStreetArrowsMoveToTheirPlaces()
        {
            DeviceRun run = DeviceRun.StartInRoom(117, 100, "tap 40 760 wait 1 tap 984 730 wait 1 screen");
            Assert.Contains("ShearSprite arrow.png 0 718 80 60", run.LastScreen);
            Assert.Contains("ShearSprite arrow.png 944 770 80 60", run.LastScreen);
        }
    }
}
