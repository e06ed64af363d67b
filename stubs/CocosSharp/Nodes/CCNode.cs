// Stand-in for CocosSharp 1.6: CCNode, the scene-graph node (children sorted by z then arrival, transforms, opacity/colour cascade, actions, schedules, listeners).
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCNode : ICCUpdatable, IDisposable
    {
        private static long globalOrderOfArrival = 1;

        protected bool transformIsDirty = true;
        protected CCAffineTransform affineLocalTransform = CCAffineTransform.Identity;

        private CCPoint position;
        private CCPoint anchorPoint;
        private CCPoint anchorPointInPoints;
        private CCSize contentSize;
        private float scaleX = 1f;
        private float scaleY = 1f;
        private float rotationX;
        private float rotationY;
        private float skewX;
        private float skewY;
        private bool visible = true;
        private bool ignoreAnchorPointForPosition;
        private int zOrder;
        private long orderOfArrival;
        private bool isReorderChildDirty;
        private bool isOpacityCascaded;
        private CCColor3B realColor = CCColor3B.White;
        private CCColor3B displayedColor = CCColor3B.White;
        private CCCamera camera;
        private CCWindow window;
        private List<CCEventListener> eventListeners;

        public CCNode()
        {
            RealOpacity = 255;
            DisplayedOpacity = 255;
        }

        public CCNode(CCSize contentSize)
            : this()
        {
            this.contentSize = contentSize;
        }

        public CCRawList<CCNode> Children { get; protected set; }

        public int ChildrenCount
        {
            get { return Children == null ? 0 : Children.Count; }
        }

        public CCNode Parent { get; internal set; }

        public string Name { get; set; }

        internal CCScene Scene { get; set; }

        internal bool IsRunning { get; private set; }

        internal bool IsDisposed { get; private set; }

        internal List<CCEventListener> EventListeners
        {
            get { return eventListeners; }
        }

        public virtual CCWindow Window
        {
            get
            {
                if (window != null)
                {
                    return window;
                }

                return Scene == null ? null : Scene.Window;
            }
            set
            {
                window = value;
            }
        }

        public virtual CCCamera Camera
        {
            get
            {
                if (camera != null)
                {
                    return camera;
                }

                return Parent == null ? null : Parent.Camera;
            }
            set
            {
                camera = value;
            }
        }

        // Position and geometry

        public virtual CCPoint Position
        {
            get { return position; }
            set
            {
                position = value;
                transformIsDirty = true;
            }
        }

        public virtual float PositionX
        {
            get { return position.X; }
            set { Position = new CCPoint(value, position.Y); }
        }

        public virtual CCPoint AnchorPoint
        {
            get { return anchorPoint; }
            set
            {
                anchorPoint = value;
                anchorPointInPoints = new CCPoint(contentSize.Width * value.X, contentSize.Height * value.Y);
                transformIsDirty = true;
            }
        }

        // Constructors of engine nodes set these without calling the virtual properties a subclass may override.
        internal void InitAnchorPoint(CCPoint value, bool ignoreForPosition)
        {
            anchorPoint = value;
            anchorPointInPoints = new CCPoint(contentSize.Width * value.X, contentSize.Height * value.Y);
            ignoreAnchorPointForPosition = ignoreForPosition;
            transformIsDirty = true;
        }

        public virtual CCSize ContentSize
        {
            get { return contentSize; }
            set
            {
                contentSize = value;
                anchorPointInPoints = new CCPoint(value.Width * anchorPoint.X, value.Height * anchorPoint.Y);
                transformIsDirty = true;
            }
        }

        public virtual bool IgnoreAnchorPointForPosition
        {
            get { return ignoreAnchorPointForPosition; }
            set
            {
                ignoreAnchorPointForPosition = value;
                transformIsDirty = true;
            }
        }

        public virtual float Scale
        {
            get { return scaleX; }
            set
            {
                scaleX = value;
                scaleY = value;
                transformIsDirty = true;
            }
        }

        public virtual float ScaleX
        {
            get { return scaleX; }
            set
            {
                scaleX = value;
                transformIsDirty = true;
            }
        }

        public virtual float ScaleY
        {
            get { return scaleY; }
            set
            {
                scaleY = value;
                transformIsDirty = true;
            }
        }

        public virtual float Rotation
        {
            get { return rotationX; }
            set
            {
                rotationX = value;
                rotationY = value;
                transformIsDirty = true;
            }
        }

        public virtual float RotationX
        {
            get { return rotationX; }
            set
            {
                rotationX = value;
                transformIsDirty = true;
            }
        }

        internal float RotationY
        {
            get { return rotationY; }
            set
            {
                rotationY = value;
                transformIsDirty = true;
            }
        }

        public virtual float SkewX
        {
            get { return skewX; }
            set
            {
                skewX = value;
                transformIsDirty = true;
            }
        }

        public virtual float SkewY
        {
            get { return skewY; }
            set
            {
                skewY = value;
                transformIsDirty = true;
            }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public int ZOrder
        {
            get { return zOrder; }
            set
            {
                if (Parent != null)
                {
                    Parent.ReorderChild(this, value);
                }
                else
                {
                    zOrder = value;
                }
            }
        }

        // Transforms

        public virtual CCAffineTransform AffineLocalTransform
        {
            get
            {
                if (transformIsDirty)
                {
                    UpdateTransform();
                }

                return affineLocalTransform;
            }
        }

        public CCAffineTransform AffineWorldTransform
        {
            get
            {
                CCAffineTransform local = AffineLocalTransform;
                if (Parent == null)
                {
                    return local;
                }

                CCAffineTransform parentWorld = Parent.AffineWorldTransform;
                CCAffineTransform world;
                CCAffineTransform.Concat(ref local, ref parentWorld, out world);
                return world;
            }
        }

        public CCRect BoundingBox
        {
            get
            {
                CCRect rect = new CCRect(0f, 0f, ContentSize.Width, ContentSize.Height);
                return AffineLocalTransform.Transform(rect);
            }
        }

        public virtual void UpdateTransform()
        {
            float x = position.X;
            float y = position.Y;
            if (ignoreAnchorPointForPosition)
            {
                x += anchorPointInPoints.X;
                y += anchorPointInPoints.Y;
            }

            float cx = 1f;
            float sx = 0f;
            float cy = 1f;
            float sy = 0f;
            if (rotationX != 0f || rotationY != 0f)
            {
                double radiansX = -rotationX * Math.PI / 180.0;
                double radiansY = -rotationY * Math.PI / 180.0;
                cx = (float)Math.Cos(radiansX);
                sx = (float)Math.Sin(radiansX);
                cy = (float)Math.Cos(radiansY);
                sy = (float)Math.Sin(radiansY);
            }

            bool needsSkewMatrix = skewX != 0f || skewY != 0f;
            if (!needsSkewMatrix && (anchorPointInPoints.X != 0f || anchorPointInPoints.Y != 0f))
            {
                x += cy * -anchorPointInPoints.X * scaleX + -sx * -anchorPointInPoints.Y * scaleY;
                y += sy * -anchorPointInPoints.X * scaleX + cx * -anchorPointInPoints.Y * scaleY;
            }

            CCAffineTransform transform = new CCAffineTransform(cy * scaleX, sy * scaleX, -sx * scaleY, cx * scaleY, x, y);
            if (needsSkewMatrix)
            {
                CCAffineTransform skew = new CCAffineTransform(
                    1f,
                    (float)Math.Tan(skewY * Math.PI / 180.0),
                    (float)Math.Tan(skewX * Math.PI / 180.0),
                    1f,
                    0f,
                    0f);
                CCAffineTransform skewed;
                CCAffineTransform.Concat(ref skew, ref transform, out skewed);
                transform = skewed;
                if (anchorPointInPoints.X != 0f || anchorPointInPoints.Y != 0f)
                {
                    CCPoint shift = new CCPoint(
                        transform.A * -anchorPointInPoints.X + transform.C * -anchorPointInPoints.Y,
                        transform.B * -anchorPointInPoints.X + transform.D * -anchorPointInPoints.Y);
                    transform.Tx += shift.X;
                    transform.Ty += shift.Y;
                }
            }

            affineLocalTransform = transform;
            transformIsDirty = false;
        }

        // As the 1.6 engine does: through this node's own world transform (the game's root view
        // flips y and then negates the result, LaunchScene.cs and TouchHandler.GetLocationInView).
        public CCPoint WorldToParentspace(CCPoint point)
        {
            return AffineWorldTransform.Inverse.Transform(point);
        }

        // Opacity and colour

        public byte RealOpacity { get; set; }

        public byte DisplayedOpacity { get; protected set; }

        public virtual byte Opacity
        {
            get { return RealOpacity; }
            set
            {
                RealOpacity = value;
                DisplayedOpacity = value;
                UpdateCascadeOpacity();
            }
        }

        public virtual bool IsOpacityCascaded
        {
            get { return isOpacityCascaded; }
            set
            {
                if (isOpacityCascaded == value)
                {
                    return;
                }

                isOpacityCascaded = value;
                if (value)
                {
                    UpdateCascadeOpacity();
                }
                else
                {
                    DisableCascadeOpacity();
                }
            }
        }

        public virtual CCColor3B Color
        {
            get { return realColor; }
            set
            {
                realColor = value;
                displayedColor = value;
                UpdateCascadeColor();
            }
        }

        internal CCColor3B DisplayedColor
        {
            get { return displayedColor; }
        }

        public virtual void UpdateColor()
        {
        }

        internal void UpdateCascadeOpacity()
        {
            byte parentOpacity = 255;
            if (Parent != null && Parent.IsOpacityCascaded)
            {
                parentOpacity = Parent.DisplayedOpacity;
            }

            UpdateDisplayedOpacity(parentOpacity);
        }

        internal void UpdateDisplayedOpacity(byte parentOpacity)
        {
            DisplayedOpacity = (byte)(RealOpacity * parentOpacity / 255);
            UpdateColor();
            if (isOpacityCascaded && Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children.Elements[i].UpdateDisplayedOpacity(DisplayedOpacity);
                }
            }
        }

        private void DisableCascadeOpacity()
        {
            DisplayedOpacity = RealOpacity;
            if (Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children.Elements[i].UpdateDisplayedOpacity(255);
                }
            }
        }

        internal void UpdateCascadeColor()
        {
            // Colour cascading is off for every node (the program never turns it on).
            UpdateDisplayedColor(CCColor3B.White);
        }

        internal void UpdateDisplayedColor(CCColor3B parentColor)
        {
            displayedColor = new CCColor3B(
                (byte)(realColor.R * parentColor.R / 255),
                (byte)(realColor.G * parentColor.G / 255),
                (byte)(realColor.B * parentColor.B / 255));
            UpdateColor();
        }

        // Children

        public void AddChild(CCNode child, int zOrder = 0)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }

            if (child == this)
            {
                throw new ArgumentException("A node cannot be its own child", "child");
            }

            if (child.Parent != null)
            {
                CCLog.Log("CCNode.AddChild: {0} already has a parent; it is moved", child.GetType().Name);
                child.Parent.RemoveChild(child, false);
            }

            if (Children == null)
            {
                Children = new CCRawList<CCNode>(4);
            }

            isReorderChildDirty = true;
            child.zOrder = zOrder;
            child.orderOfArrival = globalOrderOfArrival++;
            Children.Add(child);
            child.Parent = this;
            if (Scene != null)
            {
                child.AttachToScene(Scene);
            }

            if (IsRunning)
            {
                child.OnEnter();
            }

            if (isOpacityCascaded)
            {
                child.UpdateCascadeOpacity();
            }

        }

        public virtual void RemoveChild(CCNode child, bool cleanup = true)
        {
            if (child == null || Children == null)
            {
                return;
            }

            int index = Children.IndexOf(child);
            if (index < 0)
            {
                return;
            }

            if (child.IsRunning)
            {
                child.OnExit();
            }

            if (cleanup)
            {
                child.Cleanup();
            }

            child.Parent = null;
            child.DetachFromScene();
            Children.RemoveAt(index);
        }

        public void RemoveFromParent(bool cleanup = true)
        {
            if (Parent != null)
            {
                Parent.RemoveChild(this, cleanup);
            }
        }

        internal void ReorderChild(CCNode child, int zOrder)
        {
            isReorderChildDirty = true;
            child.orderOfArrival = globalOrderOfArrival++;
            child.zOrder = zOrder;
        }

        public void SortAllChildren()
        {
            if (!isReorderChildDirty || Children == null)
            {
                return;
            }

            Array.Sort(Children.Elements, 0, Children.Count, NodeOrderComparer.Instance);
            isReorderChildDirty = false;
        }

        internal void AttachToScene(CCScene scene)
        {
            Scene = scene;
            AddedToScene();
            if (Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children.Elements[i].AttachToScene(scene);
                }
            }
        }

        internal void DetachFromScene()
        {
            if (this is CCScene)
            {
                return;
            }

            Scene = null;
            if (Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children.Elements[i].DetachFromScene();
                }
            }
        }

        internal virtual void AddedToScene()
        {
        }

        // Running state

        internal virtual void OnEnter()
        {
            IsRunning = true;
            CCScheduler scheduler = CCScheduler.Shared;
            scheduler.ResumeTarget(this);
            scheduler.ActionManager.ResumeTarget(this);
            if (Children != null)
            {
                CCNode[] children = Children.ToArray();
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].Parent == this && !children[i].IsRunning)
                    {
                        children[i].OnEnter();
                    }
                }
            }
        }

        internal virtual void OnExit()
        {
            IsRunning = false;
            CCScheduler scheduler = CCScheduler.Shared;
            scheduler.PauseTarget(this);
            scheduler.ActionManager.PauseTarget(this);
            if (Children != null)
            {
                CCNode[] children = Children.ToArray();
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].IsRunning)
                    {
                        children[i].OnExit();
                    }
                }
            }
        }

        internal void Cleanup()
        {
            StopAllActions();
            UnscheduleAll();
            if (Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children.Elements[i].Cleanup();
                }
            }
        }

        // Actions

        public CCActionState RunAction(CCAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            return CCScheduler.Shared.ActionManager.AddAction(action, this, !IsRunning);
        }

        public void StopAction(CCActionState actionState)
        {
            CCScheduler.Shared.ActionManager.RemoveAction(actionState);
        }

        public void StopAllActions()
        {
            CCScheduler.Shared.ActionManager.RemoveAllActionsFromTarget(this);
        }

        // Scheduling

        public void Schedule(Action<float> selector)
        {
            Schedule(selector, 0f);
        }

        public void Schedule(Action<float> selector, float interval)
        {
            CCScheduler.Shared.Schedule(selector, this, interval, CCScheduler.RepeatForever, 0f, !IsRunning);
        }

        public void ScheduleOnce(Action<float> selector, float delay)
        {
            CCScheduler.Shared.Schedule(selector, this, 0f, 0u, delay, !IsRunning);
        }

        public void Unschedule(Action<float> selector)
        {
            CCScheduler.Shared.Unschedule(selector, this);
        }

        public void UnscheduleAll()
        {
            CCScheduler.Shared.Unschedule(this);
        }

        void ICCUpdatable.Update(float dt)
        {
        }

        // Events

        public void AddEventListener(CCEventListener listener, CCNode node = null)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            CCNode owner = node ?? this;
            if (owner.eventListeners == null)
            {
                owner.eventListeners = new List<CCEventListener>();
            }

            if (!owner.eventListeners.Contains(listener))
            {
                owner.eventListeners.Add(listener);
            }
        }

        // Drawing pass (no pixels: the renderers only record what would be drawn)

        public void Visit()
        {
            CCAffineTransform identity = CCAffineTransform.Identity;
            Visit(ref identity);
        }

        public virtual void Visit(ref CCAffineTransform parentWorldTransform)
        {
            if (!Visible)
            {
                return;
            }

            if (transformIsDirty)
            {
                UpdateTransform();
            }

            CCAffineTransform worldTransform;
            CCAffineTransform.Concat(ref affineLocalTransform, ref parentWorldTransform, out worldTransform);
            SortAllChildren();
            int i = 0;
            if (Children != null)
            {
                for (; i < Children.Count; i++)
                {
                    CCNode child = Children.Elements[i];
                    if (child.zOrder >= 0)
                    {
                        break;
                    }

                    child.Visit(ref worldTransform);
                }
            }

            VisitRenderer(ref worldTransform);
            if (Children != null)
            {
                for (; i < Children.Count; i++)
                {
                    Children.Elements[i].Visit(ref worldTransform);
                }
            }
        }

        protected virtual void VisitRenderer(ref CCAffineTransform worldTransform)
        {
        }

        // Disposal

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            Cleanup();
            eventListeners = null;
            if (Children != null)
            {
                CCNode[] children = Children.ToArray();
                for (int i = 0; i < children.Length; i++)
                {
                    children[i].Dispose();
                }
            }
        }

        private sealed class NodeOrderComparer : IComparer<CCNode>
        {
            internal static readonly NodeOrderComparer Instance = new NodeOrderComparer();

            public int Compare(CCNode a, CCNode b)
            {
                if (a.zOrder != b.zOrder)
                {
                    return a.zOrder < b.zOrder ? -1 : 1;
                }

                return a.orderOfArrival.CompareTo(b.orderOfArrival);
            }
        }
    }
}
