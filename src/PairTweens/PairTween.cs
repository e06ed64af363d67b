/*
 * Tweens a sprite's skew X and Y angles together, from their values at start to two end angles.
 * The action reads the current angles when it is started, so Reverse returns to them. Its state
 * reads them again from the sprite and interpolates both linearly on each update.
 */
using System;
using CocosSharp;
namespace PairTweens
{
    internal class PairTween : CCFiniteTimeAction
    {
        protected float EndPrimary;
        protected float StartPrimary;
        protected float EndSecondary;
        protected float StartSecondary;
        public PairTween(float duration, float endPrimary, float endSecondary) : base(duration)
        {
            EndPrimary = endPrimary;
            EndSecondary = endSecondary;
        }
        protected override CCActionState StartAction(CCNode target)
        {
            // Primary maps to the skew X angle and Secondary to skew Y throughout, and a target
            // that is not a ViewSprite fails at this cast.
            StartPrimary = ((Effects2.ViewSprite)target).GetSkewXAngle();
            StartSecondary = ((Effects2.ViewSprite)target).GetSkewYAngle();
            return new PairTweenStates.PairTweenState(this, target, EndPrimary, EndSecondary);
        }
        public override CCFiniteTimeAction Reverse()
        {
            return new PairTween(base.Duration, StartPrimary, StartSecondary);
        }
    }
}
namespace PairTweenStates
{
    internal class PairTweenState : CCFiniteTimeActionState
    {
        protected float EndPrimary;
        protected float StartPrimary;
        protected float EndSecondary;
        protected float StartSecondary;
        private readonly Effects2.ViewSprite sprite;
        public PairTweenState(PairTweens.PairTween action, CCNode target, float endPrimary, float endSecondary) : base(action, target)
        {
            sprite = target as Effects2.ViewSprite;
            // Acts as a single check, since the throw leaves the loop the first time its body
            // runs.
            while (sprite == null)
            {
                throw new InvalidOperationException(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9312));
            }

            StartPrimary = sprite.GetSkewXAngle();
            StartSecondary = sprite.GetSkewYAngle();
            EndPrimary = endPrimary;
            EndSecondary = endSecondary;
        }
        public override void Update(float time)
        {
            // At time 0.25, a skew X going from 0 to 30 is set to 7.5.
            sprite.SetSkewXAngle(StartPrimary + (EndPrimary - StartPrimary) * time);
            sprite.SetSkewYAngle(StartSecondary + (EndSecondary - StartSecondary) * time);
        }
    }
}
