// Stand-in for CocosSharp 1.6: the engine log, written to standard error.
using System;
using System.Globalization;

namespace CocosSharp
{
    public static class CCLog
    {
        public static void Log(string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            Console.Error.WriteLine("CocosSharp: " + text);
        }
    }
}
