/*
 * Provides a sprite node that carries a view-style layout model. It keeps a logical position,
 * content bounds, a frame rectangle and a subview list, and turns them into the node's position
 * and scale. Inside a RunAnimationCore block, the property setters only record the first values
 * and the targets. Once the block's delegate returns, RunAnimationCore builds eased, reversible or
 * repeating actions from those recorded values. A static table lets each touch have one owning
 * view and each view own one touch. A per-frame RenderFrame call redraws dirty subtrees into
 * render textures, and a reflection sprite then shows the result.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using BriroVia;

namespace Effects2
{
    internal partial class ViewSprite : CCSprite
    {
        /// <summary>
        /// Set by the constructor and MarkNeedsLayout. UpdateLayout consumes it by reapplying
        /// AnchorPoint and calling DrawRect, then clears it.
        /// </summary>
        protected bool NeedsLayout;
        /// <summary>
        /// Set by the constructor and RequestRedraw. UpdateLayout consumes it by calling
        /// LayoutSubviews, then clears it.
        /// </summary>
        protected bool NeedsRedraw;
        /// <summary>
        /// Holds the node Position captured when an animation block first touches this view. It is
        /// the start of the forward move and the target of the reverse move.
        /// </summary>
        protected CCPoint SavedPosition;
        /// <summary>
        /// Holds the parent-relative node position requested while an animation block runs or while
        /// a position motion is still running.
        /// </summary>
        protected CCPoint TargetPosition;

        /// <summary>
        /// This flag and the four that follow are cleared by RecordInitialState and set by the
        /// matching setter. RunAnimationCore reads them to decide which properties get tweens for
        /// this block.
        /// </summary>
        protected bool IsMoving;

        protected bool IsScaling;

        protected bool IsRotating;

        protected bool IsFading;

        protected bool IsSkewing;

        /// <summary>
        /// Base scale recorded before the block. The view is reset to it before the tween runs, and
        /// the reverse action returns to it.
        /// </summary>
        protected float OriginalScaleX;

        protected float OriginalScaleY;

        /// <summary>
        /// Base scale that was assigned inside the block. RunAnimationCore reads it back before
        /// resetting, and the forward action uses it as its target.
        /// </summary>
        protected float StartScaleX;

        protected float StartScaleY;

        protected float PendingRotation;

        /// <summary>
        /// Rotation angle before the block, in this class's sign convention (the negated node
        /// rotation).
        /// </summary>
        protected float OriginalRotation;

        /// <summary>
        /// Angle set inside the block, used as the forward target of the rotate action.
        /// </summary>
        protected float StartRotation;

        /// <summary>
        /// Normalized opacity (nominally 0 to 1) recorded before the block, used as the fade start
        /// and the reverse target.
        /// </summary>
        protected float OriginalOpacity;

        protected float StartOpacity;

        protected float OriginalSkewX;

        protected float StartSkewX;

        protected float OriginalSkewY;

        protected float StartSkewY;

        /// <summary>
        /// Texture that the reflection sprite shows. When usesRenderTexture is set, this refers to
        /// the same object as BackRenderTexture after the first capture.
        /// </summary>
        protected CCRenderTexture FrontRenderTexture;

        /// <summary>
        /// Receives a full Visit of this node during RenderFrame. It is sized to the content
        /// bounds.
        /// </summary>
        protected CCRenderTexture BackRenderTexture;

        /// <summary>
        /// Wraps the back texture so it can be drawn over ContentSprite into the front texture with
        /// a custom blend.
        /// </summary>
        protected CCSprite OverlaySprite;

        /// <summary>
        /// Child that displays the front texture. After a capture it is the only visible child of
        /// this node.
        /// </summary>
        protected CCSprite ReflectionSprite;

        protected CCRenderTexture SpareRenderTexture;

        protected CCSprite FrontSprite;

        /// <summary>
        /// Presenter.Owner's sprite, assigned by RebuildContentSprite. It is drawn first into the
        /// front texture when usesRenderTexture is off.
        /// </summary>
        protected CCSprite ContentSprite;

        /// <summary>
        /// Action tree built by ApplyOptions, including easing, autoreverse and repeat wrappers.
        /// The next three fields hold the same kind of tree for their property.
        /// </summary>
        protected CCFiniteTimeAction ScaleAction;

        protected CCFiniteTimeAction OpacityAction;

        protected CCFiniteTimeAction RotationAction;

        protected CCFiniteTimeAction SkewAction;

        /// <summary>
        /// Running state returned by RunAction for the move. RunAnimationCore checks it to decide
        /// whether an earlier move is still in flight.
        /// </summary>
        protected CCActionState PositionState;

        protected CCActionState RotationState;

        protected CCActionState OpacityState;

        protected CCActionState ScaleState;

        /// <summary>
        /// Scale motion that SetUniformBaseScale retargets instead of writing the scale directly,
        /// while it is running outside an animation block.
        /// </summary>
        public ScalingStates.ScaleActionState ScaleMotion;

        /// <summary>
        /// Position motion whose end point SetLogicalPosition updates while it is running.
        /// RunAnimationCore compares TargetPosition against its end point.
        /// </summary>
        public MovementStates.MoveActionState PositionMotion;

        protected CCActionState SkewState;

        protected bool IsSizeDirty;

        protected bool IsPendingReset;

        protected bool IsSuspended;

        protected bool IsLocked;

        protected bool IsInitialized;

        protected bool IsCached;

        protected bool IsDetached;

        protected bool IsSorted;

        /// <summary>
        /// Set by nearly every setter. RenderFrame clears it on the whole subtree and skips the
        /// texture capture when no view in the subtree had it set.
        /// </summary>
        protected bool IsDirty;

        /// <summary>
        /// Guards RenderFrame against running a second capture while one is in progress on this
        /// view.
        /// </summary>
        private bool isRendering;

        private int childIndex;

        /// <summary>
        /// Rectangle outline child rebuilt by SetOutlineColor. It is drawn behind the content
        /// through ZOrder -1.
        /// </summary>
        private PolygonRendering.PolygonOutline outline;
        /// <summary>
        /// Its Scheduler runs delayed animation blocks and completion callbacks, so it must be
        /// assigned before RunAnimationCore schedules either.
        /// </summary>
        public static CCApplication Application;

        /// <summary>
        /// Shared by all views. While true, VisitRenderer leaves child visibility alone so a
        /// capture can draw every child.
        /// </summary>
        private static bool isCapturing;

        /// <summary>
        /// True from just before the animations delegate runs until every tween is built. While it
        /// is true, the position, rotation and scale setters only store values instead of stopping
        /// or redirecting running motions.
        /// </summary>
        private static bool isAnimating;

        /// <summary>
        /// Zero means repeat forever when the Repeat option is set. RunAnimationCore resets it at
        /// the start of every block.
        /// </summary>
        private static uint repeatCount;

        /// <summary>
        /// Created on first registration. RegisterTouch keeps each touch and each view at most once
        /// in this list.
        /// </summary>
        private static List<Tuple<CCTouch, ViewSprite>> touchOwners;

        /// <summary>
        /// Non-null only while RunAnimationCore runs. It collects every view whose setters were
        /// called in the block, each view once.
        /// </summary>
        private static List<ViewSprite> animatedViews;

        /// <summary>
        /// Position in the parent view's content space, measured from the parent's bottom-left
        /// corner. The node Position is measured from the parent's anchor instead.
        /// </summary>
        private CCPoint logicalPosition;

        private CGRect contentBounds;

        /// <summary>
        /// Rectangle in the parent's space. Its size divided by the content size gives the extra
        /// scale that ApplyScale applies.
        /// </summary>
        private CGRect frameRect;

        private bool isHidden;

        /// <summary>
        /// Opacity on a 0 to 1 scale. It is converted to the byte node opacity with clamping.
        /// </summary>
        private float normalizedOpacity;

        /// <summary>
        /// Receives this view's skew, and is scaled to fill the content bounds.
        /// </summary>
        private Game.Sprites.ShearSprite contentTarget;

        private float skewXAngle;

        private float skewYAngle;

        /// <summary>
        /// Treated as a '+'-separated string by GetObjectName.
        /// </summary>
        private string objectName;

        /// <summary>
        /// User-facing scale. The ScaleX getter returns this value, while the node's real scale is
        /// this value times the ratio of frame size to content size.
        /// </summary>
        private float baseScaleX;

        private float baseScaleY;

        private bool isInputBlocked;

        private bool usesRenderTexture;

        private bool touchEnabled;

        private ViewSprite ownerView;

        /// <summary>
        /// Subviews in stacking order, kept alongside the node children. HitTest treats the last
        /// entry as topmost.
        /// </summary>
        private CCRawList<ViewSprite> subviews;
        /// <summary>
        /// Created in the constructor and attached as a child. Its ContentBounds mirror this view's
        /// content bounds.
        /// </summary>
        public Counters.SpriteNode Presenter;

        private CCColor4B outlineColor;

        private string itemKey;

        protected bool GetIsDirty()
        {
            return IsDirty;
        }

        protected void SetIsDirty(bool dirty)
        {
            IsDirty = dirty;
        }

        public int GetChildIndex()
        {
            return childIndex;
        }

        public void SetChildIndex(int index)
        {
            childIndex = index;
        }

        public void MarkDirty()
        {
            SetIsDirty(true);
        }

        public Game.Sprites.ShearSprite GetContentTarget()
        {
            return contentTarget;
        }

        public void SetContentTarget(Game.Sprites.ShearSprite target)
        {
            contentTarget = target;
        }

        public bool GetIsInputBlocked()
        {
            return isInputBlocked;
        }

        public void SetIsInputBlocked(bool blocked)
        {
            isInputBlocked = blocked;
        }

        public CCPoint GetLogicalPosition()
        {
            return logicalPosition;
        }

        /// <summary>
        /// Converts the logical position into a node Position relative to the parent's anchor. For
        /// example, a parent of 200x100 with anchor (0.5,0.5) turns logical (150,60) into Position
        /// (50,10). The same call also rebuilds frameRect from this view's own content size and
        /// anchor. For a 40x20 view with anchor 0.5, frameRect becomes (130,50,40,20).
        /// </summary>
        public void SetLogicalPosition(CCPoint position)
        {
            if (!logicalPosition.Equals(position))
            {
                SetIsDirty(true);
            }

            // Recording comes first because the first record in a block clears IsMoving. Setting
            // the flag afterwards keeps it set for this change.
            RecordInitialState(this);
            IsMoving = true;
            logicalPosition = position;
            // A view with no parent view keeps a node Position of (0,0), whatever logical position
            // it is given.
            CCPoint point = new CCPoint(0f, 0f);
            ViewSprite parent = FindParentView();
            if (parent != null)
            {
                point = new CCPoint(position.X - parent.contentBounds.size.Width * parent.AnchorPoint.X, position.Y - parent.contentBounds.size.Height * parent.AnchorPoint.Y);
            }

            frameRect = CGRect.Make(logicalPosition.X - contentBounds.size.Width * AnchorPoint.X, logicalPosition.Y - contentBounds.size.Height * AnchorPoint.Y, contentBounds.size.Width, contentBounds.size.Height);
            // Inside an animation block only the target is stored. RunAnimationCore later moves
            // the node there from SavedPosition.
            if (isAnimating)
            {
                TargetPosition = point;
                return;
            }

            // A running motion is redirected to the new point instead of making the node jump.
            if (PositionMotion != null && !((CCActionState)PositionMotion).IsDone)
            {
                TargetPosition = point;
                PositionMotion.SetEndPosition(point);
            }
            else
            {
                Position = point;
            }
        }

        public CGRect GetContentBounds()
        {
            return contentBounds;
        }

        /// <summary>
        /// Presenter must already exist here because its bounds are written directly. The content
        /// target is stretched to fill the bounds: a 50-wide target in 100-wide bounds gets ScaleX
        /// 2.
        /// </summary>
        public void SetContentBounds(CGRect bounds)
        {
            contentBounds = bounds;
            Presenter.ContentBounds = bounds;
            SetIsDirty(true);
            if (GetContentTarget() != null)
            {
                ((CCNode)GetContentTarget()).ScaleX = bounds.size.Width / ((CCNode)GetContentTarget()).ContentSize.Width;
                ((CCNode)GetContentTarget()).ScaleY = bounds.size.Height / ((CCNode)GetContentTarget()).ContentSize.Height;
            }

            IsSizeDirty = true;
            // A zero-width frame means no frame has been set yet. The frame is then given the
            // bounds size so the scale ratio starts at 1.
            if (frameRect.size.Width == 0f)
            {
                frameRect = CGRect.Make(0f, 0f, bounds.size.Width, bounds.size.Height);
            }

            ApplyScale();
        }

        public CGRect GetFrameRect()
        {
            return frameRect;
        }

        /// <summary>
        /// Derives the logical position from the frame origin plus size times anchor. Frame
        /// (10,20,40,20) with anchor 0.5 gives (30,30). SetLogicalPosition rebuilds frameRect from
        /// the old content size, so the frame is assigned again after it.
        /// </summary>
        public void SetFrameRect(CGRect frame)
        {
            SetIsDirty(true);
            SetLogicalPosition(new CCPoint(frame.origin.X + frame.size.Width * AnchorPoint.X, frame.origin.Y + frame.size.Height * AnchorPoint.Y));
            frameRect = frame;
            // Empty content bounds take the frame size, so the frame-to-content ratio is 1 rather
            // than a division by zero width.
            if (contentBounds.size.Width == 0f)
            {
                contentBounds = CGRect.Make(0f, 0f, frame.size.Width, frame.size.Height);
            }

            ApplyScale();
        }

        public bool GetIsHidden()
        {
            return isHidden;
        }

        public void SetIsHidden(bool hidden)
        {
            // Visible is written on every call, not only on a change, so AddSubview can call this
            // with the current value just to reapply it.
            Visible = !hidden;
            if (isHidden != hidden)
            {
                SetIsDirty(true);
                isHidden = hidden;
            }
        }

        public bool GetUsesRenderTexture()
        {
            return usesRenderTexture;
        }

        public void SetUsesRenderTexture(bool uses)
        {
            usesRenderTexture = uses;
        }

        public bool GetTouchEnabled()
        {
            return touchEnabled;
        }

        public void SetTouchEnabled(bool enabled)
        {
            touchEnabled = enabled;
        }

        public ViewSprite GetOwnerView()
        {
            return ownerView;
        }

        public void SetOwnerView(ViewSprite view)
        {
            ownerView = view;
        }

        public CCRawList<ViewSprite> GetSubviews()
        {
            // Returns a new list object built from subviews rather than the field itself.
            return new CCRawList<ViewSprite>(subviews, false);
        }

        public CCColor4B GetOutlineColor()
        {
            return outlineColor;
        }

        /// <summary>
        /// Rebuilds the outline only when the color actually changes. The old outline child is
        /// removed first so only one outline exists.
        /// </summary>
        public void SetOutlineColor(CCColor4B color)
        {
            if (outlineColor == color)
            {
                return;
            }

            outlineColor = color;
            if (outline != null)
            {
                RemoveChild(outline, true);
            }

            outline = new PolygonRendering.PolygonOutline(contentBounds);
            List<CCPoint> list = new List<CCPoint>();
            // The corners are centered on the node's content center. For 40x20 bounds they run
            // from (-20,-10) to (20,10), counter-clockwise.
            list.Add(new CCPoint(-contentBounds.size.Width / 2f, -contentBounds.size.Height / 2f));
            list.Add(new CCPoint(contentBounds.size.Width / 2f, -contentBounds.size.Height / 2f));
            list.Add(new CCPoint(contentBounds.size.Width / 2f, contentBounds.size.Height / 2f));
            list.Add(new CCPoint(-contentBounds.size.Width / 2f, contentBounds.size.Height / 2f));
            // Converts the byte channels to the 0 to 1 floats the outline expects, so 255 becomes
            // 1.0 and 128 becomes about 0.502.
            outline.SetColor(new CCColor4F(outlineColor.R / 255f, outlineColor.G / 255f, outlineColor.B / 255f, outlineColor.A / 255f));
            outline.SetPoints(list.ToArray());
            AttachContentNode(outline);
            ((CCNode)outline).ZOrder = -1;
        }

        public string GetItemKey()
        {
            return itemKey;
        }

        public void SetItemKey(string key)
        {
            itemKey = key;
        }

        public bool IsTouchEnabled()
        {
            return GetTouchEnabled();
        }

        public void EnableTouch(bool enabled)
        {
            SetTouchEnabled(enabled);
        }

        public float GetNormalizedOpacity()
        {
            return normalizedOpacity;
        }

        /// <summary>
        /// A view that is not hidden becomes invisible at opacity 0 and visible otherwise. A hidden
        /// view keeps Visible false whatever the opacity.
        /// </summary>
        public void SetNormalizedOpacity(float opacity)
        {
            RecordInitialState(this);
            if (!GetIsHidden())
            {
                Visible = opacity != 0f;
            }

            SetIsDirty(true);
            IsFading = true;
            normalizedOpacity = opacity;
            // Scales to byte range and clamps. 0.5 gives 127.5, stored as byte 127; 1.2 is clamped
            // to 255 and -0.1 to 0.
            float alpha = normalizedOpacity * 255f;
            if (alpha > 255f)
            {
                alpha = 255f;
            }
            else if (alpha < 0f)
            {
                alpha = 0f;
            }

            if (outline != null)
            {
                SetOutlineColor(GetOutlineColor());
            }

            base.Opacity = (byte)alpha;
        }

        public ViewSprite GetParentView()
        {
            return FindParentView();
        }

        public void SetParentView(ViewSprite parent)
        {
            ReparentView(parent);
        }

        /// <summary>
        /// Accepts a ViewSprite parent, or failing that a ViewSprite grandparent, so a view nested
        /// one level under an ordinary node still finds its parent view. Returns null if neither
        /// node is a ViewSprite.
        /// </summary>
        public ViewSprite FindParentView()
        {
            CCNode parent = base.Parent;
            if (parent is ViewSprite)
            {
                return (ViewSprite)parent;
            }

            CCNode grandParent = parent != null ? parent.Parent : null;
            return grandParent as ViewSprite;
        }

        /// <summary>
        /// A null parent leaves the view where it is. It does not detach it.
        /// </summary>
        public void ReparentView(ViewSprite parent)
        {
            if (parent != null)
            {
                parent.AddSubview(this);
            }
        }

        public float GetSkewXAngle()
        {
            return skewXAngle;
        }

        /// <summary>
        /// The angle is in degrees, as ComputeConvertedPoint's cosine compensation shows. It is
        /// stored and forwarded to the content target, if any.
        /// </summary>
        public void SetSkewXAngle(float angle)
        {
            SetIsDirty(true);
            RecordInitialState(this);
            IsSkewing = true;
            skewXAngle = angle;
            if (GetContentTarget() != null)
            {
                GetContentTarget().SkewX = skewXAngle;
            }
        }

        public float GetSkewYAngle()
        {
            return skewYAngle;
        }

        public void SetSkewYAngle(float angle)
        {
            SetIsDirty(true);
            RecordInitialState(this);
            IsSkewing = true;
            skewYAngle = angle;
            if (GetContentTarget() != null)
            {
                GetContentTarget().SkewY = skewYAngle;
            }
        }

        /// <summary>
        /// Presenter is created before SetContentBounds, which writes into it. Schedule makes
        /// RenderFrame run on every frame for the life of the view.
        /// </summary>
        public ViewSprite()
        {
            NeedsLayout = true;
            IsOpacityCascaded = true;
            NeedsRedraw = true;
            baseScaleX = baseScaleY = 1f;
            Presenter = new Counters.SpriteNode(this);
            frameRect = new CGRect(0f, 0f, 0f, 0f);
            SetContentBounds(new CGRect(0f, 0f, 0f, 0f));
            SetLogicalPosition(new CCPoint(0f, 0f));
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            AttachContentNode(Presenter);
            Presenter.ApplyAnchor(new CCPoint(0.5f, 0.5f));
            SetTouchEnabled(true);
            subviews = new CCRawList<ViewSprite>(false);
            SetNormalizedOpacity(1f);
            this.IgnoreAnchorPointForPosition = false;
            MarkNeedsLayout();
            ContentSize = new CCSize(0f, 0f);
            Schedule(RenderFrame);
        }

        /// <summary>
        /// Content bounds take the frame size, so a view built from a frame starts with a
        /// frame-to-content scale ratio of 1.
        /// </summary>
        public ViewSprite(CGRect frame)
            : this()
        {
            frameRect = frame;
            SetContentBounds(new CGRect(0f, 0f, frame.size.Width, frame.size.Height));
            SetFrameRect(frame);
            Presenter.ContentBounds = contentBounds;
        }

        /// <summary>
        /// On explicit disposal, stops scheduled callbacks and then detaches and disposes each
        /// subview, which in turn does the same for its own subtree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnscheduleAll();
                foreach (ViewSprite item in GetSubviews())
                {
                    item.RemoveFromSuperview();
                    item.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        ~ViewSprite()
        {
            Dispose(false);
        }

        /// <summary>
        /// Trims the item key of every BriroVia.ObjectView in the subtree, including this view, at
        /// the first '+'. For example, "a+b" becomes "a".
        /// </summary>
        public void NormalizeItemKeys()
        {
            foreach (ViewSprite item in CollectDescendants())
            {
                if (!(item is BriroVia.ObjectView))
                {
                    continue;
                }

                string text = item.GetItemKey().Split('+')[0];
                item.SetItemKey(text);
            }
        }

        /// <summary>
        /// Returns the second '+'-separated part, so "a+b+c" gives "b". A null name or a name with
        /// no '+' gives null.
        /// </summary>
        public string GetObjectName()
        {
            if (objectName != null)
            {
                string[] array = objectName.Split('+');
                if (array.Length > 1)
                {
                    return array[1];
                }
            }

            return null;
        }

        /// <summary>
        /// The public angle is the negated node rotation. Outside a block, any running rotation
        /// action is stopped so it cannot overwrite the value just set.
        /// </summary>
        public void SetRotationAngle(float angle)
        {
            if (base.RotationX == -angle)
            {
                return;
            }

            SetIsDirty(true);
            RecordInitialState(this);
            IsRotating = true;
            base.Rotation = -angle;
            if (isAnimating)
            {
                return;
            }

            if (RotationState != null && !RotationState.IsDone)
            {
                StopAction(RotationState);
                RotationState = null;
            }

            base.Rotation = -angle;
        }

        public float GetRotationAngle()
        {
            return -base.RotationX;
        }

        /// <summary>
        /// Writes the node's own scale, bypassing this class's override. For example, a frame 80
        /// wide over content 40 wide with base scale 1.5 gives ScaleX 3. With no frame width, only
        /// the base scale is used.
        /// </summary>
        private void ApplyScale()
        {
            if (frameRect.size.Width != 0f)
            {
                base.ScaleX = frameRect.size.Width / contentBounds.size.Width * baseScaleX;
                base.ScaleY = frameRect.size.Height / contentBounds.size.Height * baseScaleY;
            }
            else
            {
                base.ScaleX = baseScaleX;
                base.ScaleY = baseScaleY;
            }
        }

        /// <summary>
        /// The getter returns the base scale and never includes the frame ratio. The setter marks
        /// the view dirty only on a real change, then reapplies the combined scale.
        /// </summary>
        public override float ScaleX
        {
            get
            {
                return baseScaleX;
            }
            set
            {
                if (baseScaleX != value)
                {
                    SetIsDirty(true);
                }

                baseScaleX = value;
                ApplyScale();
            }
        }

        public override float ScaleY
        {
            get
            {
                return baseScaleY;
            }
            set
            {
                if (baseScaleY != value)
                {
                    SetIsDirty(true);
                }

                baseScaleY = value;
                ApplyScale();
            }
        }

        public float GetBaseScaleX()
        {
            return baseScaleX;
        }

        /// <summary>
        /// Outside a block, a running scale motion is retargeted. Otherwise the value is stored,
        /// and inside a block RunAnimationCore later reads it back as the tween target.
        /// </summary>
        public void SetUniformBaseScale(float scale)
        {
            if (baseScaleX != scale || baseScaleY != scale)
            {
                SetIsDirty(true);
            }

            RecordInitialState(this);
            IsScaling = true;
            if (!isAnimating && ScaleMotion != null && !((CCActionState)ScaleMotion).IsDone)
            {
                ScaleMotion.Retarget(0f, scale, scale);
            }
            else
            {
                baseScaleX = scale;
                baseScaleY = scale;
            }

            ApplyScale();
        }

        /// <summary>
        /// Resets base scale to 1 and the rotation angle to 0. SkewX and SkewY here are the node's
        /// own properties, not the skewXAngle and skewYAngle fields.
        /// </summary>
        public void ResetTransform()
        {
            SetIsDirty(true);
            SetUniformBaseScale(1f);
            SetRotationAngle(0f);
            SkewX = 0f;
            SkewY = 0f;
        }

        /// <summary>
        /// Places the child so its origin sits at the content center expressed relative to the
        /// anchor. With anchor (0,0) and 100x50 bounds it lands at (50,25); with anchor 0.5 it
        /// lands at (0,0). A ShearSprite also receives the current skew and the anchor as its
        /// offset.
        /// </summary>
        public void AttachContentNode(CCNode node)
        {
            base.AddChild(node, 0);
            node.Position = new CCPoint((0.5f - AnchorPoint.X) * GetContentBounds().size.Width, (0.5f - AnchorPoint.Y) * GetContentBounds().size.Height);
            if (node is Game.Sprites.ShearSprite shearSprite)
            {
                shearSprite.SkewX = skewXAngle;
                shearSprite.SkewY = skewYAngle;
                shearSprite.Offset = AnchorPoint;
            }
        }

        /// <summary>
        /// Changing the anchor moves where the view sits in its parent, so the logical position is
        /// reapplied. Child views reassign their own anchor to rerun this cascade, except for
        /// SequenceNode and PhysicsLayer children. The content target is recentered for the new
        /// anchor.
        /// </summary>
        public override CCPoint AnchorPoint
        {
            set
            {
                SetIsDirty(true);
                base.AnchorPoint = value;
                SetLogicalPosition(GetLogicalPosition());
                if (base.Children == null)
                {
                    return;
                }

                foreach (CCNode child in base.Children)
                {
                    if (child is ViewSprite)
                    {
                        if (child is Actions2.SequenceNode || child is Rooms.PhysicsLayer)
                        {
                            continue;
                        }

                        child.AnchorPoint = child.AnchorPoint;
                    }
                    else if (child == GetContentTarget())
                    {
                        child.Position = new CCPoint((0.5f - value.X) * GetContentBounds().size.Width, (0.5f - value.Y) * GetContentBounds().size.Height);
                    }
                }
            }
            get
            {
                return base.AnchorPoint;
            }
        }

        /// <summary>
        /// Stops and forgets both the running move and the position motion, and clears the move
        /// flag. The next two methods do the same for scale and rotation.
        /// </summary>
        public void ClearPositionMotion()
        {
            StopAction(PositionState);
            PositionState = null;
            StopAction(PositionMotion);
            PositionMotion = null;
            IsMoving = false;
        }

        public void ClearScaleMotion()
        {
            StopAction(ScaleState);
            ScaleState = null;
            StopAction(ScaleMotion);
            ScaleMotion = null;
            IsScaling = false;
        }

        public void ClearRotationState()
        {
            StopAction(RotationState);
            RotationState = null;
            IsRotating = false;
        }

        /// <summary>
        /// Adding a view to itself is ignored. The view is removed from its old subview list and
        /// node parent before it is attached here. It then reapplies its logical position and
        /// hidden state so both are computed against the new parent.
        /// </summary>
        public virtual void AddSubview(ViewSprite view)
        {
            if (view == this)
            {
                return;
            }

            SetIsDirty(true);
            view.SetIsDirty(true);
            if (view.FindParentView() != null)
            {
                view.FindParentView().SetIsDirty(true);
            }

            view.DetachFromParentList();
            view.RemoveFromParent(false);
            AttachContentNode(view);
            subviews.Add(view);
            view.SetLogicalPosition(view.GetLogicalPosition());
            view.SetIsHidden(view.GetIsHidden());
            view.RefreshLayerIndex();
        }

        /// <summary>
        /// The net Index value is unchanged. The point is to run the Presenter.Index setter twice.
        /// </summary>
        public void RefreshLayerIndex()
        {
            Presenter.Index = Presenter.Index - 1;
            Presenter.Index = Presenter.Index + 1;
        }

        private void DetachFromParentList()
        {
            ViewSprite parent = (ViewSprite)base.Parent;
            if (parent != null)
            {
                parent.subviews.Remove(this);
            }
        }

        /// <summary>
        /// Marks the old parent dirty so its capture refreshes. Releases this view's touch and
        /// nulls the action fields, then removes the node with cleanup.
        /// </summary>
        public virtual void RemoveFromSuperview()
        {
            SetIsDirty(true);
            if (FindParentView() != null)
            {
                FindParentView().SetIsDirty(true);
            }

            UnregisterTouches();
            ClearOpacityAction();
            ClearPositionState();
            ClearSkewAction();
            ClearRotationAction();
            ClearScaleState();
            DetachFromParentList();
            RemoveFromParent(true);
        }

        public CCRawList<ViewSprite> GetDescendantsList()
        {
            return CollectDescendants();
        }

        /// <summary>
        /// Builds a pre-order list: this view first, then each subview's subtree in stacking order.
        /// A view with subviews [B,C], where B holds [D], yields itself, B, D, C.
        /// </summary>
        public CCRawList<ViewSprite> CollectDescendants()
        {
            CCRawList<ViewSprite> descendants = new CCRawList<ViewSprite>(false);
            descendants.Add(this);
            foreach (ViewSprite item in subviews)
            {
                descendants.AddRange(item.CollectDescendants());
            }

            return descendants;
        }

        public virtual void TouchesBegan(Events.TouchEvent touchEvent)
        {
        }

        public virtual void TouchesMoved(Events.TouchEvent touchEvent)
        {
        }

        public virtual void TouchesEnded(Events.TouchEvent touchEvent)
        {
        }

        /// <summary>
        /// Requires the view to have a parent view. The top index is Count-1 because MoveToIndex
        /// removes the view before it inserts it.
        /// </summary>
        public void MoveToTop(ViewSprite view)
        {
            view.MoveToIndex(view.FindParentView().subviews.Count - 1);
        }

        public void MoveToBottom(ViewSprite view)
        {
            view.MoveToIndex(0);
        }

        /// <summary>
        /// Appends the view first, which also reparents it, and then moves it to the requested
        /// stacking index.
        /// </summary>
        public void InsertSubview(ViewSprite view, int index)
        {
            AddSubview(view);
            view.MoveToIndex(index);
        }

        /// <summary>
        /// The index counts positions after this view has been removed, so valid values run from 0
        /// to Count-1. A view with no parent view is left unchanged.
        /// </summary>
        private void MoveToIndex(int index)
        {
            ViewSprite parent = FindParentView();
            if (parent == null)
            {
                return;
            }

            parent.subviews.Remove(this);
            parent.subviews.Insert(index, this);
            RefreshLayerIndex();
        }

        public void RequestRedraw()
        {
            NeedsRedraw = true;
        }

        /// <summary>
        /// Called from RenderFrame each frame. Reassigning AnchorPoint reruns its setter cascade,
        /// and DrawRect always receives a fixed 10x10 rectangle.
        /// </summary>
        public void UpdateLayout(float deltaTime)
        {
            if (NeedsRedraw)
            {
                LayoutSubviews();
            }

            NeedsRedraw = false;
            if (NeedsLayout)
            {
                AnchorPoint = AnchorPoint;
                DrawRect(CGRect.Make(0f, 0f, 10f, 10f));
            }

            NeedsLayout = false;
        }

        public void MarkNeedsLayout()
        {
            NeedsLayout = true;
        }

        public virtual void LayoutSubviews()
        {
        }

        public virtual void DrawRect(CGRect rect)
        {
        }

        /// <summary>
        /// Takes a point in the parent's content space, with origin at the parent's bottom-left. It
        /// shifts the point to the parent's anchor origin, applies the inverse local transform, and
        /// shifts by this view's anchor times size so the result is measured from this view's
        /// bottom-left. A parent view is required.
        /// </summary>
        public CCPoint ConvertToNodeSpace(CCPoint point)
        {
            point = new CCPoint(point.X - FindParentView().contentBounds.size.Width * FindParentView().AnchorPoint.X, point.Y - FindParentView().contentBounds.size.Height * FindParentView().AnchorPoint.Y);
            CCAffineTransform affineLocalTransform = AffineLocalTransform;
            affineLocalTransform = affineLocalTransform.Inverse;
            point = affineLocalTransform.Transform(point);
            point = new CCPoint(point.X + GetContentBounds().size.Width * AnchorPoint.X, point.Y + GetContentBounds().size.Height * AnchorPoint.Y);
            return point;
        }

        /// <summary>
        /// Exact reverse of ConvertToNodeSpace: from this view's bottom-left origin, through the
        /// local transform, to the parent's bottom-left origin.
        /// </summary>
        public CCPoint ConvertToParentSpace(CCPoint point)
        {
            point = new CCPoint(point.X - GetContentBounds().size.Width * AnchorPoint.X, point.Y - GetContentBounds().size.Height * AnchorPoint.Y);
            CCAffineTransform affineLocalTransform = AffineLocalTransform;
            point = affineLocalTransform.Transform(point);
            point = new CCPoint(point.X + FindParentView().contentBounds.size.Width * FindParentView().AnchorPoint.X, point.Y + FindParentView().contentBounds.size.Height * FindParentView().AnchorPoint.Y);
            return point;
        }

        /// <summary>
        /// A null source yields (0,0) instead of converting.
        /// </summary>
        public CCPoint ConvertPointFrom(CCPoint point, ViewSprite source)
        {
            if (source == null)
            {
                return new CCPoint(0f, 0f);
            }
            return source.ComputeConvertedPoint(point, this);
        }

        /// <summary>
        /// Climbs from this view to the first ancestor that lies on the target's ancestor chain,
        /// converting into parent space at each step. It then descends that chain from the common
        /// ancestor down to the target. If the views share no ancestor, the point stays in this
        /// view's topmost space.
        /// </summary>
        public CCPoint ComputeConvertedPoint(CCPoint point, ViewSprite target)
        {
            if (target == this)
            {
                return point;
            }

            float savedScaleX = target.ScaleX;
            float savedScaleY = target.ScaleY;
            // The target's scale is temporarily multiplied by the cosine of its skew angle, then
            // restored at the end. For example, a 60-degree skew halves a scale of 2 to 1 during
            // the conversion.
            if (target.GetSkewXAngle() != 0f)
            {
                target.ScaleX = (float)(target.ScaleX * Math.Cos(target.GetSkewXAngle() / 180.0 * Math.PI));
            }

            if (target.GetSkewYAngle() != 0f)
            {
                target.ScaleY = (float)(target.ScaleY * Math.Cos(target.GetSkewYAngle() / 180.0 * Math.PI));
            }

            CCRawList<ViewSprite> targetChain = new CCRawList<ViewSprite>(false);
            targetChain.Add(target);
            for (ViewSprite ancestor = target.FindParentView(); ancestor != null; ancestor = ancestor.FindParentView())
            {
                targetChain.Add(ancestor);
            }

            // If this view is itself an ancestor of the target, the upward walk adds nothing and
            // the descent starts just below this view.
            ViewSprite commonAncestor = targetChain.Contains(this) ? this : null;
            ViewSprite current = this;
            while (current != null && current.FindParentView() != null)
            {
                point = current.ConvertToParentSpace(point);
                current = current.FindParentView();
                if (targetChain.Contains(current))
                {
                    commonAncestor = current;
                    break;
                }
            }

            targetChain.Reverse();
            bool descending = false;
            for (int i = 0; i < targetChain.Count; i++)
            {
                ViewSprite view = targetChain[i];
                if (descending)
                {
                    point = view.ConvertToNodeSpace(point);
                }

                if (view == commonAncestor)
                {
                    descending = true;
                }
            }

            if (target.GetSkewXAngle() != 0f)
            {
                target.ScaleX = savedScaleX;
            }

            if (target.GetSkewYAngle() != 0f)
            {
                target.ScaleY = savedScaleY;
            }

            return point;
        }

        /// <summary>
        /// Delegates to the source view's ComputeConvertedRect, with this view as the target.
        /// </summary>
        public CGRect ConvertRect(CGRect rect, ViewSprite source)
        {
            return source.ComputeConvertedRect(rect, this);
        }

        /// <summary>
        /// Ownership goes to the first registration. It fails if the touch already has an owner or
        /// if the view already owns some touch.
        /// </summary>
        public static bool RegisterTouch(CCTouch touch, ViewSprite view)
        {
            if (touchOwners == null)
            {
                touchOwners = new List<Tuple<CCTouch, ViewSprite>>(10);
            }

            foreach (Tuple<CCTouch, ViewSprite> entry in touchOwners)
            {
                if (entry.Item1 == touch)
                {
                    return false;
                }

                if (entry.Item2 == view)
                {
                    return false;
                }
            }

            touchOwners.Add(new Tuple<CCTouch, ViewSprite>(touch, view));
            return true;
        }

        /// <summary>
        /// Returns null for a touch no view owns. Otherwise it builds a handler for the owner, with
        /// the previous location as the start point and the current location as the end point.
        /// </summary>
        public static Input.TouchHandler GetTouchTracker(CCTouch touch, TouchPhase.TouchPhase phase)
        {
            if (touchOwners != null)
            {
                foreach (Tuple<CCTouch, ViewSprite> entry in touchOwners)
                {
                    if (entry.Item1 != touch)
                    {
                        continue;
                    }

                    Input.TouchHandler handler = new Input.TouchHandler();
                    handler.TargetView = entry.Item2;
                    handler.SetPhase(phase);
                    handler.SetTouch(touch);
                    handler.SetEndPoint(touch.Location);
                    handler.SetStartPoint(touch.PreviousLocation);
                    return handler;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes at most one entry, the first owned by this view. RegisterTouch allows one touch
        /// per view, so one removal is enough. It iterates a snapshot array because it removes from
        /// the list itself.
        /// </summary>
        public void UnregisterTouches()
        {
            if (touchOwners != null)
            {
                Tuple<CCTouch, ViewSprite>[] array = touchOwners.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    Tuple<CCTouch, ViewSprite> tuple = array[i];
                    if (tuple != null && tuple.Item2 == this)
                    {
                        touchOwners.Remove(tuple);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Drops the ownership entry for this touch, if there is one, so another view can register
        /// it.
        /// </summary>
        public static void ReleaseTouch(CCTouch touch)
        {
            if (touchOwners != null)
            {
                Tuple<CCTouch, ViewSprite>[] array = touchOwners.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    Tuple<CCTouch, ViewSprite> tuple = array[i];
                    if (tuple != null && tuple.Item1 == touch)
                    {
                        touchOwners.Remove(tuple);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only inside an animation block, and once per view per block. Every setter calls it
        /// before writing, so the values captured are the ones from before the block. The motion
        /// flags are cleared so only properties changed in this block animate.
        /// </summary>
        private static void RecordInitialState(ViewSprite view)
        {
            if (animatedViews == null || animatedViews.Contains(view))
            {
                return;
            }

            animatedViews.Add(view);
            view.IsScaling = false;
            view.IsMoving = false;
            view.IsRotating = false;
            view.IsFading = false;
            view.IsSkewing = false;
            view.SavedPosition = view.Position;
            view.OriginalOpacity = view.GetNormalizedOpacity();
            view.OriginalRotation = view.GetRotationAngle();
            view.OriginalScaleX = view.ScaleX;
            view.OriginalScaleY = view.ScaleY;
            view.OriginalSkewX = view.GetSkewXAngle();
            view.OriginalSkewY = view.GetSkewYAngle();
        }

        /// <summary>
        /// Options are masked with CurveLinear and the result is compared against each curve
        /// member; any other value gets a sine ease in-out. Autoreverse appends the reverse action
        /// with mirrored easing, so an ease-out forward pass returns with ease-in.
        /// </summary>
        private static CCFiniteTimeAction ApplyOptions(CCFiniteTimeAction action, Easing.EaseType options, CCFiniteTimeAction reverseAction)
        {
            CCFiniteTimeAction result;
            Easing.EaseType curve = options & Easing.EaseType.CurveLinear;
            if (curve == Easing.EaseType.CurveLinear)
            {
                result = action;
            }
            else if (curve == Easing.EaseType.CurveEaseOut)
            {
                result = new CCEaseOut(action, 2f);
            }
            else if (curve == Easing.EaseType.CurveEaseIn)
            {
                result = new CCEaseIn(action, 2f);
            }
            else
            {
                result = new CCEaseSineInOut(action);
            }

            if ((options & Easing.EaseType.Autoreverse) != 0)
            {
                CCFiniteTimeAction backAction;
                if (curve == Easing.EaseType.CurveLinear)
                {
                    backAction = reverseAction;
                }
                else if (curve == Easing.EaseType.CurveEaseOut)
                {
                    backAction = new CCEaseIn(reverseAction, 2f);
                }
                else if (curve == Easing.EaseType.CurveEaseIn)
                {
                    backAction = new CCEaseOut(reverseAction, 2f);
                }
                else
                {
                    backAction = new CCEaseInOut(reverseAction, 2f);
                }

                result = new CCSequence(result, backAction);
            }

            // Repeat without autoreverse appends the reverse action shortened to 0.01 s so each
            // cycle snaps back to the start. Zero repeats means forever; otherwise the sequence
            // repeats repeatCount times. For example, EaseOut, Autoreverse and Repeat with a count
            // of 3 give Repeat(Sequence(EaseOut, EaseIn), 3).
            if ((options & Easing.EaseType.Repeat) != 0)
            {
                if ((options & Easing.EaseType.Autoreverse) == 0)
                {
                    reverseAction.Duration = 0.01f;
                    result = new CCSequence(result, reverseAction);
                }

                if (repeatCount == 0u)
                {
                    result = new CCRepeatForever(result);
                }
                else
                {
                    result = new CCRepeat(result, repeatCount);
                }
            }

            return result;
        }

        /// <summary>
        /// Must be called from inside the animations delegate, because RunAnimationCore resets the
        /// count to 0 before it invokes the delegate.
        /// </summary>
        public static void SetRepeatCount(uint count)
        {
            repeatCount = count;
        }

        /// <summary>
        /// Runs with no delay, ease in-out and no completion. The next method differs only in
        /// passing a completion.
        /// </summary>
        public static void RunAnimation(double duration, Action animations)
        {
            RunAnimationCore(duration, 0.0, Easing.EaseType.CurveEaseInOut, animations, null);
        }

        public static void RunAnimationWithCallback(double duration, Action animations, Action<bool> completion)
        {
            RunAnimationCore(duration, 0.0, Easing.EaseType.CurveEaseInOut, animations, completion);
        }

        /// <summary>
        /// With a positive delay, the scheduler fires the callback's Update once after that many
        /// seconds, and this call returns without running the delegate. Otherwise setters called in
        /// the delegate record the original state and targets, and the loop below turns them into
        /// actions.
        /// </summary>
        public static void RunAnimationCore(double duration, double delay, Easing.EaseType options, Action animations, Action<bool> completion)
        {
            if (delay > 0.0)
            {
                Game.Timers.ScheduledCallback delayedCallback = new Game.Timers.ScheduledCallback((float)duration, options, animations, completion);
                Application.Scheduler.Schedule(delayedCallback.Update, delayedCallback, 0f, 0u, (float)delay, false);
                return;
            }

            animatedViews = new List<ViewSprite>();
            repeatCount = 0u;
            isAnimating = true;
            animations();
            // An endless repeat never schedules a completion. Otherwise the completion fires 0.05
            // s after the total time; for example, duration 0.5 with repeatCount 3 fires at 1.55
            // s.
            if (completion != null && ((options & Easing.EaseType.Repeat) == 0 || repeatCount > 0))
            {
                float totalTime = (float)(duration + delay);
                if (repeatCount > 0)
                {
                    totalTime = (float)(duration * repeatCount + delay);
                }

                Game.Timers.ScheduledCallback completionCallback = new Game.Timers.ScheduledCallback(0f, Easing.EaseType.CurveEaseInOut, null, completion);
                Application.Scheduler.Schedule(completionCallback.Update, completionCallback, 0f, 0u, (float)(totalTime + 0.05), false);
            }

            // Iterates a copy so any addition to animatedViews while actions are built cannot
            // disturb enumeration.
            foreach (ViewSprite view in new List<ViewSprite>(animatedViews))
            {
                if (view.IsMoving)
                {
                    bool alreadyMoving = false;
                    if (view.PositionState != null && !view.PositionState.IsDone)
                    {
                        // A move that is already heading to the same target is left running.
                        // Otherwise the move is stopped and restarted from the old motion's end
                        // point.
                        if (view.TargetPosition == view.PositionMotion.GetEndPosition())
                        {
                            alreadyMoving = true;
                        }
                        else
                        {
                            view.StopAction(view.PositionState);
                        }

                        view.SavedPosition = view.PositionMotion.GetEndPosition();
                    }

                    if (!alreadyMoving)
                    {
                        view.Position = view.SavedPosition;
                        Movement.MoveAction moveTo = new Movement.MoveAction((float)duration, view.TargetPosition);
                        CCFiniteTimeAction moveBack = new Movement.MoveAction((float)duration, view.SavedPosition);
                        CCFiniteTimeAction moveAction = ApplyOptions(moveTo, options, moveBack);
                        view.PositionState = view.RunAction(moveAction);
                    }
                }

                if (view.IsScaling)
                {
                    // Reads back the scale assigned in the block, resets to the original scale,
                    // and tweens forward to the assigned value.
                    view.StartScaleX = view.ScaleX;
                    view.StartScaleY = view.ScaleY;
                    if (view.ScaleState != null && !view.ScaleState.IsDone)
                    {
                        view.StopAction(view.ScaleState);
                    }

                    view.ScaleX = view.OriginalScaleX;
                    view.ScaleY = view.OriginalScaleY;
                    Scaling.ScaleAction scaleTo = new Scaling.ScaleAction((float)duration, view.StartScaleX, view.StartScaleY);
                    CCFiniteTimeAction scaleBack = new Scaling.ScaleAction((float)duration, view.OriginalScaleX, view.OriginalScaleY);
                    view.ScaleAction = ApplyOptions(scaleTo, options, scaleBack);
                    view.ScaleState = view.RunAction(view.ScaleAction);
                }

                if (view.IsRotating)
                {
                    if (view.RotationState != null && !view.RotationState.IsDone)
                    {
                        view.StopAction(view.RotationState);
                    }

                    // The angle assigned in the block becomes the target. The rotate actions use
                    // negated angles because node rotation runs opposite to this class's angle.
                    view.StartRotation = view.GetRotationAngle();
                    view.SetRotationAngle(view.OriginalRotation);
                    CCRotateTo rotateTo = new CCRotateTo((float)duration, -view.StartRotation);
                    CCRotateTo rotateBack = new CCRotateTo((float)duration, -view.OriginalRotation);
                    view.RotationAction = ApplyOptions(rotateTo, options, rotateBack);
                    view.RotationState = view.RunAction(view.RotationAction);
                }

                if (view.IsSkewing)
                {
                    if (view.SkewState != null && !view.SkewState.IsDone)
                    {
                        view.StopAction(view.SkewState);
                    }

                    view.StartSkewX = view.GetSkewXAngle();
                    view.SetSkewXAngle(view.OriginalSkewX);
                    view.StartSkewY = view.GetSkewYAngle();
                    view.SetSkewYAngle(view.OriginalSkewY);
                    PairTweens.PairTween skewTo = new PairTweens.PairTween((float)duration, view.StartSkewX, view.StartSkewY);
                    PairTweens.PairTween skewBack = new PairTweens.PairTween((float)duration, view.OriginalSkewX, view.OriginalSkewY);
                    view.SkewAction = ApplyOptions(skewTo, options, skewBack);
                    view.SkewState = view.RunAction(view.SkewAction);
                }

                if (view.IsFading)
                {
                    bool unchanged = false;
                    // Skips the fade when no fade is running and the opacity ended where it
                    // started.
                    if ((view.OpacityState == null || view.OpacityState.IsDone) && view.GetNormalizedOpacity() == view.OriginalOpacity)
                    {
                        unchanged = true;
                    }

                    if (!unchanged)
                    {
                        view.StopAction(view.OpacityState);
                        view.StartOpacity = view.GetNormalizedOpacity();
                        view.SetNormalizedOpacity(view.OriginalOpacity);
                        Tweens.ScalarTween fadeTo = new Tweens.ScalarTween((float)duration, view.StartOpacity);
                        Tweens.ScalarTween fadeBack = new Tweens.ScalarTween((float)duration, view.OriginalOpacity);
                        view.OpacityAction = ApplyOptions(fadeTo, options, fadeBack);
                        view.OpacityState = view.RunAction(view.OpacityAction);
                    }
                }
            }

            // Setters called after this point act immediately instead of being recorded.
            isAnimating = false;
            animatedViews = null;
        }

        private void ClearScaleState()
        {
            ScaleState = null;
        }

        private void ClearSkewAction()
        {
            SkewAction = null;
        }

        private void ClearRotationAction()
        {
            RotationAction = null;
        }

        private void ClearPositionState()
        {
            PositionState = null;
        }

        private void ClearOpacityAction()
        {
            OpacityAction = null;
        }

        /// <summary>
        /// Runs every frame. It lays out first, then tears down the textures once neither
        /// Presenter.Owner nor usesRenderTexture applies. Otherwise it redraws the subtree into the
        /// textures, but only when some descendant is dirty.
        /// </summary>
        public void RenderFrame(float deltaTime)
        {
            UpdateLayout(deltaTime);
            if (ScaleState != null && ScaleState.IsDone)
            {
                ClearScaleState();
            }

            if (!GetUsesRenderTexture() && Presenter.Owner == null && FrontRenderTexture != null)
            {
                // Before the textures are released, restores normal child visibility so hidden
                // subviews stay hidden and the reflection sprite is not left showing.
                foreach (CCNode child in base.Children)
                {
                    child.Visible = child != ReflectionSprite;
                    if (child is ViewSprite && ((ViewSprite)child).GetIsHidden())
                    {
                        child.Visible = false;
                    }
                }

                RemoveChild(ReflectionSprite, true);
                FrontRenderTexture.Texture.Dispose();
                BackRenderTexture.Texture.Dispose();
                FrontRenderTexture = null;
                BackRenderTexture = null;
                OverlaySprite.Texture.Dispose();
                OverlaySprite = null;
            }

            if (Presenter.Owner == null && !GetUsesRenderTexture())
            {
                return;
            }

            // Skipped while a capture is in progress or the game clock is suspended.
            if (isRendering)
            {
                return;
            }

            if (Timing.GameClock.GetInstance().IsSuspended)
            {
                return;
            }

            isRendering = true;
            isCapturing = true;
            // Textures are created on first use, sized to the content bounds. The front texture
            // and its sprite exist only when usesRenderTexture is off.
            if (FrontRenderTexture == null)
            {
                BackRenderTexture = new CCRenderTexture(contentBounds.size, GetContentBounds().size, CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
                if (!GetUsesRenderTexture())
                {
                    FrontRenderTexture = new CCRenderTexture(contentBounds.size, GetContentBounds().size, CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
                    FrontSprite = FrontRenderTexture.Sprite;
                    FrontRenderTexture.Sprite.IsAntialiased = true;
                }

                OverlaySprite = new CCSprite();
                ReflectionSprite = new CCSprite();
                ReflectionSprite.IsOpacityCascaded = true;
                AttachContentNode(ReflectionSprite);
                if (GetContentTarget() != null)
                {
                    ReflectionSprite.ZOrder = ((CCNode)GetContentTarget()).ZOrder - 10;
                }

                if (!GetUsesRenderTexture())
                {
                    ContentSprite.BlendFunc = CCBlendFunc.Opaque;
                }

                ReflectionSprite.BlendFunc = new CCBlendFunc(1, 0);
                ReflectionSprite.Position = new CCPoint((0.5f - AnchorPoint.X) * contentBounds.size.Width, (0.5f - AnchorPoint.Y) * contentBounds.size.Height);
            }

            bool isClean = true;
            // Clears the dirty flag on every descendant, not just the first dirty one, so one
            // capture covers the whole subtree.
            foreach (ViewSprite view in CollectDescendants())
            {
                if (view.GetIsDirty())
                {
                    isClean = false;
                    view.SetIsDirty(false);
                }
            }

            if (isClean)
            {
                isRendering = false;
                isCapturing = false;
                return;
            }

            foreach (CCNode child in base.Children)
            {
                child.Visible = child != ReflectionSprite;
                if (child is ViewSprite && ((ViewSprite)child).GetIsHidden())
                {
                    child.Visible = false;
                }
            }

            // Opacity cascade is switched off so this node's own opacity is not pushed into its
            // children while they draw. The node is moved so its content falls inside the texture;
            // for 40x20 with anchor 0.5, it goes to (20.5,10.5).
            IsOpacityCascaded = false;
            Position = new CCPoint(GetContentBounds().size.Width * AnchorPoint.X + 0.5f, GetContentBounds().size.Height * AnchorPoint.Y + 0.5f);
            BackRenderTexture.BeginWithClear(0, 0, 0, 0, 1f, 0);
            Visit();
            BackRenderTexture.End();
            BackRenderTexture.ForceRender();
            OverlaySprite.Texture = BackRenderTexture.Texture;
            // Restores the node's normal position after the capture.
            SetLogicalPosition(GetLogicalPosition());
            CCBlendFunc blendFunc = OverlaySprite.BlendFunc;
            if (GetUsesRenderTexture())
            {
                FrontRenderTexture = BackRenderTexture;
                FrontRenderTexture.Sprite.Texture.IsAntialiased = true;
            }
            else
            {
                // Composites ContentSprite and then the overlay, with a temporary blend, into the
                // front texture. The overlay's blend function is restored afterwards.
                FrontRenderTexture.Begin();
                ContentSprite.Visit();
                OverlaySprite.BlendFunc = new CCBlendFunc(772, 0);
                OverlaySprite.Visit();
                OverlaySprite.BlendFunc = blendFunc;
                FrontRenderTexture.End();
                FrontRenderTexture.ForceRender();
            }

            ReflectionSprite.Texture = FrontRenderTexture.Texture;
            // After the capture, only the reflection sprite stays visible.
            foreach (CCNode child in base.Children)
            {
                child.Visible = child == ReflectionSprite;
            }

            IsOpacityCascaded = true;
            isRendering = false;
            isCapturing = false;
        }

        /// <summary>
        /// Antialiasing of the content texture is switched off while Presenter is selected. Outside
        /// a capture, and only when Presenter has an owner, every child except the reflection
        /// sprite is hidden. The content target stays visible unless the view is hidden.
        /// </summary>
        protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
            if (GetContentTarget() != null)
            {
                GetContentTarget().Texture.IsAntialiased = !Presenter.Selected;
            }

            if (Presenter.Owner == null || isCapturing)
            {
                return;
            }

            foreach (CCNode child in base.Children)
            {
                child.Visible = child == ReflectionSprite;
            }

            if (GetContentTarget() != null)
            {
                ((CCNode)GetContentTarget()).Visible = !GetIsHidden();
            }
        }

        /// <summary>
        /// Requires Presenter.Owner. Dropping the reflection sprite and nulling the front texture
        /// make RenderFrame recreate the texture setup on its next capture.
        /// </summary>
        public void RebuildContentSprite()
        {
            if (ReflectionSprite != null)
            {
                RemoveChild(ReflectionSprite, true);
            }

            FrontRenderTexture = null;
            ContentSprite = Presenter.Owner.Sprite;
            ContentSprite.Position = new CCPoint(GetContentBounds().size.Width / 2f, GetContentBounds().size.Height / 2f);
        }

        /// <summary>
        /// Disabled, hidden or fully transparent views block hits for their whole subtree. Subviews
        /// are tried from last to first, so the topmost overlapping subview wins, and each receives
        /// the point converted into its own space. A view is hit when its content bounds contain
        /// the point.
        /// </summary>
        public virtual ViewSprite HitTest(CCPoint point)
        {
            if (GetTouchEnabled() && !GetIsHidden() && GetNormalizedOpacity() != 0f)
            {
                int count = subviews.Count;
                while (--count >= 0)
                {
                    ViewSprite hit = subviews[count].HitTest(ComputeConvertedPoint(point, subviews[count]));
                    if (hit != null)
                    {
                        return hit;
                    }
                }

                if (!CGRect.ContainsPoint(GetContentBounds(), point))
                {
                    return null;
                }

                return this;
            }

            return null;
        }
    }
}
