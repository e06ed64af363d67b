/*
 * Hosts the on-screen views for a room's objects and keeps them in step with the room model, a
 * Box2D world, and the layer's sounds. SetTarget attaches a Room2. DrawRect builds the background
 * sprite and calls UpdateObjectViews, and LayoutSubviews calls it again whenever MarkLayoutDirty
 * has set NeedsLayout2. Views are ordered by surface elevation, and that same ordering drives the
 * hit-testing, frontmost and interaction-list queries. Views flagged for physics get a dynamic
 * body, and StepPhysics copies body positions back into views and objects at 90 pixels per Box2D
 * unit. Name, interaction and depth lookups are cached lazily and dropped by ResetCaches whenever
 * AddObjectView adds a view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using CocosSharp;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;

using ExtensionMethods;
using BriroVia;
using AudioPlayback;
using Audio;
using Notification;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using PhysicsContacts;
using Game.Sprites;
using Levels;
using Gameplay;
using Effects2;
using Timing;

namespace Rooms
{
    /// <summary>
    /// Most members assume SetTarget has been called, because DrawRect, UpdateObjectViews,
    /// CreateBody and Visit all read _target.
    /// </summary>
    internal class PhysicsLayer : ViewSprite, IDisposable
    {
        protected SpriteCache CachedSprite;
        protected Room2 _target;
        protected bool IsSuspended2;
        protected Dictionary<string, AudioPlayer> Effects;
        protected SoundEffect2 Sound;
        protected bool _isSelected;
        /// <summary>
        /// Mute level last applied to Sound by ApplyTimeScale, kept so the next call can undo that
        /// scaling before applying a new level.
        /// </summary>
        protected double _relativeMuteLevel;
        protected bool NeedsLayout2;
        /// <summary>
        /// Lazily built name-to-view map; null means it must be rebuilt on the next
        /// FindObjectViewByName call.
        /// </summary>
        protected Dictionary<string, BriroVia.ObjectView> ObjectsByName;
        /// <summary>
        /// Result of GetInteractionViews, kept until ResetCaches sets it back to null.
        /// </summary>
        protected CCRawList<BriroVia.ObjectView> InteractionCache;
        /// <summary>
        /// Views whose pending interactions ProcessInteractions evaluates; AddSelectedView keeps
        /// each view in it at most once.
        /// </summary>
        protected CCRawList<BriroVia.ObjectView> SelectedViews;
        /// <summary>
        /// Views scanned by GetTopDepthAt, collected on first use and cleared by ResetCaches.
        /// </summary>
        protected List<BriroVia.ObjectView> PendingViews;
        /// <summary>
        /// Box2D world whose units are pixels divided by 90, with y pointing up, unlike the layer's
        /// coordinates.
        /// </summary>
        protected b2World PhysicsWorld;
        protected b2ContactListener ContactListener;
        private bool _disposed;
        private double _scale;
        /// <summary>
        /// Volume each effect had the first time ApplyTimeScale saw it, so repeated calls scale
        /// from that value instead of compounding.
        /// </summary>
        private Dictionary<string, float> _effectBaseVolumes = new Dictionary<string, float>();

        public double Scale { get => _scale; set => _scale = value; }
        public Room2 Target { get => _target; }
        public bool IsSuspended { get => IsSuspended2; set => IsSuspended2 = value; }
        public bool IsSelected { get => _isSelected; }

        public PhysicsLayer(CGRect frame)
            : base(frame)
        {
            CachedSprite = null;
            Effects = new Dictionary<string, AudioPlayer>();
            _isSelected = false;
            this.Scale = 0;

            ObjectsByName = null;
            InteractionCache = null;
            PendingViews = null;

            // The walls are sized from the content bounds at construction time, so a later resize
            // of the layer does not move them.
            CreateBox2DWorldBoundaries();

            SelectedViews = new CCRawList<BriroVia.ObjectView>(false);
        }

        public void SetTarget(Room2 target)
        {
            _target = target;
            MarkNeedsLayout();
        }

        public override void DrawRect(CGRect rect)
        {
            // Depends on _target, so SetTarget must come first.
            CachedSprite = SpriteCache.CreateFromName(_target.GetTitle());
            SetContentTarget(new ShearSprite(_target.GetTitle(), default(CCRect?)));
            GetContentTarget().AnchorPoint = new CCPoint(0.5f, 0.5f);
            GetContentTarget().ContentSize = new CCSize(_target.GetWidth(), _target.GetHeight());
            GetContentTarget().FlipY = true;
            AttachContentNode(GetContentTarget());

            // ShowAll is true only while UpdateObjectViews runs and is then set to false, not
            // restored to any earlier value.
            _target.ShowAll = true;
            UpdateObjectViews();
            _target.ShowAll = false;
        }

        private void CreateBox2DWorldBoundaries()
        {
            // Boundaries span the layer's content size converted to Box2D units. For example, a
            // 1024x768 layer gives a box of about 11.38 x 8.53 units.
            CCSize winSize = GetContentBounds().size;

            // Define the gravity vector.
            b2Vec2 gravity = default(b2Vec2);
            gravity.Set(0.0f, -9.81f);

            PhysicsWorld = new b2World(gravity);
            ContactListener = new CollisionListener();
            PhysicsWorld.SetContactListener(ContactListener);

            // Tell the world we are using continuous physics.
            PhysicsWorld.SetContinuousPhysics(true);

            // Define the ground body.
            b2BodyDef groundBodyDef = new b2BodyDef();
            groundBodyDef.position.Set(0, 0);

            // create world boundaries
            b2Body boundaryBody = PhysicsWorld.CreateBody(groundBodyDef);

            // One edge shape is reused for all four fixtures; Box2D copies the shape into each
            // fixture, so resetting its vertices does not change earlier edges. These first two
            // edges are the bottom and the top.
            b2EdgeShape boundaryEdgeShape = new b2EdgeShape();
            boundaryEdgeShape.Set(new b2Vec2(0, 0), new b2Vec2(winSize.Width / 90, 0));
            boundaryBody.CreateFixture(boundaryEdgeShape, 0.0f);

            boundaryEdgeShape.Set(new b2Vec2(0f, winSize.Height / 90), new b2Vec2(winSize.Width / 90, winSize.Height / 90));
            boundaryBody.CreateFixture(boundaryEdgeShape, 0.0f);

            // left wall
            boundaryEdgeShape.Set(new b2Vec2(0, winSize.Height / 90), new b2Vec2(0, 0));
            boundaryBody.CreateFixture(boundaryEdgeShape, 0.0f);

            // right wall
            boundaryEdgeShape.Set(new b2Vec2(winSize.Width / 90, winSize.Height / 90), new b2Vec2(winSize.Width / 90, 0));
            boundaryBody.CreateFixture(boundaryEdgeShape, 0.0f);
        }

        /// <summary>
        /// Returns the first match in subview order, checking each direct subview and then its
        /// nested views through FindObjectView. Hidden views and views with AnimationsDisabled are
        /// skipped, together with everything nested inside them.
        /// </summary>
        public BriroVia.ObjectView FindObjectViewByObject(DHObject aObject)
        {
            foreach (ViewSprite n in GetSubviews())
            {
                if (n.GetIsHidden())
                    continue;
                if (!(n is BriroVia.ObjectView) || (n as BriroVia.ObjectView).AnimationsDisabled)
                    continue;

                if ((n as BriroVia.ObjectView).Object == aObject)
                    return (n as BriroVia.ObjectView);

                BriroVia.ObjectView found = (n as BriroVia.ObjectView).FindObjectView(aObject);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Unlike FindObjectViewByObject, this covers all descendants, including hidden ones, and
        /// uses a cache built on the first call.
        /// </summary>
        public BriroVia.ObjectView FindObjectViewByName(string aName)
        {
            if (aName == null)
                return null;

            if (ObjectsByName == null)
            {
                ObjectsByName = new Dictionary<string, BriroVia.ObjectView>();
                foreach (ViewSprite n in CollectDescendants())
                    if (n is BriroVia.ObjectView && !(n as BriroVia.ObjectView).AnimationsDisabled)
                    {
                        // Objects that share a name overwrite each other, so the view seen last in
                        // CollectDescendants order wins.
                        ObjectsByName[(n as BriroVia.ObjectView).Object.Name] = n as BriroVia.ObjectView;
                    }
            }

            BriroVia.ObjectView result = null;
            ObjectsByName.TryGetValue(aName, out result);
            return result;
        }

        /// <summary>
        /// Looks only at direct subviews, uses no cache, and applies no hidden or
        /// AnimationsDisabled filter.
        /// </summary>
        public BriroVia.ObjectView FindFirstObjectViewByName(string aName)
        {
            foreach (ViewSprite n in GetSubviews())
                if (n is BriroVia.ObjectView && (n as BriroVia.ObjectView).Object.Name.IsEqualToString(aName))
                {
                    return n as BriroVia.ObjectView;
                }

            return null;
        }

        public override void LayoutSubviews()
        {
            if (NeedsLayout2)
                UpdateObjectViews();
            // The flag is cleared even when it was already false, so one MarkLayoutDirty causes at
            // most one rebuild.
            NeedsLayout2 = false;
        }

        public void MarkLayoutDirty()
        {
            NeedsLayout2 = true;
            RequestRedraw();
        }

        /// <summary>
        /// Runs in two passes. The first refreshes views that already exist and removes their
        /// objects from allObjects, and the second creates views for the objects still left.
        /// </summary>
        public void UpdateObjectViews()
        {
            List<DHObject> allObjects = new List<DHObject>(_target.GetAllObjects());
            // True when the layer had no subviews at the start of the call. New views are then
            // positioned directly, not through UpdatePosition.
            bool noObjectSize = GetSubviews().Count == 0;

            // update existing views
            foreach (ViewSprite n in GetDescendantsList())
            {
                if (!(n is BriroVia.ObjectView))
                    continue;

                BriroVia.ObjectView current = (BriroVia.ObjectView)n;
                DHObject o = current.Object;
                // After this pass, allObjects holds only objects that no view represents yet.
                allObjects.Remove(o);

                // Completes the placement that was deferred at creation for hidden objects, once
                // the object is no longer hidden.
                if (current.AwaitingPlacing && !o.Hidden)
                {
                    current.AwaitingPlacing = false;
                    if (o.Animator_method == null || o.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8174)))
                    {
                        if (o.Movable)
                        {
                            o.PlaceAtMinz(o.Center, o.SurfaceElevation);
                            current.UpdatePosition();
                        }
                    }
                }

                // Objects in motion keep their current draw order, and views nested inside another
                // view are not reordered here.
                if (o.Moving)
                    continue;
                if (!(current.FindParentView() is PhysicsLayer))
                    continue;

                // Draw order is elevation times 200 plus a per-object offset. For example,
                // elevation 2.5 with offset 3 gives 503, and an open door adds 50 to make 553.
                current.Presenter.Index = (int)(o.SurfaceElevation * 200f + current.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8204)));
                if (current.Object.door && current.Object.Open)
                    current.Presenter.Index = current.Presenter.Index + 50;
            }

            // New views change the set of names, so the name map is dropped.
            if (allObjects.Count > 0)
                ObjectsByName = null;

            // create views for the remaining objects
            foreach (DHObject o in allObjects)
            {
                BriroVia.ObjectView ObjectView = new BriroVia.ObjectView(o);
                ObjectView.SetLogicalPosition(o.Center);
                // Added before any physics body is created, because CreateBody needs the view's
                // parent to convert its position.
                AddObjectView(ObjectView);

                // A nonzero numeric property becomes the view's uniform base scale.
                if (o.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8220)) != 0)
                    ObjectView.SetUniformBaseScale((float)o.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8220)));

                // Placement is done only when the position-state string does not match the
                // resource key and the boolean flag is false.
                if (!o.Position_state.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(8234)) && !o.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8252)))
                {
                    if (o.Animator_method == null || o.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8174)))
                    {
                        // Shifts the object down by a numeric property before placing it. For
                        // example, a centre y of 300 with a value of 20 becomes 280.
                        if (o.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5072)) != 0 && !o.Hidden)
                            o.Center = new CCPoint(o.Center.X, o.Center.Y - (float)o.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5072)));

                        if (o.Movable && !o.Hidden)
                            o.PlaceAtMinz(o.Center, (o.SurfaceElevation - (float)o.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8274))));
                    }

                    // Hidden objects are not placed now. The first pass of a later call places
                    // them once they become visible.
                    if (o.Hidden)
                        ObjectView.AwaitingPlacing = true;

                    if (noObjectSize)
                        ObjectView.SetLogicalPosition(o.Center);
                    else
                        ObjectView.UpdatePosition();
                }

                // Uses the same draw-order formula as the first pass, but new views get no door
                // bonus.
                ObjectView.Presenter.Index = (int)(o.SurfaceElevation * 200f + ObjectView.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8204)));

                if (o.door)
                    ObjectView.DoCocosDoorTransform();

                // Only objects with this boolean property set take part in the physics simulation.
                if (o.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8292)))
                    CreateBody(ObjectView);
            }
        }

        public void MarkUnselected()
        {
            _isSelected = false;
        }

        public void MarkSelected()
        {
            _isSelected = true;
        }

        public void ResetState()
        {
        }

        /// <summary>
        /// Returns null when LoadEffect yields nothing. With aKeepPlaying set, a player that is
        /// already playing is returned without being restarted; in every other case Play is called.
        /// </summary>
        public AudioPlayer GetOrCreateEffect(string aName, bool aKeepPlaying)
        {
            AudioPlayer effect = LoadEffect(aName, aKeepPlaying);
            if (effect == null)
                return effect;
            if (aKeepPlaying && effect.IsPlaying)
                return effect;

            effect.Play();
            return effect;
        }

        /// <summary>
        /// Players are cached by name. A failed creation is not cached, so it is tried again on the
        /// next call.
        /// </summary>
        public AudioPlayer LoadEffect(string aName, bool aKeepPlaying)
        {
            if (aName == null)
                return null;

            ObjectHandlers.GetSharedHandler();

            AudioPlayer effect = null;
            if (Effects.TryGetValue(aName, out effect))
                return effect;

            effect = AudioPlayer.Create(aName, true);
            if (effect != null)
                Effects[aName] = effect;
            return effect;
        }

        /// <summary>
        /// Stops the player but leaves it in Effects, so LoadEffect later returns the same
        /// instance. An unknown name does nothing.
        /// </summary>
        public void RemoveEffect(string aName)
        {
            AudioPlayer effect = null;
            Effects.TryGetValue(aName, out effect);
            if (effect != null)
                effect.Stop();
        }

        /// <summary>
        /// aVol acts as a mute level applied to object views, cached effects and the looping Sound.
        /// </summary>
        public void ApplyTimeScale(double aVol)
        {
            foreach (ViewSprite om in GetDescendantsList())
                if (om is BriroVia.ObjectView)
                    (om as BriroVia.ObjectView).MuteLevel = (float)aVol;

            foreach (var name in Effects.Keys)
            {
                // The base volume is captured only the first time a name is seen, so later volume
                // changes made elsewhere are not picked up.
                if (!_effectBaseVolumes.ContainsKey(name))
                    _effectBaseVolumes[name] = Effects[name].Volume;
                // Scales effects to base times (1 - aVol). For example, a base of 0.8 at level
                // 0.25 gives 0.6. At a level of 1 or more the effect volumes are left unchanged.
                if (_effectBaseVolumes[name] > 0 && aVol < 1)
                    Effects[name].Volume = _effectBaseVolumes[name] * (float)(1 - aVol);
            }

            if (Sound == null)
                return;

            // Divides by the previous factor to recover the unscaled volume, then applies the new
            // one. For example, a volume of 0.4 at a previous level of 0.5 recovers 0.8, and a new
            // level of 0.25 gives 0.6. The division is skipped when the volume is 0 or the
            // previous level is 1 or more.
            double vol = Sound.GetVolume();
            if (vol > 0 && _relativeMuteLevel < 1)
                vol /= 1 - _relativeMuteLevel;

            _relativeMuteLevel = aVol;
            vol *= 1 - _relativeMuteLevel;
            Sound.SetVolume((float)vol);
        }

        public void AddObjectView(ViewSprite aView)
        {
            // Every cached lookup is dropped, because the new view can change names, depth
            // candidates and interaction order.
            ResetCaches();
            ClearObjectViewCache();
            base.AddSubview(aView);
        }

        public SoundEffect2 GetOrLoadSound(string aName)
        {
            // Any current sound is stopped and released first, so only one looping sound exists
            // per layer.
            StopSound();
            SoundEffect2 sound = new SoundEffect2();
            sound.LoadFile(aName);
            // Passes -1 as the loop count.
            sound.SetNumberOfLoops(-1f);
            sound.Play();
            Sound = sound;
            return Sound;
        }

        /// <summary>
        /// Can be called when no sound is loaded; afterwards Sound is always null.
        /// </summary>
        public void StopSound()
        {
            if (Sound != null)
                Sound.Stop();
            if (Sound != null)
                Sound.Release();
            Sound = null;
        }

        /// <summary>
        /// Hit-tests the centre of rect against every descendant object view and reports whether
        /// aObject is the topmost hit. Views whose objects are held by aObject's object are
        /// skipped, as are hits on obj or on objects held by obj's object.
        /// </summary>
        public bool IsFrontmostAt(BriroVia.ObjectView aObject, CGRect rect, BriroVia.ObjectView obj)
        {
            CCPoint center = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMidY(rect));
            BriroVia.ObjectView target = null;
            foreach (ViewSprite item in GetDescendantsList())
            {
                if (!(item is BriroVia.ObjectView) || (item as BriroVia.ObjectView).Object.IsHeldBy(aObject.Object))
                    continue;

                BriroVia.ObjectView hit = (BriroVia.ObjectView)(item as BriroVia.ObjectView).HitTestPointVisible(ComputeConvertedPoint(center, item));
                if (hit == null || hit == obj || hit.Object.Held_by == obj.Object)
                    continue;

                // Because the comparison is <=, a later view at equal elevation replaces an
                // earlier one.
                if (target == null || target.Object.SurfaceElevation <= hit.Object.SurfaceElevation)
                {
                    target = hit;
                }
            }

            return target == aObject;
        }

        /// <summary>
        /// Scans only direct subviews and ignores those whose object's elevation exceeds aMaxZ; a
        /// value of 0 or less means a limit of 10000. The result can be a nested view returned by
        /// HitTestPointVisible.
        /// </summary>
        public BriroVia.ObjectView HitTestPoint(CCPoint aPoint, int aMaxZ, BriroVia.ObjectView aIgnored)
        {
            if (aMaxZ <= 0)
                aMaxZ = 10000;

            BriroVia.ObjectView _object = null;
            foreach (ViewSprite n in GetSubviews())
            {
                if (n == aIgnored || !(n is BriroVia.ObjectView))
                    continue;
                if ((n as BriroVia.ObjectView).Object.SurfaceElevation > aMaxZ)
                    continue;

                BriroVia.ObjectView o = (BriroVia.ObjectView)(n as BriroVia.ObjectView).HitTestPointVisible(ComputeConvertedPoint(aPoint, n));
                if (o == null || o.Object.Held_by == aIgnored.Object)
                    continue;

                if (_object == null || _object.Object.SurfaceElevation <= o.Object.SurfaceElevation)
                {
                    _object = o;
                }
            }

            return _object;
        }

        /// <summary>
        /// Returns the elevation of the topmost hit among the flagged views, truncated to an int
        /// (3.7 gives 3), or 0 when nothing is hit.
        /// </summary>
        public int GetTopDepthAt(CCPoint aPoint)
        {
            BriroVia.ObjectView _object = null;

            // The candidate list is built once from descendants whose object has the boolean
            // property, and ResetCaches clears it.
            if (PendingViews == null)
            {
                PendingViews = new List<BriroVia.ObjectView>();

                foreach (ViewSprite n in GetDescendantsList())
                    if (n is BriroVia.ObjectView && (n as BriroVia.ObjectView).Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(8322)))
                        PendingViews.Add(n as BriroVia.ObjectView);
            }

            foreach (var child in PendingViews)
            {
                BriroVia.ObjectView o = (BriroVia.ObjectView)child.HitTestPointVisible(ComputeConvertedPoint(aPoint, child));

                if (o != null && (_object == null || _object.Object.SurfaceElevation <= o.Object.SurfaceElevation))
                {
                    _object = o;
                }
            }

            if (_object != null)
                return (int)_object.Object.SurfaceElevation;
            return 0;
        }

        /// <summary>
        /// Hit-tests with a growing radius of 1, 6, 11, 16 and 21. Every pass runs even after a
        /// hit, so a higher-priority object up to 21 away can win over a closer one.
        /// </summary>
        public override ViewSprite HitTest(CCPoint aPoint)
        {
            float d = 1; //diapason of checking
            float maxDistance = 26f;
            BriroVia.ObjectView result = null;

            while (d < maxDistance)
            {
                BriroVia.ObjectView _node = null;

                foreach (BriroVia.ObjectView n in GetSubviews())
                {
                    if (n == null)
                        continue;

                    BriroVia.ObjectView o = (BriroVia.ObjectView)n.HitTestWithRadius(ComputeConvertedPoint(aPoint, n), d);

                    if (o == null)
                        continue;

                    // A candidate with an equal or higher elevation plus HitPriority replaces the
                    // current choice. The later checks run only when the candidate's sum is lower.
                    if (_node == null || _node.Object.SurfaceElevation + _node.Object.HitPriority <= o.Object.SurfaceElevation + o.Object.HitPriority)
                    {
                        _node = o;
                        continue;
                    }

                    // The sum is lower but the elevation is equal, so the candidate's HitPriority
                    // is lower. A higher Presenter.Index still wins, and at an equal index an
                    // object that is not held wins.
                    if (_node.Object.SurfaceElevation != o.Object.SurfaceElevation)
                        continue;

                    if (o.Presenter.Index > _node.Presenter.Index)
                    {
                        _node = o;
                        continue;
                    }

                    if (o.Presenter.Index == _node.Presenter.Index && !o.Object.IsHeld)
                        _node = o;
                }

                d += 5;

                // Across passes, only a strictly higher sum replaces the result, so at equal
                // priority the hit found at the smallest radius is kept.
                if (_node != null && (result == null || result.Object.SurfaceElevation + result.Object.HitPriority < _node.Object.SurfaceElevation + _node.Object.HitPriority))
                    result = _node;
            }

            return result;
        }

        public void CreateBody(BriroVia.ObjectView ObjectView)
        {
            //create body;
            b2BodyDef bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;

            // The position is converted to layer space and then to Box2D units with y flipped
            // against the room height. For example, (450, 300) in a 768-high room gives (5, 5.2).
            CCPoint pos = ConvertPointFrom(ObjectView.GetLogicalPosition(), ObjectView.FindParentView());
            // Half extents in Box2D units. For example, a 180x90 view gives 1.0 x 0.5.
            CCPoint halfSize = new CCPoint((float)(ObjectView.GetContentBounds().size.Width / 90f / 2d), (float)(ObjectView.GetContentBounds().size.Height / 90f / 2d));

            bodyDef.position.Set(pos.X / 90f, (Target.GetHeight() - pos.Y) / 90f);

            // Degrees are converted to radians, so 90 gives about 1.571.
            bodyDef.angle = (float)(ObjectView.Object.Rotation / 180d * Math.PI);

            // Stores the view on the body so that StepPhysics and Dispose can map bodies back to
            // views.
            bodyDef.userData = ObjectView;

            b2Body body = PhysicsWorld.CreateBody(bodyDef);

            b2FixtureDef fixtureDef = new b2FixtureDef();

            // When a string property equals the resource key the body gets a circle, otherwise a
            // box.
            if (ObjectView.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8334)).IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(8348)))
            {
                b2CircleShape circleShape = new b2CircleShape();
                // For example, an object width of 288 gives 288 / 1.6 / 2 / 90 = 1.0 unit.
                circleShape.Radius = (float)(ObjectView.Object.Width / 1.6 / 2 / 90);
                fixtureDef.shape = circleShape;
            }
            else
            {
                b2PolygonShape dynamicBox = new b2PolygonShape();
                dynamicBox.SetAsBox(halfSize.X, halfSize.Y);
                fixtureDef.shape = dynamicBox;
            }

            fixtureDef.density = (float)ObjectView.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8364));
            // A density below 0.001, including an unset 0, is replaced by 10.
            if (fixtureDef.density < 0.001)
                fixtureDef.density = 10f;

            fixtureDef.friction = (float)ObjectView.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8382));
            fixtureDef.restitution = (float)ObjectView.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8402));
            // A restitution of exactly 0 becomes 0.75, so a zero bounce cannot be configured
            // through this property.
            if (fixtureDef.restitution == 0)
                fixtureDef.restitution = 0.75f;

            body.CreateFixture(fixtureDef);
            body.SetType(b2BodyType.b2_dynamicBody);

            ObjectView.B2Body = body;
        }

        //update position and rotation for all objects with applied Box2D physics
        public void StepPhysics()
        {
            // Advances the world by the clock's frame delta, then copies every body that has a
            // view attached back onto that view. The boundary body has no UserData and is skipped.
            int velocityIterations = 50;
            int positionIterations = 20;

            PhysicsWorld.Step((float)GameClock.GetDeltaTime(), velocityIterations, positionIterations);

            for (b2Body b = PhysicsWorld.BodyList; b != null; b = b.Next)
            {
                if (b.UserData == null)
                    continue;

                BriroVia.ObjectView _objectView = (BriroVia.ObjectView)b.UserData;

                //new body position
                CCPoint pos = new CCPoint(b.Position.x * 90f, GetContentBounds().size.Height - b.Position.y * 90f);
                // A body with a NaN position is moved back to the top-left corner; this frame's
                // pos still holds the NaN value.
                if (float.IsNaN(pos.X))
                    b.SetTransform(new b2Vec2(0, GetContentBounds().size.Height / 90f), 0);

                if (_objectView.FindParentView() == null)
                    continue;

                //convert world pos to node space
                CCPoint local = _objectView.FindParentView().ConvertPointFrom(pos, this);
                if (float.IsNaN(local.X))
                    local = new CCPoint(0, 0);
                _objectView.SetLogicalPosition(local);

                //update rotations
                float parentRotation = 0f;
                // Subtracts the summed rotation of enclosing object views so the on-screen angle
                // matches the body's world angle. For example, an angle of pi/2 gives -90, and a
                // parent rotated 30 makes it -120.
                for (ViewSprite parent = _objectView.FindParentView(); parent is BriroVia.ObjectView; parent = parent.FindParentView())
                    parentRotation += parent.GetRotationAngle();

                _objectView.SetRotationAngle((float)(-b.Angle / Math.PI * 180 - parentRotation));
                _objectView.Object.Rotation = _objectView.GetRotationAngle();

                // Held or moving objects keep their model centre; only their view follows the
                // body.
                if (_objectView.Object.IsHeld || _objectView.Object.Moving)
                    continue;

                _objectView.Object.Center = _objectView.GetLogicalPosition();
            }
        }

        public void ClearObjectViewCache()
        {
            ObjectsByName = null;
        }

        public void ResetCaches()
        {
            ClearObjectViewCache();
            InteractionCache = null;
            PendingViews = null;
        }

        public void AddSelectedView(BriroVia.ObjectView aView)
        {
            if (!SelectedViews.Contains(aView))
                SelectedViews.Add(aView);
        }

        public void RemoveSelectedView(BriroVia.ObjectView aView)
        {
            SelectedViews.Remove(aView);
        }

        /// <summary>
        /// Each selected view is paired with its InteractingWith view and passed to a static method
        /// on Interactions named after the action. The interaction is cleared only when that method
        /// returns false.
        /// </summary>
        public void ProcessInteractions()
        {
            foreach (BriroVia.ObjectView _tmp in SelectedViews)
            {
                // A set frame lock skips exactly one pass, because the lock is cleared here.
                if (_tmp.InteractingWithFrameLock || _tmp.InteractingWithAction == null)
                {
                    _tmp.InteractingWithFrameLock = false;
                    continue;
                }

                BriroVia.ObjectView _rootObject = _tmp.InteractingWith;
                BriroVia.ObjectView _current = _tmp;
                // A visible action swaps the roles, making the selected view the root and its
                // partner the current view.
                if (_tmp.InteractingWithAction.GetIsVisible())
                {
                    BriroVia.ObjectView swap = _rootObject;
                    _rootObject = _current;
                    _current = swap;
                }

                // cast interaction name to a method name and search for a method with such name
                Func<BriroVia.ObjectView, BriroVia.ObjectView, bool> _d;
                if (!Interactions.DelegateCache.TryGetValue(_tmp.InteractingWithAction.GetName(), out _d))
                {
                    // The action name gets its first letter capitalised, so "push" looks up
                    // Push(ObjectView, ObjectView).
                    var method = typeof(Interactions).GetMethod(_tmp.InteractingWithAction.GetName().Substring(0, 1).ToUpper() +
                        _tmp.InteractingWithAction.GetName().Substring(1), new Type[] { typeof(BriroVia.ObjectView), typeof(BriroVia.ObjectView) });
                    if (method != null)
                        _d = (Func<BriroVia.ObjectView, BriroVia.ObjectView, bool>)Delegate.CreateDelegate(typeof(Func<BriroVia.ObjectView, BriroVia.ObjectView, bool>), method);
                    // A null result is cached too, so reflection runs only once per action name.
                    Interactions.DelegateCache[_tmp.InteractingWithAction.GetName()] = _d;
                }

                if (_d == null || _d(_rootObject, _current))
                    continue;

                _tmp.InteractingWith = null;
            }
        }

        /// <summary>
        /// Builds the list from the highest elevation down. Each subview's interaction subviews go
        /// in before the subview itself, which is added only when visible and not
        /// InteractionsDisabled.
        /// </summary>
        public CCRawList<BriroVia.ObjectView> GetInteractionViews()
        {
            if (InteractionCache != null)
                return InteractionCache;

            CCRawList<ViewSprite> all = new CCRawList<ViewSprite>(GetSubviews(), false);

            CCRawList<BriroVia.ObjectView> allObjectViews = new CCRawList<BriroVia.ObjectView>(100, false);
            // OrderByDescending is a stable sort, so subviews at equal elevation keep their
            // subview order.
            foreach (var o in all.OrderByDescending(item => (item as BriroVia.ObjectView).Object.SurfaceElevation).ToList())
            {
                allObjectViews.AddRange((o as BriroVia.ObjectView).GetSubViewsForInteractions());
                if (!o.GetIsHidden() && !(o as BriroVia.ObjectView).InteractionsDisabled)
                    allObjectViews.Add(o as BriroVia.ObjectView);
            }

            InteractionCache = allObjectViews;
            return allObjectViews;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once.
            if (_disposed)
                return;

            if (disposing)
            {
                AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(8428));
                InteractionCache = null;
                ObjectsByName = null;
                PendingViews = null;

                // Removes each view's link to its body before the views are disposed.
                for (b2Body b = PhysicsWorld.BodyList; b != null; b = b.Next)
                {
                    if (b.UserData != null)
                        ((BriroVia.ObjectView)b.UserData).B2Body = null;
                }

                // Each subview is detached from the game clock and its sound is stopped before
                // disposal.
                foreach (BriroVia.ObjectView ObjectView in GetSubviews())
                {
                    GameClock.GetInstance().Detach(ObjectView);
                    ObjectView.StopSound();
                    ObjectView.Dispose();
                }

                foreach (var name in Effects.Keys)
                {
                    Effects[name].Stop();
                    Effects[name].Dispose();
                }

                Effects.Clear();
                StopSound();
            }

            _disposed = true;
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }

        public override void Visit(ref CCAffineTransform parentWorldTransform)
        {
            if (!this.Visible)
                return;

            // The parent must be a HomeLayer, because the cast is unchecked.
            HomeLayer homeLayer = (HomeLayer)FindParentView();

            // The full child visit is used for rooms up to 1024 wide, while the home layer
            // animates, or when the room is scaled.
            if (_target.GetWidth() <= 1024f || homeLayer.IsAnimating() || _target.GetScale() != 1)
            {
                base.Visit(ref parentWorldTransform);
                return;
            }

            // only visit the objects placed on the visible page
            int pageLeft = homeLayer.GetPageIndex() * 512;
            int pageRight = pageLeft + 1024;

            if (transformIsDirty)
                this.UpdateTransform();

            CCAffineTransform worldTransform = CCAffineTransform.Identity;
            CCAffineTransform.Concat(ref affineLocalTransform, ref parentWorldTransform, out worldTransform);

            SortAllChildren();
            // The layer's own content is rendered before its children, using the combined world
            // transform.
            VisitRenderer(ref worldTransform);

            if (Children == null)
                return;

            CCNode[] elements = Children.Elements;
            int count = Children.Count;
            for (int i = 0; i < count; i++)
            {
                CCNode child = elements[i];
                if (child is BriroVia.ObjectView)
                {
                    BriroVia.ObjectView ObjectView = (BriroVia.ObjectView)child;
                    float minX = CGRect.GetMinX(ObjectView.GetFrameRect());
                    float maxX = CGRect.GetMaxX(ObjectView.GetFrameRect());
                    // An object view is drawn only when it is visible and its frame overlaps the
                    // page window horizontally. Other children are drawn whenever they are
                    // visible.
                    if (!child.Visible || maxX < pageLeft || minX > pageRight)
                        continue;
                    child.Visit(ref worldTransform);
                }
                else if (child.Visible)
                {
                    child.Visit(ref worldTransform);
                }
            }
        }
    }
}
