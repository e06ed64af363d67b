using System.Collections.Generic;
using Conversion;

namespace Events
{
    // A touch event (UIEvent) handed to ViewSprite.TouchesBegan/Moved/Ended: the touches
    // (Input.TouchHandler items) taking part in it, first touch first.
    internal class TouchEvent
    {
        private readonly List<ObjectItem> touches;

        public TouchEvent(params ObjectItem[] touches)
        {
            this.touches = new List<ObjectItem>(touches);
        }

        public ObjectItem GetTouch()
        {
            return touches.Count > 0 ? touches[0] : null;
        }

        public void Add(ObjectItem touch)
        {
            touches.Add(touch);
        }

        public bool Contains(ObjectItem touch)
        {
            return touches.Contains(touch);
        }
    }
}
