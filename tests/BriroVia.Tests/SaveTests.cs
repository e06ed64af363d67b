using System.IO;
using System.Linq;
using System.Text;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // Saving and restoring the play state: the changes against the base house are written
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

        // The apps of the suite share their play states, each with its date (/.version_and_date); the newest is restored: here
        // the school app's (cup moved right) over this app's own (cup moved left), a day older.
        [Fact]
        public void ASharedStateNewerThanTheAppsOwnIsRestored()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", null,
                Shares(S(7156), "2024-05-01 10:00:00", 100).Concat(Shares(S(7114), "2024-05-02 10:00:00", 700)).ToArray());
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains("ShearSprite cup.png 680 590 40 50", run.LastScreen);
        }

        private static string S(int id) => RedK47D6Q0EhlUjlpLq.ReadResourceString(id);

        // The phone's options that publish an app's shared date and play state: the hall's cup (id 46, room 2) centred at (x, 615).
        private static string[] Shares(string package, string date, int x)
        {
            string state = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>" + S(13934) + "</key><array><dict><key>" + S(5226)
                + "</key><integer>46</integer><key>" + S(40136) + "</key><integer>2</integer><key>" + S(40192) + "</key><real>" + x + "</real><key>"
                + S(40200) + "</key><real>615</real></dict></array></dict></plist>";
            return new[]
            {
                "--content", DeviceRun.Content(DeviceRun.SharedFile(package, ".version_and_date"), Encoding.ASCII.GetBytes(date + "\n15980\n")),
                "--content", DeviceRun.Content(S(35452) + package + S(36868) + "15980" + S(36904), DeviceRun.Gzip(state))
            };
        }
    }
}
