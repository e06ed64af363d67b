using TouchInput;

namespace Items
{
    // An icon of the weather / time-of-day picker (GameScene.CreateAnchor): a button standing for
    // one choice. The flags are named as DeviceEnvironment names the settings they set:
    // IsMuted = day (night when false), IsRecording = rain, IsDebug = snow.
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

        // Day (true) or night (false).
        public bool IsMuted
        {
            get { return isMuted; }
        }

        // Rain.
        public bool IsRecording
        {
            get { return isRecording; }
        }

        // Snow.
        public bool IsDebug
        {
            get { return isDebug; }
        }
    }
}
