using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Physics, in the lab at grid (108, 100): a ball (ignores_floor, circle, drag physics) resting
    // on the room's bottom edge with its centre at (200, 743) (the circle's radius is w / 1.6 / 2 = 25 px),
    // and a Newton's cradle (newtons_cradle_init) whose five balls hang from (563..636, 310) with their
    // centres on y = 400.
    public class PhysicsTests
    {
        private static string Frames(int count, double seconds)
        {
            return string.Concat(Enumerable.Repeat("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " screen ", count));
        }

        // The centres of the sprites showing `image` in every `screen` block of the run, in order.
        private static List<(float X, float Y)[]> Centres(DeviceRun run, string image)
        {
            return run.Output.Split("--- screen").Skip(1).Select(b => b.Split('\n').Select(l => l.Trim().Split(' '))
                .Where(p => p.Length == 6 && p[1] == image)
                .Select(p => (int.Parse(p[2]) + int.Parse(p[4]) / 2f, int.Parse(p[3]) + int.Parse(p[5]) / 2f)).ToArray()).ToList();
        }

        [Fact]
        public void ABallDroppedInMidAirFallsBouncesAndRestsOnTheFloor()
        {
            DeviceRun run = DeviceRun.StartInRoom(108, 100, "drag 200 743 200 300 screen " + Frames(30, 0.1) + "wait 3 screen wait 0.5 screen");
            float[] y = Centres(run, "fx_ball.png").Select(c => c[0].Y).ToArray();
            Assert.True(y[0] < 400, "lifted: " + string.Join(" ", y));
            int landed = Array.FindIndex(y, v => v > 730);
            Assert.True(landed > 0, "falls to the floor: " + string.Join(" ", y));
            Assert.True(y.Skip(landed).Min() < 680, "bounces: " + string.Join(" ", y));
            Assert.InRange(y[y.Length - 1], 738f, 748f);
            Assert.Equal(y[y.Length - 2], y[y.Length - 1]);
        }

        [Fact]
        public void ADraggedBallFollowsTheFinger()
        {
            DeviceRun run = DeviceRun.StartInRoom(108, 100, "drag 200 743 600 450 screen");
            (float X, float Y) ball = Centres(run, "fx_ball.png").Last()[0];
            Assert.True(Math.Abs(ball.X - 600) < 60 && Math.Abs(ball.Y - 450) < 60, run.Output);
        }

        [Fact]
        public void TheRoomsWallsKeepAFlungBallInside()
        {
            DeviceRun run = DeviceRun.StartInRoom(108, 100, "drag 200 743 900 200 " + Frames(30, 0.1));
            List<(float X, float Y)[]> frames = Centres(run, "fx_ball.png");
            Assert.Contains(frames, f => f[0].X > 900);
            foreach ((float X, float Y)[] frame in frames)
            {
                Assert.InRange(frame[0].X, 0f, 1024f);
                Assert.InRange(frame[0].Y, 0f, 768f);
            }
        }

        [Fact]
        public void PullingTheFirstCradleBallKnocksOutTheLastOneOnly()
        {
            DeviceRun run = DeviceRun.StartInRoom(108, 100, "screen drag 563 400 490 370 " + Frames(12, 0.1));
            List<(float X, float Y)[]> frames = Centres(run, "fx_cradle_ball.png");
            Assert.Equal(new[] { 563f, 581f, 600f, 618f, 636f }, frames[0].Select(c => c.X).OrderBy(x => x));
            Assert.All(frames[0], c => Assert.Equal(400f, c.Y));
            Assert.Contains(frames.Skip(1), f => f.Max(c => c.X) > 650);
            Assert.All(frames.Skip(1), f => Assert.InRange(f.Select(c => c.X).OrderBy(x => x).ElementAt(2), 596f, 608f));
        }

        // A contact fires the collision interactions of both bodies, also when the other body has none:
        // a plain ball falls onto a clacking ball (cradle_ball) in a room of the test's own copy of the assets.
        [Fact]
        public void ABallWithoutInteractionsFallingOnACradleBallClacksIt()
        {
            string[] physics = { "shape", "circle", "movable", "<true/>", "drag", "physics", "ignores_floor", "<true/>" };
            string[] assets = DeviceRun.AssetsWithRoom("an_room_house.png", DeviceRun.Thing(4043, "plain_ball", "fx_ball.png", 460, 100, 80, 80, physics)
                + DeviceRun.Thing(4044, "clack_ball", "fx_cradle_ball.png", 470, 650, 60, 60, physics.Concat(new[] { "sound", "fx_clack",
                    "interactions", "<array><dict><key>name</key><string>cradle_ball</string><key>collision</key><true/></dict></array>" }).ToArray()));
            DeviceRun run = DeviceRun.StartInRoom(166, 100, "wait 2 screen", null, assets);
            Assert.True(run.ExitCode == 0, run.Errors);
            Assert.Contains("Playing sound effect: fx_clack", run.Log);
        }
    }
}
