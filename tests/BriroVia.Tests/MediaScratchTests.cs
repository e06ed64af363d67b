using System;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace BriroVia.Tests
{
    public class MediaScratchTests
    {
        private readonly ITestOutputHelper output;
        public MediaScratchTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            string steps = Environment.GetEnvironmentVariable("MEDIA_STEPS");
            if (steps == null) return;
            string[] xy = Environment.GetEnvironmentVariable("MEDIA_ROOM").Split(',');
            string dir = DeviceRun.NewDataDir();
            Directory.CreateDirectory(Path.Combine(dir, "shared_prefs"));
            File.WriteAllText(Path.Combine(dir, "shared_prefs", "settings.xml"), "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n<map>\n"
                + "    <int name=\"level_no\" value=\"" + xy[0] + "\" />\n    <int name=\"storey\" value=\"" + xy[1] + "\" />\n"
                + "    <int name=\"page_index\" value=\"0\" />\n</map>\n");
            var sw = new StringWriter();
            var phone = new Device.Phone(dir) { RealTime = false, Output = sw };
            phone.Launch();
            try { phone.Run("wait 2 tap 824 568 wait 2"); foreach (var part in steps.Split('|')) { if (part.StartsWith("sleep")) System.Threading.Thread.Sleep(int.Parse(part.Substring(6))); else phone.Run(part); } }
            catch (Exception e) { output.WriteLine("EXC " + e); }
            output.WriteLine(sw.ToString());
            var ov = App.Sync.DeviceEnvironment.GetCachedObject2("photocopier");
            foreach (var kv in App.Sync.DeviceEnvironment.ObjectIndex) { }
            Dump(output);
        }

        private static void Dump(ITestOutputHelper output)
        {
            var f = typeof(GamePlacement.GameScene).GetField("Inventory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var inv = (CocosSharp.CCNode)f.GetValue(App.Sync.DeviceEnvironment.Options);
            Walk(inv, 0, output);
        }

        private static void Walk(CocosSharp.CCNode n, int depth, ITestOutputHelper output)
        {
            if (n == null) return;
            string extra = n is BriroVia.ObjectView ov ? " obj=" + ov.Object?.Name + " hidden=" + ov.GetIsHidden() + " pos=" + ov.GetLogicalPosition() + " op=" + ov.GetNormalizedOpacity() + " anim=" + ov.Object?.animation_name + " subs=" + ov.GetSubviews().Count : "";
            if (n is Effects2.ViewSprite vs0 && !(n is BriroVia.ObjectView)) output.WriteLine(new string(' ', depth) + "VS " + n.GetType().Name + " vis=" + n.Visible + " hidden=" + vs0.GetIsHidden() + " sz=" + n.ContentSize + " scale=" + n.ScaleX + "," + n.ScaleY + " pres=" + vs0.Presenter?.Sprite?.ContentSize + " tex=" + vs0.Presenter?.Sprite?.Texture?.PixelsWide + " sprVis=" + vs0.Presenter?.Sprite?.Visible + " sprParent=" + vs0.Presenter?.Sprite?.Parent?.GetType().Name + " op=" + vs0.Presenter?.Sprite?.Opacity);
            if (n is BriroVia.ObjectView || depth < 2) output.WriteLine(new string(' ', depth) + n.GetType().Name + " vis=" + n.Visible + extra);
            if (n.Children != null) foreach (var c in n.Children) Walk(c, depth + 1, output);
        }
    }
}
