using System;
using App.Sync;
using AppUtilities;
using BriroVia;

namespace Notification
{
    // The change hub: every DHObject mutation, re-parenting and removal, and every change of an
    // object view's look, is passed on to the handlers listening here (the shared-play session
    // mirrors them to other devices). IsActive tells the object code that this device is following
    // another device's house, so local set-up (stacks, physics) must be left to that device.
    internal class ObjectHandlers
    {
        private static ObjectHandlers shared;

        // A value of the object changed (after DHObject.Updated and the value setters).
        public event Action<DHObject> ObjectChanged;

        // The object was put back, dropped, worn or taken off: its holder and place changed.
        public event Action<DHObject> ObjectReset;

        // The object with this uuid was destroyed.
        public event Action<string> ObjectRemoved;

        // The view's look (image, clothes tried on) changed.
        public event Action<ObjectView> ViewChanged;

        private ObjectHandlers()
        {
        }

        public static ObjectHandlers GetSharedHandler()
        {
            if (shared == null)
            {
                shared = new ObjectHandlers();
            }
            return shared;
        }

        // True while this device follows the house of another device in a shared session.
        public bool IsActive
        {
            get { return DeviceEnvironment.GetSyncSession().IsFollowing; }
        }

        public static void ProcessDHObject(DHObject changed)
        {
            if (changed == null)
            {
                return;
            }
            Action<DHObject> handlers = GetSharedHandler().ObjectChanged;
            if (handlers != null)
            {
                handlers(changed);
            }
        }

        public static void ResetDHObject(DHObject moved)
        {
            if (moved == null)
            {
                return;
            }
            Action<DHObject> handlers = GetSharedHandler().ObjectReset;
            if (handlers != null)
            {
                handlers(moved);
            }
        }

        public static void ApplyState(ObjectView view)
        {
            if (view == null)
            {
                return;
            }
            Action<ObjectView> handlers = GetSharedHandler().ViewChanged;
            if (handlers != null)
            {
                handlers(view);
            }
        }

        // Reports the removal of the object with this uuid (log and handlers).
        public static void LogMessage(string uuid)
        {
            AppHelper.InitLogging("Object removed " + uuid);
            Action<string> handlers = GetSharedHandler().ObjectRemoved;
            if (handlers != null)
            {
                handlers(uuid);
            }
        }
    }
}
