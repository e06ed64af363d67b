/*
 * Routes each touch between scroll views and the content inside them. TouchesBegan hit-tests the
 * start point: when no bounce scroll view is under it, the hit node gets the touch at once.
 * Otherwise the decision waits until the touch moves more than 15 points, ends, or 0.2 seconds
 * pass. RouteTouch then picks either the original content or a scroll view that accepts the drag.
 * Later moves and the end of the touch are forwarded to that choice. All four dictionaries are
 * keyed by the same CCTouch and shared across the three touch callbacks.
 */
using Effects2;
using App.Scrolling;
using Input;
using Conversion;
using CocosSharp;
using Events;
using System.Collections.Generic;
using System;
using BriroVia;

namespace App.Touch.Routing
{
    internal class TouchRouterNode : ViewSprite
    {
        /// <summary>
        /// Handler for each touch, kept from TouchesBegan until the touch is routed or ends;
        /// RouteTouch does nothing for a touch without an entry here.
        /// </summary>
        Dictionary<CCTouch, TouchHandler> pendingTouches;
        /// <summary>
        /// Start point in this node's space, reused by RouteTouch to hit-test again.
        /// </summary>
        Dictionary<CCTouch, CCPoint> touchStarts;
        Dictionary<CCTouch, ViewSprite> touchTargets;
        /// <summary>
        /// False while the target is only provisional; TouchesMoved forwards only when this is
        /// true.
        /// </summary>
        Dictionary<CCTouch, bool> touchResolved;
        public TouchRouterNode() : this(new CGRect(0, 0, 0, 0))
        {
        }

        public TouchRouterNode(CGRect frame) : base(frame)
        {
            this.pendingTouches = new Dictionary<CCTouch, TouchHandler>();
            this.touchStarts = new Dictionary<CCTouch, CCPoint>();
            this.touchTargets = new Dictionary<CCTouch, ViewSprite>();
            this.touchResolved = new Dictionary<CCTouch, bool>();
        }

        /// <summary>
        /// Claims every point inside its own bounds, so the touch callbacks arrive here and are
        /// passed on rather than going straight to a child.
        /// </summary>
        public override ViewSprite HitTest(CCPoint point)
        {
            if (!BriroVia.CGRect.ContainsPoint(GetContentBounds(), point))
            {
                return null;
            }
            return this;
        }

        void ForceRouteTouch(CCTouch touch)
        {
            RouteTouch(touch, true);
        }

        /// <summary>
        /// When force is false, nothing is delivered until the movement from the start point passes
        /// the threshold on either axis.
        /// </summary>
        void RouteTouch(CCTouch touch, bool force)
        {
            float deltaX = 0;
            float deltaY = 0;
            float delta = 15;
            TouchHandler handler;
            this.pendingTouches.TryGetValue(touch, out handler);
            if (handler == null)
            {
                return;
            }

            deltaX = touch.Location.X - handler.GetStartPoint().X;
            // Y is taken as start minus current, the reverse of X.
            deltaY = handler.GetStartPoint().Y - touch.Location.Y;
            if (Math.Abs(deltaX) > delta || Math.Abs(deltaY) > delta)
            {
                // Zeroes the smaller axis so the drag is tried as a single-axis scroll. For
                // example, start (100,200) and now (120,195) gives deltaX 20 and deltaY 5, so
                // deltaY becomes 0. Equal magnitudes keep both.
                if (Math.Abs(deltaX) < Math.Abs(deltaY))
                {
                    deltaX = 0;
                }
                else if (Math.Abs(deltaY) < Math.Abs(deltaX))
                {
                    deltaY = 0;
                }

                // Without an enclosing scroll view, the first hit is plain content and takes the
                // touch.
                List<ViewSprite> hits = CollectHits(this, this.touchStarts[touch]);
                if (hits.Count > 0 && !(hits[0] is BounceScrollView))
                {
                    touchTargets[touch] = hits[0];
                }
                else
                {
                    // Reversed, nested scroll views come before the ones that enclose them. The
                    // first that accepts TryScrollBy wins; a refusal clears the choice and the
                    // search goes on. If none accepts, the target is null.
                    hits.Reverse();
                    BounceScrollView scrollView = null;
                    foreach (ViewSprite hit in hits)
                    {
                        if (scrollView != null || !(hit is BounceScrollView))
                        {
                            continue;
                        }

                        scrollView = (BounceScrollView) hit;
                        if (!scrollView.TryScrollBy(deltaX, deltaY))
                        {
                            scrollView = null;
                        }
                    }

                    touchTargets[touch] = scrollView;
                }

                force = true;
            }

            if (!force)
            {
                return;
            }

            ViewSprite target = touchTargets[touch];
            if (target != null)
            {
                target.TouchesBegan(new TouchEvent(new ObjectItem[] {handler}));
            }

            // Removing the pending entry makes the 0.2 second timer a no-op if it fires later.
            this.pendingTouches.Remove(touch);
            this.touchResolved[touch] = true;
        }

        public override void TouchesBegan(TouchEvent touchEvent)
        {
            CCPoint location = default;
            TouchHandler handler = touchEvent.GetTouch() as TouchHandler;
            location = handler.GetLocationInView(this);
            ViewSprite target = base.HitTest(location);
            List<ViewSprite> hits = CollectHits(this, location);
            if (hits.Count == 0)
            {
                return;
            }

            // The content under a scroll view is held back: it is recorded as unresolved and
            // forced after 0.2 seconds if no drag has decided first.
            if (hits[0] is BounceScrollView)
            {
                if (target != null && target != this)
                {
                    target.ScheduleOnce(delegate (float dt)
                    {
                        ForceRouteTouch(handler.GetTouch());
                    }, 0.2f);
                    this.touchTargets[handler.GetTouch()] = target;
                    this.touchResolved[handler.GetTouch()] = false;
                    this.pendingTouches[handler.GetTouch()] = handler;
                    this.touchStarts[handler.GetTouch()] = location;
                }
            }
            else if (target != null && target != this)
            {
                this.touchTargets[handler.GetTouch()] = target;
                this.touchResolved[handler.GetTouch()] = true;
                this.pendingTouches[handler.GetTouch()] = handler;
                this.touchStarts[handler.GetTouch()] = location;
                target.TouchesBegan(touchEvent);
            }

            // Any touch inside a scroll view stops its current momentum, whatever the routing.
            foreach (ViewSprite hit in hits)
            {
                if (hit is BounceScrollView)
                {
                    ((BounceScrollView) hit).ResetVelocity();
                }
            }
        }

        public override void TouchesMoved(TouchEvent touchEvent)
        {
            TouchHandler handler = touchEvent.GetTouch() as TouchHandler;
            ViewSprite target = null;
            this.touchTargets.TryGetValue(handler.GetTouch(), out target);
            if (target != null && this.touchResolved[handler.GetTouch()])
            {
                target.TouchesMoved(touchEvent);
                return;
            }

            // An unresolved touch is still being classified, so each move re-checks the threshold.
            RouteTouch(handler.GetTouch(), false);
        }

        public override void TouchesEnded(TouchEvent touchEvent)
        {
            TouchHandler handler = touchEvent.GetTouch() as TouchHandler;
            TouchHandler pending = null;
            ViewSprite target = null;
            this.touchTargets.TryGetValue(handler.GetTouch(), out target);
            this.pendingTouches.TryGetValue(handler.GetTouch(), out pending);
            if (target == null)
            {
                return;
            }

            // An unresolved touch that ends before routing is a tap. The provisional target gets
            // its TouchesBegan first, so it sees a begin before the end.
            if (pending != null && !this.touchResolved[handler.GetTouch()])
            {
                target.TouchesBegan(new TouchEvent(new ObjectItem[] {pending}));
            }

            this.pendingTouches.Remove(handler.GetTouch());
            this.touchTargets.Remove(handler.GetTouch());
            target.TouchesEnded(touchEvent);
        }

        /// <summary>
        /// Hidden, touch-disabled or fully transparent nodes add nothing, nor does anything below
        /// them. A scroll view containing the point is added before its descendants, so enclosing
        /// scroll views come first. Subviews are visited last to first, with the point converted
        /// into each child's space. A node that is not a scroll view is added only when nothing
        /// below it matched and the point lies in its bounds.
        /// </summary>
        List<ViewSprite> CollectHits(ViewSprite node, CCPoint point)
        {
            List<ViewSprite> hits = new List<ViewSprite>();
            if (!node.GetTouchEnabled() || node.GetIsHidden() || node.GetNormalizedOpacity() == 0)
            {
                return hits;
            }

            if (node is BounceScrollView && BriroVia.CGRect.ContainsPoint(node.GetContentBounds(), point))
            {
                hits.Add(node);
            }

            int index = node.GetSubviews().Count - 1;
            while (index >= 0)
            {
                hits.AddRange(CollectHits(node.GetSubviews()[index], node.ComputeConvertedPoint(point, node.GetSubviews()[index])));
                index -= 1;
            }

            if (hits.Count == 0 && BriroVia.CGRect.ContainsPoint(node.GetContentBounds(), point))
            {
                hits.Add(node);
            }

            return hits;
        }
    }
}
