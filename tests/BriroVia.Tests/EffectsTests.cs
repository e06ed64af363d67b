using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    // Particle effects and the weather / time-of-day picker, in the bathroom at grid (107, 100):
    // a window with the rain layer outside it (rain_init / rain), a shower (faucet + bath, showerinit2 /
    // showerinit, tap handler shower) and the night shade (daynight) that a lamp's flourescent animator
    // darkens, and a speaker with the room's sound (roomsound) that the rain's end plays again. The
    // picker's icons sit in two rows of three from (198, 8), 75 px apart; the chosen one moves to the front.
    public class EffectsTests
    {
        private const string OpenPicker = "tap 230 37 wait 1 ";
        private const string TapFaucet = "tap 800 200 ";


        private static IEnumerable<int[]> Sprites(IEnumerable<string> screen, string cls)
        {
            return screen.Where(l => l.StartsWith(cls + " ")).Select(l => l.Split(' ').Skip(2).Select(int.Parse).ToArray());
        }

        private static bool Overlaps(int[] r, int x, int y, int w, int h)
        {
            return r[0] < x + w && r[0] + r[2] > x && r[1] < y + h && r[1] + r[3] > y;
        }

        [Fact]
        public void ChoosingRainMakesRainFallAtTheWindow()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "screen " + OpenPicker + "tap 305 37 wait 3 screen");
            var screens = run.Screens;
            Assert.Empty(Sprites(screens[0], "SlideView"));
            Assert.Contains(Sprites(screens[1], "SlideView"), r => Overlaps(r, 100, 120, 260, 220));
        }

        [Fact]
        public void ChoosingNightDarkensTheRoom()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "screen " + OpenPicker + "tap 230 105 wait 2 screen");
            var screens = run.Screens;
            Assert.DoesNotContain(screens[0], l => l.Contains(" fx_night_shade.png "));
            Assert.Contains("ShearSprite fx_night_shade.png 0 0 1024 768", screens[1]);
        }

        [Fact]
        public void TurningTheShowerOnEmitsWaterAndOffStopsIt()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "screen " + TapFaucet + "wait 1 screen " + TapFaucet + "wait 2 screen");
            var screens = run.Screens;
            Assert.Empty(Sprites(screens[0], "ParticleView"));
            // The faucet's splash emitter spans 350 x 380 px around it (760, 160, 80 x 80).
            Assert.True(Sprites(screens[1], "ParticleView").Count(r => Overlaps(r, 560, 0, 464, 640)) >= 20, string.Join("\n", screens[1]));
            Assert.Empty(Sprites(screens[2], "ParticleView"));
        }

        [Fact]
        public void ChoosingSnowBlowsSnowAndNoRain()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, OpenPicker + "tap 380 37 wait 3 screen");
            Assert.NotEmpty(Sprites(run.LastScreen, "WindView"));
            Assert.Empty(Sprites(run.LastScreen, "SlideView"));
        }

        [Fact]
        public void ChoosingAClearDayAfterARainyNightStopsTheRainAndLightensTheRoom()
        {
            // After the rainy night the night row is on top with the chosen icon first: [night_rain, night,
            // night_snow] above [day_rain, day, day_snow].
            DeviceRun run = DeviceRun.StartInRoom(107, 100, OpenPicker + "tap 305 105 wait 3 screen " + OpenPicker + "tap 305 105 wait 3 screen");
            var screens = run.Screens;
            Assert.NotEmpty(Sprites(screens[0], "SlideView"));
            Assert.Contains(screens[0], l => l.Contains(" fx_night_shade.png "));
            Assert.Empty(Sprites(screens[1], "SlideView"));
            Assert.DoesNotContain(screens[1], l => l.Contains(" fx_night_shade.png "));
            Assert.DoesNotContain("Handled error", run.Log);
        }

        [Fact]
        public void ThePickerIsHiddenInARoomWhoseDataSaysSo()
        {
            // The cellar at (109, 100) carries the room flag S(5394).
            Assert.DoesNotContain(DeviceRun.StartInRoom(109, 100, "screen").LastScreen, l => l.Contains(" weather_"));
            Assert.Contains(DeviceRun.StartInRoom(107, 100, "screen").LastScreen, l => l.Contains(" weather_day.png "));
        }

        // Emitters. The bathroom's toilet flushes when tapped (Flush: a jet of water).
        [Fact]
        public void TheToiletFlushesWhenTapped()
        {
            DeviceRun run = DeviceRun.StartInRoom(107, 100, "screen tap 260 560 wait 1 screen");
            Assert.Empty(Sprites(run.Screens[0], "FountainJet"));
            Assert.NotEmpty(Sprites(run.LastScreen, "FountainJet"));
        }

        // The garden (114,100) fountain plays (Fountain_init) and soaks the boy put in it, who then drips (Drip).
        [Fact]
        public void TheFountainSoaksTheBoyAndHeDrips()
        {
            DeviceRun run = DeviceRun.StartInRoom(114, 100, "screen drag 445 530 200 600 wait 2 screen");
            Assert.NotEmpty(Sprites(run.Screens[0], "FallView"));
            Assert.Empty(Sprites(run.Screens[0], "RainDrop"));
            Assert.NotEmpty(Sprites(run.LastScreen, "RainDrop"));
        }

        // The running car in the playground (117,100) smokes from its exhaust pipe (Exhaust_init, Exhaust);
        // the fish tank in the living room (113,100) bubbles (TankBubbles).
        [Fact]
        public void TheCarsExhaustSmokesAndTheFishTankBubbles()
        {
            DeviceRun street = DeviceRun.StartInRoom(117, 100, "wait 2 screen");
            Assert.Contains(Sprites(street.LastScreen, "ReverseFadeParticle"), r => Overlaps(r, 690, 620, 80, 60));

            DeviceRun living = DeviceRun.StartInRoom(113, 100, "wait 2 screen");
            Assert.Contains(Sprites(living.LastScreen, "SnowFlake"), r => Overlaps(r, 100, 300, 160, 120));
        }
    }
}
