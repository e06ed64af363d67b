/*
 * A touchable sprite node that sends touch-down and touch-up events to callbacks registered under
 * TouchFlags values. ConfigureSprite swaps in the displayed sprite and sets the content bounds to
 * its size, and TouchesEnded uses those bounds to decide between inside and outside. Callbacks
 * live in two lazily created dictionaries: parameterless actions, and handlers that receive the
 * node. For a given flag the action wins, and the handler runs only when no action is registered.
 */
namespace TouchInput
{
    using System;
    using System.Collections.Generic;
    using CocosSharp;
    using BriroVia;
    using Frames;
    using Effects2;
    using Game.Sprites;
    using Events;
    using Input;
    using AppUtilities;
    using TextLayout;

    internal class GestureNode : ViewSprite
    {
        public void ConfigureSprite(SpriteCache a, TextAlignment b)
        {
            // Detach the previous content first, so repeated calls replace the sprite instead of
            // stacking them.
            if (GetContentTarget() != null)
            {
                GetContentTarget().RemoveFromParent(true);
            }

            // A frame from the sprite cache is preferred; otherwise the sprite is built straight
            // from the image name.
            CCSpriteFrame cf = SpriteCache.GetSpriteFrame(a.GetImageName());
            if (cf != null)
            {
                SetContentTarget(new ShearSprite(cf));
            }
            else
            {
                SetContentTarget(new ShearSprite(a.GetImageName()));
            }

            GetContentTarget().Name = a.GetImageName();
            GetContentTarget().AnchorPoint = new CCPoint(0.5f, 0.5f);
            GetContentTarget().ZOrder = -2;
            GetContentTarget().FlipY = true;

            AttachContentNode(GetContentTarget());
            // The bounds start at the origin and match the sprite size, so they frame only the
            // sprite for the hit test in TouchesEnded.
            SetContentBounds(CGRect.Make(0, 0, GetContentTarget().ContentSize.Width, GetContentTarget().ContentSize.Height));
        }


        public void RegisterHandler(Action<GestureNode> a, TouchFlags b)
        {
            if (handlers == null)
            {
                handlers = new Dictionary <TouchFlags, Action<GestureNode>>();
            }

            // The indexer overwrites, so each flag keeps one handler and a later registration
            // replaces an earlier one.
            handlers [b] = a;
        }

        public void RegisterAction(Action a, TouchFlags b)
        {
            if (actions == null)
            {
                actions = new Dictionary <TouchFlags, Action>();
            }
            actions [b] = a;
        }

        public GestureNode()
        {
            SetIsActive (true);
        }

        public GestureNode(CGRect a)
            : base(a)
        {
            SetIsActive(true);
        }


        public override void TouchesMoved(TouchEvent a)
        {
        }

        public override void TouchesEnded(TouchEvent a)
        {
            // Full opacity is restored before the touch-enabled check, so the press dimming is
            // undone even when no callback fires.
            if (GetIsActive())
            {
                SetNormalizedOpacity(1f);
            }

            if (!GetTouchEnabled())
            {
                return;
            }

            var touch = a.GetTouch() as TouchHandler;
            CCPoint point = touch.GetLocationInView(this);

            AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7830) + point.ToString());

            // For example, with a 100x50 sprite, a release at (120, 10) lies outside the bounds
            // and fires TouchUpOutside.
            if (CGRect.ContainsPoint(GetContentBounds(), point))
            {
                if (actions != null && actions.ContainsKey(TouchFlags.TouchUpInside))
                {
                    actions [TouchFlags.TouchUpInside].Invoke();
                }
                else if (handlers != null && handlers.ContainsKey(TouchFlags.TouchUpInside))
                {
                    handlers [TouchFlags.TouchUpInside].Invoke(this);
                }
            }
            else
            {
                if (actions != null && actions.ContainsKey(TouchFlags.TouchUpOutside))
                {
                    actions [TouchFlags.TouchUpOutside].Invoke();
                }
                else if (handlers != null && handlers.ContainsKey(TouchFlags.TouchUpOutside))
                {
                    handlers [TouchFlags.TouchUpOutside].Invoke(this);
                }
            }
        }

        public override void TouchesBegan(TouchEvent a)
        {
            TouchHandler position = a.GetTouch() as TouchHandler;

            if (GetIsActive()) {
                // The press dims the node to half opacity. Callbacks below still fire when the
                // node is inactive.
                SetNormalizedOpacity(0.5f);
            }

            if (actions != null && actions.ContainsKey(TouchFlags.TouchDown))
            {
                actions [TouchFlags.TouchDown].Invoke();
            }
            else if (handlers != null && handlers.ContainsKey(TouchFlags.TouchDown))
            {
                handlers [TouchFlags.TouchDown].Invoke(this);
            }
        }


        Dictionary <TouchFlags, Action> actions;

        Dictionary <TouchFlags, Action<GestureNode>> handlers;

        /// <summary>
        /// This flag gates only the opacity feedback, not callback dispatch.
        /// </summary>
        bool isActive = true;

        public bool GetIsActive()
        {
            return isActive;
        }

        public void SetIsActive(bool a)
        {
            isActive = a;
        }

        int priority = 0;

        public int GetPriority()
        {
            return priority;
        }

        public void SetPriority(int a)
        {
            priority = a;
        }
    }
}
