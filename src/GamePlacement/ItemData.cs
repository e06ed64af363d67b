using TouchInput;

namespace Items
{
    /// <summary>
    /// An icon of the weather / time-of-day picker (GameScene.CreateAnchor): a button standing for
    /// one choice. The flags are named as DeviceEnvironment names the settings they set:
    /// IsMuted = day (night when false), IsRecording = rain, IsDebug = snow.
    /// </summary>
    internal class ItemData : GestureNode
    {
        private readonly bool isMuted;
        private readonly bool isRecording;
        private readonly bool isDebug;

        public ItemData(bool isMuted, bool isRecording, bool isDebug)
        {
            this.isMuted = isMuted;
            this.isRecording = isRecording;
            this.isDebug = isDebug;
        }

        /// <summary>Day (true) or night (false).</summary>
        public bool IsMuted
        {
            get { return isMuted; }
        }

        /// <summary>Rain.</summary>
        public bool IsRecording
        {
            get { return isRecording; }
        }

        /// <summary>Snow.</summary>
        public bool IsDebug
        {
            get { return isDebug; }
        }
    }
}
