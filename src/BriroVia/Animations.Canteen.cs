/*
 * Animation handlers for canteen props: fork stacks, falling and taken forks, a spatula's carried
 * item, a refilling basket, tray perspective, and tray and plate stacks. Each static method takes
 * an ObjectView and changes its object's State, rotation, logical position, visibility or touch
 * flag, calling UpdateImage where the image must follow the State. The stack and basket
 * initialisers hide the objects already in a slot and hold copies of them in the same view.
 * Canteen_refresh_basket re-runs Canteen_init_basket and then prunes surplus copies. After an item
 * is taken from a stack, Take_tray and Take_plate make the item below it touchable.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using System.Linq;
using ExtensionMethods;

namespace BriroVia
{
    partial class Animations
    {
        
        #region fork
        
        /// <summary>
        /// Hides and disables the first object on "FORKINK" and uses it as a template. It then
        /// holds copies until the slot counts ten objects, template included, so three objects
        /// present gives seven copies. The slot must hold at least one object, because it[0] is
        /// read without a check.
        /// </summary>
        public static void Init_fork_stack(ObjectView view)
        {
            
            var it = (Collections2.ObjectList)view.Object.GetObjectsOn("FORKINK");
            
            DHObject first = (DHObject)it[0];
            
            var firstView = view.FindObjectView(first);
            firstView.SetIsHidden(true);
            firstView.SetTouchEnabled(false);
            
            int n = it.Count;
            
            while(n<10)
            {
                var i = first.Copy();
                
                var j = new ObjectView(i);
                
                view.Hold(j,"FORKINK");
                
                n+=1;
            }
        }
        

        /// <summary>
        /// Moving forks, and forks held by a "SINKPLACE"-type holder or by the fork place, are left
        /// alone. With an empty Position_state, a fork is laid down unless it already has a State
        /// and is rotated to -90. Any other Position_state stands the fork upright with an empty
        /// State.
        /// </summary>
        public static void Fork_fall(ObjectView fork)
        {
            if(fork.Object.Moving) return;
            
            if(fork.Object.Held)
            {
                if(fork.Object.Held_by.IsType("SINKPLACE"))
                {
                    return;
                }
                
                if(fork.Object.Held_by.Name.IsEqualToString(DH.RecipeDatabase.FORKPLACE))
                {
                    return;
                }
            }
        
            if(fork.Object.Position_state.IsEqualToString(""))
            {
                if(!fork.Object.State.IsEqualToString("") && fork.GetRotationAngle()==-90f)
                {
                    return;
                }
                
                // Raises the point by half the height before rotating: a center y of 100 with
                // height 40 gives 120.
                fork.SetLogicalPosition(new CCPoint(fork.Object.Center.X, fork.Object.Center.Y+fork.Object.Height/2f));
                fork.Object.State = "FORK";
                fork.UpdateImage();
                fork.SetRotationAngle(-90f);
                
                // Re-runs the holder setup once the fork is lying down.
                Holders.Fork(fork);
            }
            else if(fork.Object.Position_state.IsEqualToString("BLOCKEDTOP"))
            {
                fork.SetRotationAngle(0f);
                fork.Object.State = "";
            }
            else
            {
                fork.Object.State = "";
                fork.SetRotationAngle(0f);
            }
        }
        

        /// <summary>
        /// Moves the spatula's first subview to a target read from the spatula's values. The table
        /// values replace them when Position_state is empty.
        /// </summary>
        public static void Spatula(ObjectView spatula)
        {
            if(spatula.GetSubviews().Count==0) return;
            var placed = (ObjectView)spatula.GetSubviews()[0];
            
            float y;
            float x;
            
            y = spatula.Object.Value("HEIGHT");
            x = spatula.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13380));
            
            if(spatula.Object.Position_state.Equals(""))
            {
                y = spatula.Object.Value("HEIGHTTABLE");
                x = spatula.Object.Value("CENTERTABLE");
            }
            
            // Exact float comparison: only a view already at the precise target skips the update.
            if(x == placed.GetLogicalPosition().X)
            {
                if(y == placed.GetLogicalPosition().Y)
                {
                    return;
                }
            }
            
            // Center is written first so the object and its view report the same point.
            placed.Object.Center = new CCPoint(x,y);
            placed.SetLogicalPosition(placed.Object.Center);
        }
        
        /// <summary>
        /// Stands the fork upright and re-runs holders. Only when it is held by the view named as
        /// the fork place does it re-anchor at the center and request the fork effect.
        /// </summary>
        public static void Take_fork(ObjectView fork)
        {
            fork.SetRotationAngle(0);
            fork.Object.State = "";
            
            fork.UpdateImage();
            
            Holders.Fork(fork);
            
            if(!fork.Object.Held)
            {
                return;
            }
            
            ObjectView top = null;
            
            top=(ObjectView)fork.FindParentView();
            
            if(!top.Object.Name.IsEqualToString(DH.RecipeDatabase.FORKPLACE))
            {
                return;
            }
            
            fork.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.5f));
            
            fork.RoomView.GetOrCreateEffect(DH.RecipeDatabase.FORK, false);
        }
        
        #endregion
        
        #region tray, plates
        
        
        public static void Canteen_refresh_basket(ObjectView item)
        {
            if( !item.Object.Held) return;
            
            var basket = (ObjectView)item.FindParentView();
            if(!basket.Object.IsType(DH.RecipeDatabase.BASKET)) return;
            
            // Marks the item as moving, requests its holder effect and refills the basket before
            // pruning.
            item.Object.StartMoving();
            
            item.RoomView.GetOrCreateEffect(item.Object.String(DH.RecipeDatabase.HOLDERS), false);
            
            Canteen_init_basket((ObjectView)item.FindParentView());
            
            // Gathers every room object with the item's name, ascending by "NR", so index 0 has
            // the lowest NR.
            var objlist = new System.Collections.Generic.List<DHObject>(
                item.RoomView.Target.FindAllByName(item.Object.Name)
                    .OrderBy(i => i.Value("NR")).ToList()
            );
            
            if(item.Object.IsType("TABLE"))
            {
                // Iterates a copy because removing from the list being enumerated would throw.
                // Copies with anything on "TABLE" are spared from pruning.
                foreach(DHObject o in new List<DHObject>(objlist))
                {
                    if(((Collections2.ObjectList)o.GetObjectsOn("TABLE")).Count>0)
                    {
                        objlist.Remove(o);
                    }
                }
            }
            
            // Drop the oldest ones
            while(objlist.Count>5)
            {
                // With eight candidates, the three lowest-NR entries are removed and five remain.
                DHObject obj = objlist[0];
                
                var state = new BasketState();
                state.view = item.RoomView.FindObjectViewByObject(obj);
                
                // Objects without a view are destroyed directly; those with one fade out over 0.5
                // through BasketState callbacks.
                if(state.view==null)
                {
                    obj.Destroy();
                }
                else
                {
                    Effects2.ViewSprite.RunAnimationWithCallback(
                        0.5,
                        new Action(state.FadeOutAndDestroy),
                        new Action<bool>(state.DestroyView)
                    );
                }
                
                // Removal happens in both branches, so the loop always shrinks the list.
                objlist.RemoveAt(0);
            }
        }
        

        /// <summary>
        /// Hides every template on the table slot, then tops the basket slot up to eight random
        /// copies. An empty table slot leaves the basket untouched.
        /// </summary>
        public static void Canteen_init_basket(ObjectView view)
        {
            var items = (Collections2.ObjectList)view.Object.GetObjectsOn(DH.RecipeDatabase.TABLE);
            
            if(items.Count==0) return;
            
            for(int n=0; n<items.Count; n++)
            {
                ObjectView shown = view.FindObjectView((DHObject)items[n]);
                shown.SetIsHidden(true);
                shown.SetTouchEnabled(false);
            }
            
            // Fill the basket up to eight
            for(int i=((Collections2.ObjectList)view.Object.GetObjectsOn(DH.RecipeDatabase.BASKET)).Count; i<8; i++)
            {
                // The random value modulo the count picks a template; the count is non-zero
                // because of the early return.
                DHObject sprite = (DHObject)items[AppUtilities.AppHelper.NextRandomValue()%items.Count];
            
                DHObject obj2 = sprite.Copy();
            
                ObjectView v = new ObjectView(obj2);
                
                view.Hold(v, DH.RecipeDatabase.BASKET);
                // For a non-negative random value the offset spans -25 to 24, so width 200 and
                // random 137 give 100 + 37 - 25 = 112, with y fixed at -20.
                v.Object.Center = new CCPoint(
                    view.Object.Width/2f + AppUtilities.AppHelper.NextRandomValue()%50 - 25f,
                    -20f
                );
                
                v.SetLogicalPosition(v.Object.Center);
                
                obj2.Position_state = "BASKET"; 
                
                v.UpdateImage();
            }
        }
        

        public static void Tray_perspective(ObjectView tray)
        {
            bool heldBySink = false; 
            
            if(tray.Object.Held &&
                tray.Object.Held_by.Name.IsEqualToString(DH.RecipeDatabase.SINKPLACE))
            {
                heldBySink = true;
            }
            
            // A tray that is free and still, held by the sink place, or held by the table gets a
            // perspective image. Any other tray only has its State cleared, and only while it is
            // moving.
            if(!((!tray.Object.Held && !tray.Object.Moving) || (heldBySink)))
            {
                if(!tray.Object.IsHeld ||
                    !tray.Object.held_by.Name.IsEqualToString(DH.RecipeDatabase.TABLE))
                {
                    if(!tray.Object.Moving)
                    {
                        return;
                    }
                    
                    tray.Object.State = "";
                    tray.UpdateImage();
                    return;
                }
            }
            
            // Converts the tray position to room coordinates and divides by the room width: 300 on
            // a width of 1000 gives 0.3.
            float x = tray.FindParentView().ComputeConvertedPoint(tray.GetLogicalPosition(), tray.RoomView).X/tray.RoomView.GetFrameRect().Size.Width;
            
            
            // Five bands of 0.2 each; 0.3 falls in the second and selects TRAY_LEFT_2.
            if(x<0.2)
            {
                tray.Object.State = DH.RecipeDatabase.TRAY_LEFT_3;
            }
            else if(x<0.4)
            {
                tray.Object.State = DH.RecipeDatabase.TRAY_LEFT_2;
            }
            else if(x<0.6)
            {
                tray.Object.State = "";
            }
            else if(x<0.8)
            {
                tray.Object.State = DH.RecipeDatabase.TRAY_RIGHT_2;
            }
            else 
            {
                tray.Object.State = DH.RecipeDatabase.TRAY_RIGHT_3;
            }
            
            tray.UpdateImage();
        }
        
        
        public static void Take_tray(ObjectView tray)
        {
            if(!tray.Object.Held) 
            {
                return;
            }
            
            if(!tray.Object.Held_by.Name.IsEqualToString(DH.RecipeDatabase.TABLE)) 
            {
                return;
            }
            
            ObjectView view = (ObjectView)tray.FindParentView(); 
            
            DHObject top = view.Object;
            
            // A copy is filtered so that the foreach below enumerates the unmodified slot list.
            var list = ((Collections2.ObjectList)top.GetObjectsOn(DH.RecipeDatabase.TRAYSTACK)).Copy();
            
            // Leave out moving items
            foreach(DHObject item in (Collections2.ObjectList)top.GetObjectsOn(DH.RecipeDatabase.TRAYSTACK))
            {
                if(item.Moving)
                {
                    list.Remove(item);
                }
            }
            
            // A hidden bottom item is skipped, so at least two visible-or-not entries are needed
            // instead of one.
            bool bottomShown = true;
            if(list.Count>0)
            {
                DHObject bottom = list[0] as DHObject;
                ObjectView bottomview = ((ObjectView)tray.FindParentView()).FindObjectView(bottom);
                
                if(bottomview.GetIsHidden())
                {
                    bottomShown = false;
                }
            }
            
            // For example, a hidden bottom with one entry left returns here.
            if(list.Count<(bottomShown ? 1 : 2))
            {
                return;
            }
            
            ObjectView previous = null;
            
            // Walks up from the first shown item and keeps the last item seen before the taken
            // tray; setting i to the count ends the loop. If the tray is not in the list, previous
            // ends as the last entry.
            for(int i=bottomShown ? 0 : 1; i<list.Count; i++)
            {
                DHObject item = list[i] as DHObject;
                
                if(item==tray.Object)
                {
                    i = list.Count;
                }
                else
                {
                    previous = view.FindObjectView(item);
                }
            }
            
            // Makes that item touchable; nothing changes when no item precedes the tray.
            if(previous!=null)
            {
                previous.SetTouchEnabled(true);
            }
        }
        
        
        /// <summary>
        /// Same stack logic as Take_tray, for the plate slot of a parent view named RAK.
        /// </summary>
        public static void Take_plate(ObjectView tray)
        {
            if(!tray.Object.Held) 
            {
                return;
            }
            
            ObjectView view = (ObjectView)tray.FindParentView(); 
            
            if(!view.Object.Name.IsEqualToString(DH.RecipeDatabase.RAK)) 
            {
                return;
            }
            
            var top = view.Object;
            
            // Filtered copy of the plate slot, leaving the original list for enumeration.
            var list = ((Collections2.ObjectList)top.GetObjectsOn(DH.RecipeDatabase.PLATE)).Copy();
            
            // Leave out moving items
            foreach(DHObject item in (Collections2.ObjectList)top.GetObjectsOn(DH.RecipeDatabase.PLATE))
            {
                if(item.Moving)
                {
                    list.Remove(item);
                }
            }
            
            bool bottomShown = true;
            if(list.Count>0)
            {
                DHObject bottom = list[0] as DHObject;
                ObjectView bottomview = ((ObjectView)tray.FindParentView()).FindObjectView(bottom);
                
                if(bottomview.GetIsHidden())
                {
                    bottomShown = false;
                }
            }
            
            if(list.Count<(bottomShown ? 1 : 2))
            {
                return;
            }
            
            ObjectView previous = null;
            
            // Stops at the taken object and leaves previous as the plate directly below it.
            for(int i=bottomShown ? 0 : 1; i<list.Count; i++)
            {
                DHObject item = list[i] as DHObject;
                
                if(item==tray.Object)
                {
                    i = list.Count;
                }
                else
                {
                    previous = view.FindObjectView(item);
                }
            }
            
            if(previous!=null)
            {
                previous.SetTouchEnabled(true);
            }
        }
        
        
        #endregion
    }
}
