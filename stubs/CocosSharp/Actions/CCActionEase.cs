// Stand-in for CocosSharp 1.6: easing wrappers; each starts its inner action (the program's tweens included) and drives it with eased time.
using System;

namespace CocosSharp
{
    public abstract class CCActionEase : CCFiniteTimeAction
    {
        protected CCActionEase(CCFiniteTimeAction action)
            : base(action.Duration)
        {
            InnerAction = action;
        }

        internal CCFiniteTimeAction InnerAction { get; private set; }

        internal abstract float Ease(float time);

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCActionEaseState(this, target);
        }
    }

    internal class CCActionEaseState : CCFiniteTimeActionState
    {
        private readonly CCActionEase ease;
        private readonly CCFiniteTimeActionState innerState;

        internal CCActionEaseState(CCActionEase action, CCNode target)
            : base(action, target)
        {
            ease = action;
            innerState = CCFiniteTimeAction.StartChild(action.InnerAction, target);
        }

        public override void Update(float time)
        {
            innerState.Drive(time >= 1f ? 1f : ease.Ease(time));
        }

        protected internal override void Stop()
        {
            innerState.Stop();
            base.Stop();
        }
    }

    public abstract class CCEaseRateAction : CCActionEase
    {
        protected CCEaseRateAction(CCFiniteTimeAction action, float rate)
            : base(action)
        {
            Rate = rate;
        }

        internal float Rate { get; private set; }
    }

    public class CCEaseIn : CCEaseRateAction
    {
        public CCEaseIn(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            return (float)Math.Pow(time, Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseIn(InnerAction.Reverse(), 1f / Rate);
        }
    }

    public class CCEaseOut : CCEaseRateAction
    {
        public CCEaseOut(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            return (float)Math.Pow(time, 1f / Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseOut(InnerAction.Reverse(), 1f / Rate);
        }
    }

    public class CCEaseInOut : CCEaseRateAction
    {
        public CCEaseInOut(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            time *= 2f;
            if (time < 1f)
            {
                return 0.5f * (float)Math.Pow(time, Rate);
            }

            return 1f - 0.5f * (float)Math.Pow(2f - time, Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseInOut(InnerAction.Reverse(), Rate);
        }
    }

    public class CCEaseSineInOut : CCActionEase
    {
        public CCEaseSineInOut(CCFiniteTimeAction action)
            : base(action)
        {
        }

        internal override float Ease(float time)
        {
            return -0.5f * ((float)Math.Cos(Math.PI * time) - 1f);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseSineInOut(InnerAction.Reverse());
        }
    }
}
