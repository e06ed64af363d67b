/*
 * Handles selection and placement in the scene: touch events go to placement, drags and drops are
 * closed out, and a pool of 20 marker nodes under PreviousSprite follows moved object views.
 * ViewReferences pairs each marker's child index with a weak reference to the view it follows.
 * RegisterMovedView claims or reuses a slot, and UnregisterView and CompactViewRefs release slots.
 * ReleaseSelection sets IsLoading and ClearSelectedNode acts only while it is set, then clears it,
 * so the two must run in that order. The remaining methods toggle the arrow buttons, swap the
 * delete button image and lay out the item rows.
 */
using System;
using System.Linq;
using CocosSharp;
using System.Runtime.CompilerServices;
using Levels;
using Effects2;
using TouchInput;
using AppUtilities;
using Nb4W4rDicAHvwKk6dq7;
using CGRect = BriroVia.CGRect;
using BriroVia;
using Input;
using Actions2;
using Frames;
using Rooms;
using Events;
using Items;
using Gameplay;
using SplashScreens;
using Timing;
using Behaviors;
using App.Sync;
using Conversion;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace GamePlacement
{
    using TouchPhase = global::TouchPhase.TouchPhase;
    partial class GameScene
    {
        /// <summary>
        /// Passes the event unchanged to UpdatePlacement.
        /// </summary>
        public void DispatchCommand (TouchEvent a)
        {
            UpdatePlacement (a);
        }
        
        /// <summary>
        /// Ends placement for moving views owned by the local touch by building an Ended touch
        /// aimed at each one, as if the finger had lifted.
        /// </summary>
        public void ApplyToGroup (PhysicsLayer a)
        {
            if (a == null)
                return;
          
            foreach (ViewSprite b in a.CollectDescendants ())
            {
                if (!(b is BriroVia.ObjectView))
                    continue;
                
                BriroVia.ObjectView c = (BriroVia.ObjectView)b;
                // A held object is skipped unless the view is a ghost; a ghost is then swapped for
                // the view it stands for.
                if (c.Object.IsHeld && c.GhostOf == null)
                    continue;
                
                if (c.GhostOf != null)
                    c = c.GhostOf;
                
                if (!c.Object.Moving)
                    continue;
                
                // This check and the unregistration below use the original descendant b, while the
                // built touch targets the resolved view c.
                if (!((BriroVia.ObjectView)b).MPCisLocalTouch)
                    continue;
                
                b.UnregisterTouches ();
                
                TouchHandler e = new TouchHandler ();
                e.TargetView = c;
                e.SetPhase (TouchPhase.Ended);
                
                UpdatePlacement (new TouchEvent (new ObjectItem[] { e }));
            }
        }
        
        public void ReleaseSelection ()
        {
            // IsLoading stops re-entry, so a second call before ClearSelectedNode does nothing.
            if (IsLoading)
                return;
            
            IsLoading = true;
            AppHelper.InitLogging ("MPC_END_SELECT_DROP");
            EndSelection ();
            
            CurrentRoom = null;
            Inventory.ClearViews();
            HudLayer.SetCurrentRoom(null);
            
            GameClock.GetInstance().EndDrop();
            
            Inventory.ClearCurrentEntry();
        }

        public void ClearSelectedNode ()
        {
            // Does nothing unless ReleaseSelection has set IsLoading.
            if (!IsLoading)
                return;

            AppHelper.InitLogging ("MPC_END_SELECT_DRAG");

            // The tile is captured and SelectedTile set to null before PlaceTileAt runs, so the
            // tile reaches it only as an argument.
            Room2 a = this.SelectedTile;
            this.SelectedTile = null;

            // The integer argument is parsed from a resource string by AppHelper.GetInt.
            PlaceTileAt (a, AppHelper.GetInt (StringResources.ReadResourceString (6604)), true);
            
            AppHelper.InitLogging ("Line 469: mpcSubscription = " + this.SelectedTile);
            
            IsLoading = false;
            
            GameClock.GetInstance().EndDrag();
        }

        private Boolean CanSelect ()
        {
            return true;
        }
        
        public Boolean IsSlotOccupied (Room2 a)
        {
            // True when the inventory already holds an item view for this room.
            return Inventory.FindItemView(a) != null;
        }

        private void ResetPlaceholder ()
        {
        }
        
        public void RegisterMovedView (BriroVia.ObjectView a, CCPoint b)
        {
            ScaleResetter c = new ScaleResetter ();
            
            if (a == null)
                return;
                
            if (a.Object.Destroyed)
                return;
            
            // Builds the pool on the first call: 20 empty slots and 20 invisible markers sized to
            // the sprite, each given child index f, which is how a marker is matched to its
            // ViewReferences slot.
            if (ViewReferences == null)
            {
                ViewReferences = new CCRawList<WeakReference> (20, false);
                
                SpriteCache e = SpriteCache.CreateFromName (StringResources.ReadResourceString (11622));
                
                for (int f = 0; f < 20; f++)
                {
                    ViewReferences[f] = null;
                    
                    SequenceNode n = new SequenceNode (CGRect.Make (0f, 0f, e.GetContentSize ().Width, e.GetContentSize ().Height));
                    n.SetCurrentItem (e);
                    PreviousSprite.AddSubview (n);
                    n.SetChildIndex (f);
                    n.SetNormalizedOpacity (0f);
                }
            }
            
            c.Node = null;
            int d = -1;
            
            // Looks for a marker already following this view; if several match, the last one wins.
            foreach (ViewSprite r in PreviousSprite.GetSubviews())
            {
                if (ViewReferences[r.GetChildIndex ()]?.Target != a)
                    continue;
                
                d = r.GetChildIndex ();
                c.Node = r;
            }

            if (d == -1)
            {
                // Claims the first slot whose weak reference is null or whose target has been
                // collected. Example: slots 0 and 1 alive and slot 2 collected gives d = 2, and
                // the marker with child index 2 is chosen. Until a slot is found, the marker with
                // index 0 is picked.
                for (int s = 0; s < 20 && d == -1; s++)
                {
                    if (ViewReferences[s]?.Target == null)
                    {
                        d = s;
                        ViewReferences[d] = new WeakReference (a);
                    }
                    
                    foreach (ViewSprite x in PreviousSprite.GetSubviews())
                    {
                        if (x.GetChildIndex () == (d < 0 ? 0 : d))
                            c.Node = x;
                    }
                }
                
                // The scale reset is animated over 0.2 seconds, and only when a slot is newly
                // claimed.
                ViewSprite.RunAnimation (0.2, c.ResetScale);
            }

            // The point is converted from CurrentRoom's coordinates into ZoomSprite's space before
            // the marker is moved.
            c.Node.SetLogicalPosition (ZoomSprite.ConvertPointFrom(b, CurrentRoom));
        }
        
        public void UnregisterView (BriroVia.ObjectView a)
        {
            SelectionClearer b = new SelectionClearer ();
            
            if (a == null) return;
            if (ViewReferences == null) return;
            
            b.Node = null;
            // c stays 0 unless a marker following the view is found.
            int c = 0;
            
            foreach (ViewSprite e in PreviousSprite.GetSubviews())
            {
                if (ViewReferences[e.GetChildIndex()]?.Target != a)
                    continue;
                
                c = e.GetChildIndex();
                b.Node = e;
            }
            
            // Animates ClearScale on the marker over 0.4 seconds before its slot is emptied.
            ViewSprite.RunAnimation(0.4, b.ClearScale);
            
            ViewReferences[c] = null;
        }
        
        public void CompactViewRefs ()
        {
            // Fades every marker out over 0.4 seconds and empties every slot; the marker nodes
            // stay in place for reuse.
            ViewSprite.RunAnimation(0.4, FadeOutContent);
            
            int a = 0;
            while (a < ViewReferences.Count)
            {
                ViewReferences[a] = null;
                a++;
            }
        }
        
        public void ShowHint ()
        {
            SpriteCache a = SpriteCache.CreateFromName (StringResources.ReadResourceString (11646));
            
            // Replaces ButtonDelete's image with a sprite named by a resource string.
            ButtonDelete.ConfigureSprite (a, default);
        }
        
        public void ShowWarning ()
        {
            SpriteCache a = SpriteCache.CreateFromName (StringResources.ReadResourceString (11686));
            
            ButtonDelete.ConfigureSprite (a, default);
        }
        
        public void ShowStatus ()
        {
            // Runs the same teardown as ReleaseSelection, without IsLoading or the clock, logging
            // before each step, then shows the current mode's overlay.
            AppHelper.InitLogging(StringResources.ReadResourceString (11742));
            CurrentRoom = null;
            
            AppHelper.InitLogging(StringResources.ReadResourceString (11748));
            Inventory.ClearViews();
            
            AppHelper.InitLogging(StringResources.ReadResourceString (11754));
            HudLayer.SetCurrentRoom(null);
            
            AppHelper.InitLogging(StringResources.ReadResourceString (11760));
            Inventory.ClearCurrentEntry();
            
            AppHelper.InitLogging(StringResources.ReadResourceString (11766));
            CurrentMode.ShowOverlay();
            
            AppHelper.InitLogging(StringResources.ReadResourceString (11772));
        }
        
        void UpdateHighlights ()
        {
            // The Up button is visible and touchable when a tile exists at offset (-1, 0) from the
            // selection or the inventory is past its first page; Down is always enabled.
            if (DeviceEnvironment.GetInstance().FindNeighborTile (SelectedTile, -1, 0) != null || Inventory.GetPageIndex() > 0)
            {
                ButtonUp.SetNormalizedOpacity(1f);
                ButtonUp.EnableTouch(true);
            }
            else
            {
                ButtonUp.SetNormalizedOpacity(0f);
                ButtonUp.EnableTouch(false);
            }

            ButtonDown.EnableTouch(true);
            ButtonDown.SetNormalizedOpacity(1f);
        }
        
        void UpdateCapacityHighlight ()
        {
            // The Down button's neighbor offset grows with the inventory size: a GetMaxIndex of 4
            // gives 1 + 4 / 2 = 3 in integer division. It also shows while the page index is below
            // that maximum.
            if (DeviceEnvironment.GetInstance().FindNeighborTile (SelectedTile, 1 + Inventory.GetMaxIndex () / 2, 0) != null || Inventory.GetPageIndex() < Inventory.GetMaxIndex ())
            {
                ButtonDown.SetNormalizedOpacity(1f);
                ButtonDown.EnableTouch(true);
            }
            else
            {
                ButtonDown.SetNormalizedOpacity(0f);
                ButtonDown.EnableTouch(false);
            }

            ButtonUp.EnableTouch(true);
            ButtonUp.SetNormalizedOpacity(1f);
        }
        
        void LayoutPendingItems ()
        {
            // Lays out two rows at 0.9 scale, 75 units apart; for example, the third pending item
            // sits at x = 150. IsMuted swaps which row sits at y 67.5 and which at y 0.
            Int32 a = 0;
            
            foreach (ItemData b in pendingItems)
            {
                b.SetTouchEnabled (true);
                b.SetNormalizedOpacity (1f);
                b.SetLogicalPosition (new CCPoint (a * 75f, DeviceEnvironment.IsMuted ? 0f : 67.5f));
                b.SetUniformBaseScale (0.9f);
                a++;
            }
            
            a = 0;
            
            foreach (ItemData b in activeItems)
            {
                b.SetTouchEnabled (true);
                b.SetNormalizedOpacity (1f);
                b.SetLogicalPosition (new CCPoint (a * 75f, DeviceEnvironment.IsMuted ? 67.5f : 0));
                b.SetUniformBaseScale (0.9f);
                a++;
            }
        }
        
        /// <summary>
        /// Used by CompactViewRefs as the animation body that hides every marker.
        /// </summary>
        private void FadeOutContent ()
        {
            foreach (ViewSprite a in PreviousSprite.GetSubviews())
            {
                a.SetNormalizedOpacity(0f);
            }
        }
        
        private sealed partial class DoorOpenSequence
        {
            public Room2 Node;
            public GameScene Owner;
        }
    }
}
