using System.IO;
using System.Linq;
using Nb4W4rDicAHvwKk6dq7;
using Xunit;

namespace BriroVia.Tests
{
    // The app suite: launch extras, the setup activity, sibling apps and their flags.
    public class SuiteTests
    {
        private static string S(int id) => RedK47D6Q0EhlUjlpLq.ReadResourceString(id);

        // A sibling of the suite: S(7086) plus "." and its suffix.
        private static string Sibling(int suffixId) => S(7086) + "." + S(suffixId);

        private static bool Shows(DeviceRun run, string image) => run.LastScreen.Any(line => line.Split(' ')[1] == image);

        [Fact]
        public void ARoomExtraOpensThatRoomAtLaunchAndWhenAnotherAppOpensTheRunningApp()
        {
            DeviceRun launched = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", null, "--extra", S(6628) + "=room/102/100");
            Assert.Contains("ShearSprite room_kitchen.png 0 0 1024 768", launched.LastScreen);

            DeviceRun opened = DeviceRun.Start("wait 2 tap 824 568 wait 2 pause wait 1 open " + S(6628) + "=room/101/101 wait 2 tap 824 568 wait 2 screen");
            Assert.True(opened.ExitCode == 0, opened.Errors);
            Assert.Contains("ShearSprite room_bedroom.png 0 0 1024 768", opened.LastScreen);
        }

        [Fact]
        public void AnExtraOfAnotherKindLeavesTheStartRoom()
        {
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", null, "--extra", S(6628) + "=chain/102/100");
            Assert.Contains("ShearSprite room_hall.png 0 0 1024 768", run.LastScreen);
        }

        [Fact]
        public void StartingTheSetupActivityAnswersOkWithItsDataAndFinishes()
        {
            string finished = "FINISH com.brirovia.stores.SetupProviderActivity result=Ok Intent { act= dat=" + S(34906) + " }";
            DeviceRun chained = DeviceRun.Start("wait 1", null, "--activity", "App.Setup.SetupActivity", "--extra", S(6628) + "=" + S(7394) + S(7408));
            Assert.True(chained.ExitCode == 0, chained.Errors);
            Assert.Contains(finished, chained.Errors);
            Assert.True(File.Exists(Path.Combine(chained.DataDir, "files", "packages", S(7156), ".nomedia")));

            // Started with no extra at all, it answers the same.
            DeviceRun bare = DeviceRun.Start("wait 1", null, "--activity", "App.Setup.SetupActivity");
            Assert.True(bare.ExitCode == 0, bare.Errors);
            Assert.Contains(finished, bare.Errors);

            // A chain that names a further sibling starts that sibling's setup activity.
            string hospital = Sibling(35858);
            DeviceRun further = DeviceRun.Start("wait 1", null, "--activity", "App.Setup.SetupActivity", "--extra", S(6628) + "=" + S(7394) + "/" + hospital + S(7408),
                "--install", hospital + ",1,1.0.0.15980," + hospital + S(7540));
            Assert.Contains("START (another app: nothing runs here) Intent { act=" + hospital + S(7540) + " (has extras) }", further.Errors);
        }

        [Fact]
        public void AnInstalledSchoolAppAddsItsTrayPages()
        {
            const string secondPage = "wait 2 tap 824 568 wait 2 tap 992 42 wait 1 tap 992 42 wait 1 screen";
            DeviceRun alone = DeviceRun.Start(secondPage);
            Assert.True(Shows(alone, S(37930) + S(11892)), alone.Output);
            Assert.True(Shows(alone, "daddy.png"), alone.Output);

            DeviceRun withSchool = DeviceRun.Start(secondPage, null, "--install", Sibling(35842) + ",1,1.0.0.15980");
            Assert.True(Shows(withSchool, S(37914) + S(11892)), withSchool.Output);
            Assert.True(Shows(withSchool, "mommy.png"), withSchool.Output);
            Assert.False(Shows(withSchool, "daddy.png"), withSchool.Output);
        }

        [Fact]
        public void AnInstalledMallAppAddsTheGrandparentsPage()
        {
            string sixthPage = "wait 2 tap 824 568 wait 2" + string.Concat(Enumerable.Repeat(" tap 992 42 wait 1", 5)) + " screen";
            Assert.False(Shows(DeviceRun.Start(sixthPage), "grandma.png"));
            DeviceRun withMall = DeviceRun.Start(sixthPage, null, "--install", Sibling(35878) + ",1,1.0.0.15980");
            Assert.True(Shows(withMall, "grandma.png"), withMall.Output);

            // The pages' names follow the mall's page too: the ninth and last page is still the pets'.
            string ninthPage = "wait 2 tap 824 568 wait 2" + string.Concat(Enumerable.Repeat(" tap 992 42 wait 1", 8)) + " screen";
            DeviceRun lastPage = DeviceRun.Start(ninthPage, null, "--install", Sibling(35878) + ",1,1.0.0.15980");
            Assert.True(Shows(lastPage, S(38016) + S(11892)), lastPage.Output);
        }

        [Fact]
        public void TheInfoButtonShowsUnlessTheInstalledSiblingsAreCurrent()
        {
            string fourth = Sibling(35878) + ",1,1.0";
            DeviceRun none = DeviceRun.Start("wait 2 screen");
            Assert.True(Shows(none, S(9164)), none.Output);

            DeviceRun current = DeviceRun.Start("wait 2 screen", null, "--install", fourth, "--install", Sibling(35842) + ",1,1.0.0.15980");
            Assert.False(Shows(current, S(9164)), current.Output);

            DeviceRun outdated = DeviceRun.Start("wait 2 screen", null, "--install", fourth, "--install", Sibling(35842) + ",1,1.0.0.15979");
            Assert.True(Shows(outdated, S(9164)), outdated.Output);
        }

        // Coming back wakes an installed sibling that has not published its marker (/.nomedia); one that has is left alone.
        [Fact]
        public void ComingBackWakesAnInstalledSiblingWithoutItsMarkerThenShowsTheRoomAgain()
        {
            string school = Sibling(35842);
            string hospital = Sibling(35858);
            DeviceRun run = DeviceRun.Start("wait 2 tap 824 568 wait 2 pause wait 1 resume wait 2 tap 824 568 wait 2 screen", null,
                "--install", school + ",1,1.0.0.15980," + school + S(7540), "--install", hospital + ",1,1.0.0.15980," + hospital + S(7540),
                "--content", DeviceRun.Content(DeviceRun.SharedFile(school, ".nomedia"), new byte[0]));
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains("START (another app: nothing runs here) Intent { act=" + hospital + S(7540) + " (has extras) }", run.Errors);
            Assert.DoesNotContain(school + S(7540), run.Errors);
            string log = File.ReadAllText(Path.Combine(run.DataDir, "cache", S(4792)));
            Assert.Contains("[INF] 42", log);
            Assert.Contains("ShearSprite room_hall.png 0 0 1024 768", run.LastScreen);
        }

        // The creator app's family file (<folder>.store, a gzip plist of five uids) chooses the family on the tray's first page;
        // a file of another shape leaves the default family.
        [Fact]
        public void TheTrayShowsTheFamilyOfTheCreatorAppsFile()
        {
            string[] family = { S(24682), "mommy2", S(24668), "daddy3", S(13434), "ia_girl31", S(13424), "ia_boy33", S(16120), "ia_baby32" };
            DeviceRun chosen = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", null, "--content", FamilyFile(family));
            Assert.True(Shows(chosen, "ia_girl.png") && Shows(chosen, "ia_boy.png") && Shows(chosen, "ia_baby.png"), chosen.Output);
            Assert.False(Shows(chosen, "girl.png"), chosen.Output);

            DeviceRun four = DeviceRun.Start("wait 2 tap 824 568 wait 2 screen", null, "--content", FamilyFile(family[..8]));
            Assert.True(Shows(four, "girl.png") && Shows(four, "boy.png") && Shows(four, "baby.png"), four.Output);
            Assert.False(Shows(four, "ia_girl.png"), four.Output);
        }

        // The --content value of a family file (keys and uids in turn) where the creator app shares it when no app shares a state.
        private static string FamilyFile(string[] keysAndUids)
        {
            string entries = "";
            for (int i = 0; i < keysAndUids.Length; i += 2)
            {
                entries += "<key>" + keysAndUids[i] + "</key><string>" + keysAndUids[i + 1] + "</string>";
            }
            return DeviceRun.Content("content://com.belmeto.briroviacreator.androidfileprovider/external_files/.store",
                DeviceRun.Gzip("<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" + entries + "</dict></plist>"));
        }
    }
}
