using System.IO;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Moving between rooms: the arrows, wide rooms, doors, the lift, rooms of other apps and the
    // character tray (issue 11). House: hall (101,100), kitchen (102,100), bedroom (101,101), living
    // room (103,100) two screens wide, lift lobby (105,100) and upstairs (105,101), school (100,100)
    // of another app, storage (1000,1000) behind the tray.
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
        public void TheArrowsGoToTheNeighbouringRoomsAndShowOnlyWhereOneIs()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 990 300 wait 2 screen");
            Assert.Contains(Room("room_kitchen.png"), run.LastScreen);
            Assert.True(Shows(run, LeftArrow), run.Output);

            DeviceRun back = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 990 300 wait 2 tap 10 300 wait 2 screen");
            Assert.Contains(Room("room_hall.png"), back.LastScreen);
        }

        [Fact]
        public void AnArrowShowsOnlyWhereARoomIsAndNoneLeadsUp()
        {
            DeviceRun lobby = DeviceRun.StartInRoom(105, 100, "screen");
            Assert.Contains(Room("room_lobby.png"), lobby.LastScreen);
            Assert.False(Shows(lobby, RightArrow), lobby.Output);
            Assert.True(Shows(lobby, LeftArrow), lobby.Output);
            Assert.DoesNotContain(lobby.LastScreen, l => l.Contains(DownArrow));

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
        }

        [Fact]
        public void TheLiftTakesWhoIsInItsCabinToTheOtherFloor()
        {
            DeviceRun run = DeviceRun.StartInRoom(105, 100, "drag 895 80 500 500 wait 1 tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_upstairs.png"), run.LastScreen);
            Assert.Contains("ShearSprite mommy.png 446 355 110 300", run.LastScreen);
        }

        [Fact]
        public void CallingTheLiftFromAboveBringsItUpBeforeItCanGoDown()
        {
            DeviceRun pressed = DeviceRun.StartInRoom(105, 101, "tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_upstairs.png"), pressed.LastScreen);

            DeviceRun called = DeviceRun.StartInRoom(105, 101, "tap 665 440 wait 4 tap 595 440 wait 6 screen");
            Assert.Contains(Room("room_lobby.png"), called.LastScreen);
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

        // Arrows to the other apps (issue 31): the hall's arrow to the school (100,100) and the one to the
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

        // The street arrows of the playground (147,100): tapped, the one to the street rises to the menu's
        // height and the one to the mall's street goes below the room.
        [Fact]
        public void TheStreetArrowsMoveToTheirPlaces()
        {
            DeviceRun run = DeviceRun.StartInRoom(147, 100, "tap 40 760 wait 1 tap 984 730 wait 1 screen");
            Assert.Contains("ShearSprite arrow.png 0 718 80 60", run.LastScreen);
            Assert.Contains("ShearSprite arrow.png 944 770 80 60", run.LastScreen);
        }
    }
}
