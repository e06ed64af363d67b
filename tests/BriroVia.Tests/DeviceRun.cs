using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace BriroVia.Tests
{
    // Runs the program on the device (stubs/Device) in its own process, as the README's start command
    // does, so every run starts from a fresh process; the screen lines and the data folder are what a
    // test looks at.
    internal sealed class DeviceRun
    {
        private DeviceRun(string dataDir, int exitCode, string output, string errors)
        {
            DataDir = dataDir;
            ExitCode = exitCode;
            Output = output;
            Errors = errors;
        }

        public string DataDir { get; }

        public int ExitCode { get; }

        public string Output { get; }

        public string Errors { get; }

        // Every `screen` of the run, in order: each a list of "Class image x y w h" lines.
        public IReadOnlyList<IReadOnlyList<string>> Screens
        {
            get
            {
                return Output.Split("--- screen").Skip(1)
                    .Select(b => (IReadOnlyList<string>)b.Split('\n').Select(l => l.Trim()).Where(l => l.Split(' ').Length == 6).ToList()).ToList();
            }
        }

        // The sprites the last `screen` step printed.
        public IReadOnlyList<string> LastScreen => Screens.LastOrDefault() ?? new List<string>();

        // The game's log (cache/log.txt), empty when none was written.
        public string Log
        {
            get
            {
                string path = Path.Combine(DataDir, "cache", "log.txt");
                return File.Exists(path) ? File.ReadAllText(path) : "";
            }
        }

        // The rectangle (x, y, w, h) of the first sprite drawing `image` on `screen`, or null.
        public static int[] Box(IEnumerable<string> screen, string image)
        {
            string line = screen.FirstOrDefault(l => l.Split(' ')[1] == image);
            return line == null ? null : line.Split(' ').Skip(2).Select(int.Parse).ToArray();
        }

        // The play state file the game saves (gzip XML plist); saves come at least 15 s apart.
        public string SavedState()
        {
            string path = Path.Combine(DataDir, "files" + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6954), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38856));
            using (var gzip = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip))
            {
                return reader.ReadToEnd();
            }
        }

        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "briro-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A file another app of the suite shares in its folder (`package`) of the shared storage, as the app opens it.
        public static string SharedFile(string package, string name)
        {
            return "content://com.android.externalstorage.documents/document/primary%3AAndroid%2Fdata%2Fcom.daldetec.Brirovia%2Ffiles%2F" + package + "/" + name;
        }

        // The phone's --content value that publishes `data` under `uri`.
        public static string Content(string uri, byte[] data)
        {
            string path = Path.Combine(NewDataDir(), "content");
            File.WriteAllBytes(path, data);
            return uri + "=" + path;
        }

        // A gzip file of `text` (the suite's shared play states and family files).
        public static byte[] Gzip(string text)
        {
            return Gzip(Encoding.UTF8.GetBytes(text));
        }

        public static byte[] Gzip(byte[] data)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        // Starts the app with the room at grid (x, y) as the one to open (the preferences the game keeps
        // for the last room shown), taps play, then takes `steps`.
        public static DeviceRun StartInRoom(int x, int y, string steps, string dataDir = null, params string[] options)
        {
            dataDir = dataDir ?? NewDataDir();
            string prefs = Path.Combine(dataDir, "shared_prefs");
            Directory.CreateDirectory(prefs);
            File.WriteAllText(Path.Combine(prefs, "settings.xml"), "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n<map>\n"
                + "    <int name=\"level_no\" value=\"" + x + "\" />\n    <int name=\"storey\" value=\"" + y + "\" />\n"
                + "    <int name=\"page_index\" value=\"0\" />\n</map>\n");
            return Start("wait 2 tap 824 568 wait 2 " + steps, dataDir, options);
        }

        // The phone's options for a copy of the app's assets whose house has one more room, at grid (166, 100),
        // drawn with `image` and holding `objects` (object dicts of the plist): the shipped house holds
        // nothing made only for a test.
        public static string[] AssetsWithRoom(string image, string objects)
        {
            string source = Path.Combine(AppContext.BaseDirectory, "Assets");
            string dir = Path.Combine(Path.GetTempPath(), "briro-assets-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string house = Path.Combine(dir, "house.plist");
            string xml = File.ReadAllText(house);
            int end = xml.LastIndexOf("</array>");
            File.WriteAllText(house, xml.Substring(0, end) + "<dict><key>id</key><integer>56</integer><key>floor_index</key><integer>166</integer>"
                + "<key>room_in_floor</key><integer>100</integer><key>image</key><string>" + image + "</string><key>tag</key><string>StoresAppEnabled</string>"
                + "<key>w</key><integer>1024</integer><key>contentHeight</key><integer>768</integer><key>z</key><integer>56</integer><key>extra_rects</key>"
                + "<array><dict><key>x</key><integer>0</integer><key>y</key><integer>640</integer><key>w</key><integer>1024</integer><key>h</key><integer>128</integer></dict></array>"
                + "<key>objects</key><array>" + objects + "</array></dict>" + xml.Substring(end));
            return new[] { "--assets", dir };
        }

        // An object dict of the plist: `name` (also its type) drawn with `image` in a w x h box at (x, y), with `keys`
        // (a key and its value in turn: a string, or plist XML when it starts with "<").
        public static string Thing(int id, string name, string image, int x, int y, int w, int h, params string[] keys)
        {
            string xml = "<dict><key>id</key><integer>" + id + "</integer><key>name</key><string>" + name + "</string><key>type</key><string>" + name + "</string>"
                + "<key>image</key><string>" + image + "</string><key>image_file</key><string>" + image + "</string><key>x</key><integer>" + x + "</integer>"
                + "<key>y</key><integer>" + y + "</integer><key>w</key><integer>" + w + "</integer><key>h</key><integer>" + h + "</integer>";
            for (int i = 0; i < keys.Length; i += 2)
            {
                xml += "<key>" + keys[i] + "</key>" + (keys[i + 1].StartsWith("<") ? keys[i + 1] : "<string>" + keys[i + 1] + "</string>");
            }
            return xml + "</dict>";
        }

        // Starts the app with `steps` ("wait 2 tap 512 600 screen ...").
        public static DeviceRun Start(string steps, string dataDir = null, params string[] options)
        {
            dataDir = dataDir ?? NewDataDir();
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            info.ArgumentList.Add("--fast");
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(dataDir);
            foreach (string option in options)
            {
                info.ArgumentList.Add(option);
            }
            foreach (string step in steps.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                info.ArgumentList.Add(step);
            }
            using (Process process = Process.Start(info))
            {
                var errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(180000))
                {
                    process.Kill(true);
                    throw new TimeoutException("The device did not finish: " + steps);
                }
                return new DeviceRun(dataDir, process.ExitCode, output, errors.Result);
            }
        }
    }
}
