// Stand-in for MonoGame-Android's Microsoft.Xna.Framework: the game activity, Game.Activity, Color and PlayerIndex.
using System.Runtime.InteropServices;
using Android.OS;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One = 0
    }

    // Four bytes R, G, B, A in memory, as MonoGame's packed color (textures' GetData fills arrays of it).
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Color
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        public byte A
        {
            get => a;
            set => a = value;
        }
    }

    public class Game
    {
        // The activity hosting the game, published by AndroidGameActivity.OnCreate.
        public static AndroidGameActivity Activity { get; internal set; }
    }

    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
        }
    }
}
