/*
 * Builds the CocosSharp node tree that shows one game object, and manages that object's sound
 * players. DrawRect rebuilds the main sprite on every call. For persons it composites the body
 * image and clothing silhouettes into a render texture. It then adds hotspot overlays, a mask and
 * an overlay sprite. On its first call only, it also creates child ObjectViews for held objects,
 * positions them by holding slot and starts animators. initialiseAnimators walks the descendant
 * views, and ChangeSound, PlaySound and StopSound share the sound and finishingSound fields.
 * HasObjectChanged compares the sync value recorded by DrawRect with the object's current one.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using CocosSharp;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Android.OS;
using Actions;
using App.Sync;
using AppUtilities;
using Attachments;
using AudioPlayback;
using Clocks;
using Collections2;
using Conversion;
using Counters;
using Effects2;
using Frames;
using Game.Sprites;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using Timing;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Storage;

namespace BriroVia
{
    internal partial class ObjectView : ViewSprite
    {
        public override void DrawRect(CGRect rect)
        {
            DeviceEnvironment.GetInstance().ActiveScene = new ClockSource(DateTime.Now);
            // Records the object's sync value at draw time, so HasObjectChanged reports false
            // until the object's value moves on again.
            ObjectSyncVal = Object.ObjectSyncVal;
            // Removes the previous main sprite so repeated DrawRect calls don't stack content
            // nodes; everything above the drawn-once return further down runs on every call.
            GetContentTarget()?.RemoveFromParent();

            // fetcher starts from ForFetcher but is switched off when a "person" holds this
            // object; it decides the clothing image choice below and the rect lookup in the
            // holding loop.
            bool fetcher = ForFetcher;
            if (Object.IsHeld)
                if (Object.held_by.IsType("person") == true)
                    fetcher = false;
            // tex stays null when the object has no image file, which also keeps the hotspot
            // branch below from running.
            SpriteCache tex = null;
            if (Object.ImageFile != null){
				tex = DeviceEnvironment.LoadTexture(CurrentImage);
                if ((bool)Object.IsType("person"))
                {
                    // Outside fetcher mode the TryWearing entries are merged into the result of
                    // Copy, not into Object.Wearing itself.
                    PropertyBag Wearing = ExtensionMethods.MyExtensions.Copy(Object.Wearing) as PropertyBag;
                    if (!fetcher) ExtensionMethods.MyExtensions.AddEntriesFromDictionary(Wearing, TryWearing);
                    List<CCNode> clothes = new List<CCNode>();
                    if (Wearing != null)
                        foreach (string key in Wearing.Keys)
                        {
                            var possiblething = Wearing.ObjectForKey(key) as DHObject;
                            // Wearing entries that aren't DHObjects are skipped.
                            if (possiblething == null) continue;
                            PropertyBag WearingObject = possiblething.ObjectValue("wearing") as PropertyBag;
                            PropertyBag WearingObjectForData = WearingObject.ObjectForKey("data") as PropertyBag;
                            // Looks up the silhouette path for the person's current Position_state
                            // in the item's wearing data; it is null when the item has no image
                            // for that state.
                            string CurrentSilhouette = WearingObjectForData.ObjectForKey(Object.Position_state)?.ToString();
                            // Clothing is shown when a state-specific silhouette exists, or when
                            // the person is in any state other than the one named by that string
                            // resource.
                            bool showsClothing = CurrentSilhouette != null || !ExtensionMethods.MyExtensions.IsEqualToString(Object.Position_state, StringResources.ReadResourceString(29124));
                            if (showsClothing | fetcher)
                            {
                                // In fetcher mode, or when no state-specific image exists, the
                                // path comes from the data entry under a fixed resource key
                                // instead.
                                if (CurrentSilhouette == null | fetcher) CurrentSilhouette = WearingObjectForData.ObjectForKey(StringResources.ReadResourceString(23424)).ToString();
                                // The PERSON placeholder lets one entry serve every person type;
                                // with PersonType "short", "coat_PERSON" becomes "coat_short".
                                CurrentSilhouette = CurrentSilhouette.Replace("PERSON", Object.PersonType);
                                SpriteCache ccsprite = DeviceEnvironment.LoadTexture(CurrentSilhouette);
                                Clothing = ccsprite.GetOrLoadSprite();
                                clothes.Add(Clothing);
                                // Places the clothing's lower-left corner at the origin offset,
                                // the same spot the body sprite uses below, so both line up in the
                                // render texture.
                                Clothing.Position = new CCPoint(DeviceEnvironment.GetOriginOffset() + Clothing.ContentSize.Width / 2, DeviceEnvironment.GetOriginOffset() + Clothing.ContentSize.Height / 2);

                                // With clothing_scaling false the unscaled sprite is kept and the
                                // loop moves on to the next item.
                                if (Object.Bool("clothing_scaling") == false) continue;
                                if (ExtensionMethods.MyExtensions.IsEqualToString(Object.PersonType, "short"))
                                {
                                    // Short persons get 85% clothing and others 90%; a 200x400
                                    // sprite becomes 170x340 here.
                                    Clothing.ContentSize = new CCSize(Clothing.ContentSize.Width * 0.85f, Clothing.ContentSize.Height * 0.85f);
                                }
                                else
                                {
                                    Clothing.ContentSize = new CCSize(Clothing.ContentSize.Width * 0.9f, Clothing.ContentSize.Height * 0.9f);
                                }
                                // X keeps the old centre, so the narrower sprite stays
                                // horizontally centred, while Y becomes offset + 170 for the
                                // 340-high example, keeping the bottom edge at the origin offset.
                                Clothing.Position = new CCPoint(Clothing.Position.X, DeviceEnvironment.GetOriginOffset() + Clothing.ContentSize.Height / 2);
                            }
                            else
                            {
                                // Clothing is reassigned for every item, so after the loop it
                                // refers to the last item processed, or is null if that item was
                                // hidden.
                                Clothing = null;
                            }
                        }

                    // The body gets its own sprite so it can be drawn into the render texture
                    // together with the clothes.
                    CCSprite spr = SpriteCache.CreateSprite(CurrentImage);

                    //Create a render texture
                    if (spr.ContentSize.Width > 0)
                    {
                        // The render texture has the body sprite's size, so any clothing outside
                        // the body's bounds is not captured.
                        CCRenderTexture rt = new CCRenderTexture(new CCSize(spr.ContentSize.Width, spr.ContentSize.Height), new CCSize(spr.ContentSize.Width, spr.ContentSize.Height));
                        // Clearing to all-zero colour and alpha leaves the areas outside the body
                        // and clothing transparent.
                        rt.BeginWithClear(0, 0, 0, 0);

                        spr.Position = new CCPoint(DeviceEnvironment.GetOriginOffset() + spr.ContentSize.Width / 2, DeviceEnvironment.GetOriginOffset() + spr.ContentSize.Height / 2);

                        // The body is visited before the clothes, so clothing draws on top of it,
                        // in the order of the Wearing keys.
                        spr.Visit();
                        foreach (CCNode c in clothes) c.Visit();

                        rt.End();
                        rt.ForceRender();

                        rt.Sprite.Texture.IsAntialiased = true;

                        // The composited texture becomes the content target, flipped vertically
                        // and set to ZOrder -1 so child views and the overlay draw above it.
                        SetContentTarget(new ShearSprite(rt.Sprite.Texture, null, false));
                        GetContentTarget().AnchorPoint = new CCPoint(.5f, .5f);
                        GetContentTarget().FlipY = true;
                        AttachContentNode(GetContentTarget());
                        GetContentTarget().ZOrder = -1;
                    }
                    else
                    {
                        // A zero-width body image only logs, leaving no content target for this
                        // person.
                        AppHelper.InitLogging("AAA");
                    }
                }
                else
                {
                    // Non-person objects use their image directly, with no source rect.
                    SetContentTarget(new ShearSprite(CurrentImage, default(CCRect?)));
                    GetContentTarget().FlipY = true;
                    if (Object.door) AttachContentNode(GetContentTarget());
                    else AttachContentNode(GetContentTarget());
                    GetContentTarget().AnchorPoint = new CCPoint(0.5f, 0.5f);
                    // Objects with loop_sound mark the presenter as selected.
                    if (Object.BoolValue("loop_sound")) { Presenter.Selected = true; }
                    GetContentTarget().ZOrder = (-1);
                }
            }


            // Replaces the content target with a container holding the plain texture, then adds
            // one overlay per hotspot entry, each using the same bounds and starting hidden.
            if ((Object.ObjectValue("hotspots") is ObjectMarker) == false && tex != null)
            {
                GetContentTarget()?.RemoveFromParent();
                SetContentTarget(null);
                SpriteNode container = new SpriteNode();
                container.SetContent(tex.GetOrLoadSprite());
                container.ContentBounds = GetContentBounds();
                Presenter.AddChildNode(container);
                if (Object.BoolValue("loop_sound")) { container.Selected = true; }

                ObjectList array = (ObjectList)Object.ObjectValue("hotspots");
                foreach (ObjectItem hotspot in array)
                {
                    SpriteCache hotspotTex = DeviceEnvironment.LoadTexture(hotspot.ToString());
                    SpriteNode overlay = new SpriteNode();
                    overlay.SetContent(hotspotTex.GetOrLoadSprite());
                    overlay.ContentBounds = GetContentBounds();
                    if (Object.BoolValue("loop_sound")) { overlay.Selected = true; }
                    overlay.Hidden = true;
                    Presenter.AddChildNode(overlay);
                }
            }



            // The pattern match means the mask branch only runs for string values.
            if (Object.StringValue("mask") is string maskimage)
            {
                SpriteNode maskNode = new SpriteNode();
                SpriteCache image = DeviceEnvironment.LoadTexture(maskimage);

                maskNode.Frame = CGRect.Make(0, 0, image.GetContentSize().Width, image.GetContentSize().Height);
                // The mask content and the presenter's owner are set only when the loaded image
                // has a positive width.
                if (image != null && image.GetContentSize().Width > 0)
                {
                    maskNode.SetContent(image.GetOrLoadSprite());
                    Presenter.Owner = maskNode;
                }
            }






            // When mask_point is set, the fixed side frame is taken from mask_mouseX/Y, but only
            // when mask_mouseX is non-zero; X of 0 with any Y leaves the frame unchanged.
            if (Object.StringValue("mask_point") == null) { }
            else if ((double)Object.NumberValue("mask_mouseX") != 0)
            {
                SetFixedSideFrame(new CCPoint((float)Object.NumberValue("mask_mouseX"), (float)Object.NumberValue("mask_mouseY")));
            }

            // The overlay sprite is replaced on each redraw; ZOrder 200000 puts it above the body
            // and the held children.
            if (CurrentOverlayImage != null) {
                Overlaysprite?.RemoveFromParent();
                Overlaysprite = SpriteCache.CreateSprite(CurrentOverlayImage);
                Overlaysprite.FlipY = true;
                AttachContentNode(Overlaysprite);
                Overlaysprite.ZOrder = 200000;
            } 
            // On later redraws only the opacity is reapplied, so held children, animators and
            // ghost views are built just once per view.
            if (Drawn_once) { SetNormalizedOpacity(GetNormalizedOpacity()); return; }

            //Determine whether we're being rendered by a fetcher
            Object.StringValue("pose");
            ObjectView Parent = null;
            // thisfetcher becomes true if this view or any ObjectView ancestor is ForFetcher; the
            // walk stops at the first parent that is not an ObjectView.
            bool thisfetcher = ForFetcher;
            if (thisfetcher == false)
            {
                ViewSprite ParentView = FindParentView();
                while (ParentView is ObjectView)
                {
                    if ((ParentView as ObjectView).ForFetcher == true)
                        thisfetcher = true;
                    ParentView = ParentView.FindParentView();
                }
            }
            


            if (Object.Holding != null)
            {
                var hold = Object.Holding.Keys;
                foreach (string key in hold)
                {
                    // GetObjectsOn returns either a single DHObject or an ObjectList for the slot;
                    // both cases are handled below.
                    var possiblething = Object.GetObjectsOn(key);
                    if (possiblething != null)
                    {
                        if (possiblething is DHObject)
                        {
                            // Views drawn for a fetcher leave out temporary holds.
                            if (thisfetcher == true && ((DHObject)possiblething).BoolValue("temporary_hold") == true) continue;
                            ObjectView thingOn = new ObjectView((DHObject)possiblething, thisfetcher, GetObjectName());
                            AddSubview(thingOn);
                            thingOn.Presenter.Index = 0;
                            // The slot rect is looked up with fetcher rather than thisfetcher; a
                            // missing rect gives the default rect.
                            CGRect frame = Object.GetRectForFetcher(key, fetcher)?.GetRect() ?? default(CGRect);
                            if (frame != null)
                            {

                                if (ExtensionMethods.MyExtensions.IsEqualToString(key, "top"))
                                {
                                    // For "top", the child is centred horizontally and its centre
                                    // sits half its height above the frame's minimum Y, so it
                                    // rests on that edge.
                                    thingOn.SetLogicalPosition(new CCPoint(CGRect.GetMidX(frame), CGRect.GetMinY(frame) + thingOn.Object.Height / 2));
                                }
                                else if (ExtensionMethods.MyExtensions.IsEqualToString(key, "center"))
                                {
                                    thingOn.SetLogicalPosition(thingOn.Object.Center);
                                }
                                else
                                {
                                    // For any other slot except "center", the child's centre is
                                    // the frame's centre, lowered by its anchor_offset.
                                    thingOn.SetLogicalPosition(new CCPoint(CGRect.GetMidX(frame), CGRect.GetMidY(frame) - (float)thingOn.Object.NumberValue("anchor_offset")));
                                }
                                if (ExtensionMethods.MyExtensions.IsEqualToString(key, "center"))
                                {
                                    thingOn.ResetTransform();
                                    // woman_rotation is in radians and converted to degrees, so
                                    // π/2 gives 90.
                                    thingOn.SetRotationAngle((float)((double)Object.NumberValue("woman_rotation") * (180 / Math.PI)));
                                    if (ExtensionMethods.MyExtensions.IsEqualToString(thingOn.Object.Name, "maid"))
                                    {
                                        // In the centre slot a held maid gets draw index 100 and
                                        // anything else gets 1.
                                        thingOn.Presenter.Index = 100;

                                    }
                                    else
                                    {
                                        thingOn.Presenter.Index = 1;
                                    }
                                }

                                
                            }
                            if (((DHObject)possiblething).Moving == true)
                            {
                                // Objects that are moving are drawn hidden.
                                thingOn.SetIsHidden(true);
                            }
                            // The child's own DrawRect runs once here, building its holdings
                            // recursively.
                            thingOn.DrawRect(new CGRect(0, 0, 0, 0));
                            thingOn.AnimationsDisabled = AnimationsDisabled;
                        }
                        else
                        {
                            foreach (DHObject part in (ObjectList)possiblething)
                            {
                                if ((thisfetcher == true && part.BoolValue("temporary_hold") == true) == false)
                                {
                                    // List items are created with this view's ForFetcher, and each
                                    // is positioned at its own Center.
                                    ObjectView thingOn = new ObjectView(part, ForFetcher, GetObjectName());
                                    AddSubview(thingOn);
                                    thingOn.DrawRect(new CGRect(0, 0, 0, 0));
                                    thingOn.Presenter.Index = 0;
                                    if (float.IsNaN(thingOn.Object.Center.X))
                                    {
                                        // A NaN centre is reset to the origin and logged with the
                                        // part's name.
                                        thingOn.Object.Center = new CCPoint(0, 0);
                                        AppHelper.InitLogging("Index out of bounds " + part.Name);
                                    }
                                    thingOn.SetLogicalPosition(thingOn.Object.Center);
                                    thingOn.AnimationsDisabled = AnimationsDisabled;
                                }
                            }
                            try
                            {
                                // Capitalises the slot key, so "hands" becomes "Hands", and calls
                                // the public method of that name on Holders with no instance and
                                // this view as its argument; a missing method skips the call and
                                // any exception is ignored.
                                MethodInfo fetcherMethod = typeof(Holders).GetMethod(key.Substring(0, 1).ToUpper() + key.Substring(1));
                                if (fetcherMethod != null)
                                {
                                    fetcherMethod.Invoke(null, new object[] { this });
                                }
                            } 
                            catch{}
                        }
                    }
                }
            }

            float poseVal = 0;
            if (Parent != null)
            {
                poseVal = (float)Parent.Object.NumberValue("pose_value");
            }
            if (Parent != null && poseVal != 0 && poseVal != 1)
            {
                Parent.SetUniformBaseScale(poseVal);
            }

            // Animators start only for views outside any fetcher and only when animations are
            // enabled.
            if( ForFetcher == false && thisfetcher == false)
            {
                //The object needs to launch animation singletons
                if (!AnimationsDisabled){
                    initialiseAnimators();
                }
            }

            SetNormalizedOpacity(GetNormalizedOpacity());
            if (ForFetcher == false && thisfetcher == false){
                // Ghost views for holdings are made only when the object isn't moving.
                if (Object.Moving == false)
                    CreateHoldingGhostViews();
            }


            // Setting Drawn_once last means the early return above applies from the next call on.
            Drawn_once = true;

        }

        /// <summary>
        /// Walks the descendants returned by CollectDescendants and handles each ObjectView among
        /// them. A named animation runs once per view, because Anims_initialised is set even when
        /// the animation is missing or throws. The animator method runs on every call, and only
        /// interactions whose GetIsHidden is true are pinged.
        /// </summary>
        public void initialiseAnimators()
        {
            foreach (ViewSprite child in CollectDescendants())
            {
                ObjectView obj = child as ObjectView;
                if (obj == null) continue;
                if (obj.Anims_initialised == false)
                {
                    if (obj.Object.animation_name != null)
                    {
                        Action<ObjectView> action = GameClock.GetAnimationByName(obj.Object.animation_name);
                        try
                        {
                            if (action != null) action(obj);
                        }
                        catch (Exception e)
                        {
                            #pragma warning disable CA1416
                            // Animation errors go to App Center crash reporting only on Lollipop
                            // and later; on older versions they are ignored.
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                            {
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<string, string>() {{ "Animation", obj.Object.animation_name }});
                            }
                            #pragma warning restore CA1416
                        }
                    }
                    obj.Anims_initialised = true;
                }
                if (obj.Object.Animator_method != null)
                {
                    GameClock.GetInstance().RunAnimator(obj, obj.Object.Animator_method);
                }
                foreach (ConfigData point in obj.Object.Interactions)
                {
                    if (point.GetIsHidden() == false) continue;
                    GameClock.GetInstance().PingInteraction(obj, point);
                }
            }
        }

        /// <summary>
        /// A null name or the current name does nothing; otherwise both players are disposed and
        /// cleared so the next PlaySound creates players for the new file.
        /// </summary>
        public void ChangeSound(string soundname) {
            if (soundname == null) return;
            if (SoundFile == soundname) return;
            Object.ChangeSound(soundname);
            sound?.Dispose();
            finishingSound?.Dispose();
            SoundFile = soundname;
            finishingSound = null;
            sound = null;
            return;
        }

        /// <summary>
        /// Creates a player only when neither exists: static_sound objects get finishingSound,
        /// created with 1, and others get sound, created with 10. No player is made for a null file
        /// or for "cctest.efec". finishingSound is started only if it isn't already playing, while
        /// sound has Play called on every call.
        /// </summary>
        public AudioPlayer PlaySound()
        {
            ObjectHandlers.GetSharedHandler();
            if (sound == null && finishingSound == null)
            {
                if (SoundFile == null) return null;
                if (SoundFile.Equals("cctest.efec")) return null;
                if (Object.BoolValue("static_sound"))
                {
                    sound = null;
                    finishingSound = AudioPlayer.Create(SoundFile, 1);
                }
                else
                {
                    finishingSound = null;
                    sound = AudioPlayer.Create(SoundFile, 10);
                }
            }
            if (finishingSound != null)
            {
                if (!finishingSound.IsPlaying)
                {
                    finishingSound.Play();
                }
                return finishingSound;
            }
            if (sound != null)
            {
                sound.Play();
            }
            return sound;
        }

        public void StopSound() {
            if (sound != null) {
                sound.Stop();
            }
            if (finishingSound != null) {
                finishingSound.Stop();
            }
        }

        /// <summary>
        /// Only finishingSound is checked, so an object using the non-static sound player always
        /// reports false.
        /// </summary>
        public bool SoundPlaying
        {
            get
            {
                if (finishingSound == null) return false;
                return finishingSound.IsPlaying;
            }
        }

        /// <summary>
        /// True once the object's sync value differs from the one DrawRect recorded.
        /// </summary>
        public bool HasObjectChanged()
        {
            if (ObjectSyncVal != Object.ObjectSyncVal) { return true; }
            return false;
        }

    }
}
