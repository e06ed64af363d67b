using System;
using System.IO;
using System.Collections.Generic;
using CocosSharp;
using BriroVia;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
#pragma warning disable CS0169 //The field ''field name'' is never used
#pragma warning disable CS0649 //Field ''field name'' is never assigned to, and will always have its default value ''value''

namespace App.Sync
{
    partial class DeviceEnvironment
    {
        private Collections2.ObjectList PendingEntries;
        private Clocks.ClockSource activeScene;
        private Storage.PropertyBag dataStore;
        private Dictionary<string, bool> detectedFlags;
        private Dictionary<string, bool> expectedFlags;
        private DateTime LastCheck;
        private bool hasMismatch;
        private float cacheTimeout;
        private float scaleY;
        private float[] scratchBuffer;
        private int counter;
        private Dictionary<string, WeakReference> TextureCache;
        private Dictionary<string, WeakReference> DataCache;
        private Dictionary<string, WeakReference> ObjectCache;
        private List<DHObject> activeObjects;
        private List<DHObject> activeObjects2;
        private Dictionary<string, DHObject> objectsById;
        private CCRawList<Levels.Room2> roomSlots;
        private CCRawList<DHObject> objectSlots;
        private bool isLoaded2;
        private bool flushPending;
        private Storage.PropertyBag cachedInput;

        private static Dictionary<string, CCSize> pageSizes;
        public static Android.App.Activity CurrentActivity;
        private static bool isEnabled;
        private static bool isInitialized;
        private long timestamp;
        private string label;
        private double opacity;
        private double rotation;
        private double alpha;
        private static GamePlacement.GameScene options;
        private static DHObject selectedObject;
        private static Dictionary<string, DHObject> objectIndex;
        private static Behaviors.ObjectPager profile;
        private static bool isLoaded;
        private static float frameScale;
        private static bool isMuted;
        private static bool isRecording;
        private static bool isDebug;
        private static float masterVolume;
        private float[] sampleBuffer;
        private int viewportWidth;
        private int viewportHeight;
        private float playbackRate;
        private int channel;
        private float volume;
        private static float timeScale;
        private int frameCount;
        private bool isReady;
        private bool isActive;
        private Core.Collections.RingBuffer<float> sampleQueue;
        private Android.Media.AudioRecord recorder;

        private static DeviceEnvironment Instance;
        private static int[] SampleRates = new int[] { 8000, 11025, 22050, 44100 };
        internal static DeviceEnvironment CurrentContext;

        public static float GetOriginOffset()
        {
            return 0f;
        }

        public static bool IsAlwaysTrue()
        {
            return true;
        }

        private static bool IsAlwaysFalse()
        {
            return false;
        }

        public static void IndexObject(DHObject item)
        {
            if (item.ObjectId == 0)
            {
                return;
            }
            GetInstance().objectSlots[item.ObjectId] = item;
            GetInstance().activeObjects.Remove(item);
        }

        public static void MarkChanged(DHObject item)
        {
            TrackObject(item, false);
        }

        public static void TrackObject(DHObject item, bool save)
        {
            if (item.changed)
            {
                return;
            }
            if (GetInstance().isLoaded2 && !save)
            {
                return;
            }
            item.changed = true;
            GetInstance().activeObjects.Add(item);
        }

        public static void RetireObject(DHObject item)
        {
            GetInstance().activeObjects.Remove(item);
            if (item.ObjectId > 0)
            {
                GetInstance().activeObjects2.Add(item);
            }
        }

        public static CCSize GetImageSize(string a)
        {
            if (pageSizes.TryGetValue(a, out CCSize size))
            {
                return size;
            }

            string extension = Path.GetExtension(a);
            if (!extension.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11892)))
            {
                Frames.SpriteCache texture = LoadTexture(a);
                pageSizes[a] = texture.GetContentSize();
                return texture.GetContentSize();
            }

            Stream stream = AppUtilities.AppHelper.OpenAsset(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(35068) + a);
            if (stream == null)
            {
                CCSpriteFrame frame = CCSpriteFrameCache.SharedSpriteFrameCache[a];
                size = new CCSize(0f, 0f);
                if (frame != null)
                {
                    size = frame.ContentSize;
                }
                pageSizes[a] = size;
                return size;
            }

            byte[] head = new byte[40];
            stream.Read(head, 0, 40);
            stream.Close();
            stream.Dispose();

            byte[] pngIHDR = System.Text.Encoding.ASCII.GetBytes(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(35104));
            if (BytesMatch(head, 28, pngIHDR, 4))
            {
                uint skinWidth = head[35] + ((uint)head[34] << 8);
                uint skinHeight = head[39] + ((uint)head[38] << 8);
                size = new CCSize(skinWidth, skinHeight);
                pageSizes[a] = size;
                return size;
            }
            if (BytesMatch(head, 12, pngIHDR, 4))
            {
                uint skinWidth = head[19] + ((uint)head[18] << 8);
                uint skinHeight = head[23] + ((uint)head[22] << 8);
                size = new CCSize(skinWidth, skinHeight);
                pageSizes[a] = size;
                return size;
            }

            return LoadTexture(a).GetContentSize();
        }

        private static bool BytesMatch(byte[] a, int offSetA, byte[] b, int size)
        {
            for (int n = 0; n < size; n++)
            {
                if (a[offSetA] != b[n]) return false;
                offSetA++;
            }
            return true;
        }

        private string GetVersionString()
        {
            return Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(35116);
        }

        private static bool IsDisabled()
        {
            return false;
        }

        public static Frames.SpriteCache LoadTexture(string a)
        {
            Frames.SpriteCache texture = Frames.SpriteCache.CreateFromName(a);
            return texture;
        }

        public long Timestamp { get => timestamp; set => timestamp = value; }

        public string Label { get => label; private set => label = value; }

        public bool IsPaused => flushPending;

        public bool IsTracking => isLoaded2;

        public bool IsEnabled() => isEnabled;

        public Clocks.ClockSource ActiveScene { get => activeScene; set => activeScene = value; }

        public double Opacity { get => opacity; set => opacity = value; }

        public double Rotation { get => rotation; set => rotation = value; }

        public double Alpha { get => alpha; set => alpha = value; }

        public static GamePlacement.GameScene Options { get => options; set => options = value; }

        public static DHObject SelectedObject { get => selectedObject; set => selectedObject = value; }

        public static Dictionary<string, DHObject> ObjectIndex { get => objectIndex; private set => objectIndex = value; }

        public static Behaviors.ObjectPager Profile { get => profile; set => profile = value; }

        public static bool IsLoaded { get => isLoaded; private set => isLoaded = value; }

        public static float FrameScale { get => frameScale; set => frameScale = value; }

        public static bool IsMuted { get => isMuted; set => isMuted = value; }

        public static bool IsRecording { get => isRecording; set => isRecording = value; }

        public static bool IsDebug { get => isDebug; set => isDebug = value; }

        public static float MasterVolume { get => masterVolume; set => masterVolume = value; }

        public float[] SampleBuffer { get => sampleBuffer; set => sampleBuffer = value; }

        public int ViewportWidth { get => viewportWidth; set => viewportWidth = value; }

        public int ViewportHeight { get => viewportHeight; set => viewportHeight = value; }

        public float PlaybackRate { get => playbackRate; private set => playbackRate = value; }

        public int Channel { get => channel; private set => channel = value; }

        public float Volume { get => volume; private set => volume = value; }

        public static float TimeScale { get => timeScale; set => timeScale = value; }

        public int FrameCount { get => frameCount; set => frameCount = value; }

        public bool IsReady { get => isReady; private set => isReady = value; }

        public Core.Collections.RingBuffer<float> SampleQueue { get => sampleQueue; private set => sampleQueue = value; }

        public static int GetOne()
        {
            return 1;
        }

        public static void EnableLoaded()
        {
            IsLoaded = true;
        }

        private static float GetUnitScale()
        {
            return 1f;
        }

        public Storage.PropertyBag GetInput()
        {
            return dataStore;
        }

        public static DeviceEnvironment GetInstance()
        {
            if (Instance == null) Instance = new DeviceEnvironment();
            return Instance;
        }
    }
}
