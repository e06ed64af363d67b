using System.IO;
using Xunit;

namespace BriroVia.Tests
{
    // Saving and restoring the play state (issue 22): the changes against the base house are written
    // under FilesDir when the app leaves the screen, and the next start applies them to the base house.
    public class SaveTests
    {
        [Fact]
        public void AnObjectIsWhereItWasLeftAfterARestartAndAFreshPhoneHasTheBaseHouse()
        {
            DeviceRun first = DeviceRun.Start("wait 2 tap 824 568 wait 2 drag 500 460 300 560 wait 1 tap 990 300 wait 2 pause wait 1");
            Assert.True(File.Exists(Path.Combine(first.DataDir, "files", "packages", "savedata_")), first.Errors);

            DeviceRun again = DeviceRun.Start("wait 2 tap 824 568 wait 2 tap 10 300 wait 2 screen", first.DataDir);
            Assert.Contains("ShearSprite room_hall.png 0 0 1024 768", again.LastScreen);
            Assert.Contains("ShearSprite cup.png 280 590 40 50", again.LastScreen);

            DeviceRun fresh = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen");
            Assert.Contains("ShearSprite cup.png 480 438 40 50", fresh.LastScreen);
        }

        [Fact]
        public void WhatIsHeldAndWhoIsSeatedStaySoAfterARestart()
        {
            DeviceRun first = DeviceRun.StartInRoom(102, 100, "drag 840 615 500 615 wait 1 drag 500 615 330 600 wait 1 drag 345 500 235 470 wait 2 pause wait 1");
            DeviceRun again = DeviceRun.StartInRoom(102, 100, "screen", first.DataDir);
            Assert.Contains("ShearSprite girl.png 185 440 90 220", again.LastScreen);
            Assert.Contains("ShearSprite cup.png 175 525 40 50", again.LastScreen);
        }

        [Fact]
        public void AnUnreadableSaveLeavesTheBaseHouse()
        {
            string data = DeviceRun.NewDataDir();
            Directory.CreateDirectory(Path.Combine(data, "files", "packages"));
            File.WriteAllText(Path.Combine(data, "files", "packages", "savedata_"), "not a gzip plist");
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", data);
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains("ShearSprite cup.png 480 438 40 50", run.LastScreen);
        }
    }
}
