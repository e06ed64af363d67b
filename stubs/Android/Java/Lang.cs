// Stand-in for Xamarin.Android's Java.Lang: the root object and the Java exception types the code catches.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public void PrintStackTrace()
        {
            Console.Error.WriteLine(ToString());
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        internal Locale(string tag)
        {
            string[] parts = (tag ?? "").Split('-', '_');
            Language = parts[0].ToLowerInvariant();
            Country = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
        }

        public string Language { get; }

        public string Country { get; }
    }
}

namespace Java.Util.Concurrent
{
    // Imported by the code, nothing used: the namespace only has to exist.
    internal static class NamespacePlaceholder
    {
    }
}
