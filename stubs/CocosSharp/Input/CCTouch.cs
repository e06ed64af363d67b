// Stand-in for CocosSharp 1.6: touches, events and the all-at-once touch listener, dispatched front-most node first.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCTouch
    {
        internal CCTouch(int id, CCPoint locationOnScreen, CCPoint location)
        {
            Id = id;
            LocationOnScreen = locationOnScreen;
            PreviousLocationOnScreen = locationOnScreen;
            Location = location;
            PreviousLocation = location;
        }

        internal int Id { get; private set; }

        // Window pixels, origin top-left.
        public CCPoint LocationOnScreen { get; private set; }

        public CCPoint PreviousLocationOnScreen { get; private set; }

        // World (design) coordinates, origin bottom-left.
        public CCPoint Location { get; private set; }

        public CCPoint PreviousLocation { get; private set; }

        internal void MoveTo(CCPoint locationOnScreen, CCPoint location)
        {
            PreviousLocationOnScreen = LocationOnScreen;
            PreviousLocation = Location;
            LocationOnScreen = locationOnScreen;
            Location = location;
        }
    }

    public class CCEvent
    {
        internal CCEvent()
        {
        }

        internal bool IsStopped { get; set; }
    }

    public abstract class CCEventListener
    {
        internal CCEventListener()
        {
            IsEnabled = true;
        }

        internal bool IsEnabled { get; set; }
    }

    internal enum CCTouchPhase
    {
        Began,
        Moved,
        Ended,
        Cancelled
    }

    public class CCEventListenerTouchAllAtOnce : CCEventListener
    {
        public CCEventListenerTouchAllAtOnce()
        {
        }

        public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }

        public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }

        public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }

        public Action<List<CCTouch>, CCEvent> OnTouchesCancelled { get; set; }

        internal Action<List<CCTouch>, CCEvent> HandlerFor(CCTouchPhase phase)
        {
            switch (phase)
            {
                case CCTouchPhase.Began:
                    return OnTouchesBegan;
                case CCTouchPhase.Moved:
                    return OnTouchesMoved;
                case CCTouchPhase.Ended:
                    return OnTouchesEnded;
                default:
                    return OnTouchesCancelled;
            }
        }
    }

    // Delivers one phase of touches to the listeners of the running scene's nodes, front-most (last drawn) first.
    internal static class CCTouchDispatcher
    {
        internal static void Dispatch(CCScene scene, CCTouchPhase phase, List<CCTouch> touches)
        {
            if (scene == null || !scene.IsRunning)
            {
                return;
            }

            List<CCNode> drawOrder = new List<CCNode>();
            CollectInDrawOrder(scene, drawOrder);
            for (int i = drawOrder.Count - 1; i >= 0; i--)
            {
                CCNode node = drawOrder[i];
                List<CCEventListener> listeners = node.EventListeners;
                if (listeners == null || !node.IsRunning)
                {
                    continue;
                }

                CCEvent touchEvent = new CCEvent();
                foreach (CCEventListener listener in listeners.ToArray())
                {
                    CCEventListenerTouchAllAtOnce allAtOnce = listener as CCEventListenerTouchAllAtOnce;
                    if (allAtOnce == null || !allAtOnce.IsEnabled)
                    {
                        continue;
                    }

                    Action<List<CCTouch>, CCEvent> handler = allAtOnce.HandlerFor(phase);
                    if (handler != null)
                    {
                        handler(new List<CCTouch>(touches), touchEvent);
                    }

                    if (touchEvent.IsStopped)
                    {
                        return;
                    }
                }
            }
        }

        private static void CollectInDrawOrder(CCNode node, List<CCNode> result)
        {
            node.SortAllChildren();
            CCRawList<CCNode> children = node.Children;
            int i = 0;
            if (children != null)
            {
                for (; i < children.Count && children.Elements[i].ZOrder < 0; i++)
                {
                    CollectInDrawOrder(children.Elements[i], result);
                }
            }

            result.Add(node);
            if (children != null)
            {
                for (; i < children.Count; i++)
                {
                    CollectInDrawOrder(children.Elements[i], result);
                }
            }
        }
    }
}
