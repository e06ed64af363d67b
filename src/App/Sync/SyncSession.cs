using AppUtilities;
using GamePlacement;
using Levels;

namespace App.Sync
{
    // The shared-play session (DeviceEnvironment.GetSyncSession). What a local touch makes the house
    // view do (follow an object into the next room, scroll a wide room) is sent through it, so that
    // every device of a shared session does the same; the device that sends does it too. This build
    // has no transport to other devices (no network): the session has no peers and only carries
    // the commands out here.
    internal class SyncSession
    {
        // True while this device follows another device's house; without peers it never does.
        public bool IsFollowing { get; }

        // Shows the room (at the page, 512 px steps) that an object was taken into.
        public void SendRoomChange(Room2 room, int page, bool force)
        {
            GameScene scene = Send("room change");
            if (scene != null && room != null)
            {
                scene.PlaceTileAt(room, page, force);
            }
        }

        // Scrolls a wide room one page back (or shows the room on the left).
        public void SendPreviousPage()
        {
            GameScene scene = Send("previous page");
            if (scene != null)
            {
                scene.ShowPreviousTile();
            }
        }

        // Scrolls a wide room one page on (or shows the room on the right).
        public void SendNextPage()
        {
            GameScene scene = Send("next page");
            if (scene != null)
            {
                scene.ShowNextTile();
            }
        }

        private GameScene Send(string command)
        {
            AppHelper.InitLogging("Sync session: " + command);
            return DeviceEnvironment.Options;
        }
    }
}
