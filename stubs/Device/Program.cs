// Stand-in for the phone: a console program that starts the app as Android would and takes steps from its arguments.
using System;
using System.Collections.Generic;
using System.IO;

namespace Device
{
    public static class Program
    {
        // Device [--activity Full.Type.Name] [--data DIR] [--assets DIR] [--fast] [--extra KEY=VALUE]... [--install NAME,CODE,VERSION[,ACTION...]]... [--wifi on] [--mic WAV] [--content URI=FILE]... steps...
        public static int Main(string[] args)
        {
            string activity = null;
            string data = null;
            string assets = null;
            string mic = null;
            bool fast = false;
            bool wifi = false;
            var extras = new List<string>();
            var installs = new List<string>();
            var contents = new List<string>();
            var steps = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--activity":
                        activity = Value(args, ref i);
                        break;
                    case "--data":
                        data = Value(args, ref i);
                        break;
                    case "--assets":
                        assets = Value(args, ref i);
                        break;
                    case "--extra":
                        extras.Add(Value(args, ref i));
                        break;
                    case "--install":
                        installs.Add(Value(args, ref i));
                        break;
                    case "--mic":
                        mic = Value(args, ref i);
                        break;
                    case "--content":
                        contents.Add(Value(args, ref i));
                        break;
                    case "--wifi":
                        wifi = Value(args, ref i) == "on";
                        break;
                    case "--fast":
                        fast = true;
                        break;
                    default:
                        steps.Add(args[i]);
                        break;
                }
            }
            try
            {
                var phone = new Phone(data, assets) { RealTime = !fast };
                Android.DeviceSettings.WifiEnabled = wifi;
                foreach (string install in installs)
                {
                    string[] p = install.Split(',');
                    phone.InstallPackage(p[0], int.Parse(p[1]), p[2], p[3..]);
                }
                foreach (string content in contents)
                {
                    int split = content.LastIndexOf('=');
                    phone.PutContent(content.Substring(0, split), File.ReadAllBytes(content.Substring(split + 1)));
                }
                if (mic != null)
                {
                    phone.HearWav(File.ReadAllBytes(mic));
                }
                foreach (string extra in extras)
                {
                    phone.LaunchExtras[extra.Split('=')[0]] = extra.Substring(extra.IndexOf('=') + 1);
                }
                phone.Launch(activity);
                phone.Run(steps);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        private static string Value(string[] args, ref int i)
        {
            if (i + 1 >= args.Length)
            {
                throw new ArgumentException(args[i] + " needs a value");
            }
            return args[++i];
        }
    }
}
