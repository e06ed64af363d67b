// Stand-in for Xamarin.Android's Java.Lang.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
