// Stand-in for Xamarin.Android's Android.Views: no screen, views keep the flags they are given.
using Android.Content;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
    }
}
