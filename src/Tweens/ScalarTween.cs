/*
 * Fades a sprite's normalized opacity from its value at start to an end value. The action captures
 * the starting opacity so Reverse fades back to it. The state reads that opacity again from the
 * sprite and sets the linearly interpolated value on each update.
 */
using System;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
namespace Tweens
{
    internal class ScalarTween : CCFiniteTimeAction
    {
        protected float EndValue;
        protected float StartValue;
        public ScalarTween(float duration, float endValue) : base(duration)
        {
            EndValue = endValue;
        }
        protected override CCActionState StartAction(CCNode target)
        {
            StartValue = ((Effects2.ViewSprite)target).GetNormalizedOpacity();
            return new TweenStates.ScalarTweenState(this, target, EndValue);
        }
        public override CCFiniteTimeAction Reverse()
        {
            // Before the action has been started, StartValue is still the default 0, so the
            // reversed action fades to 0.
            return new ScalarTween(Duration, StartValue);
        }
    }
}
namespace TweenStates
{
    internal class ScalarTweenState : CCFiniteTimeActionState
    {
        private readonly float endValue;
        private readonly float startValue;
        private readonly Effects2.ViewSprite sprite;
        public ScalarTweenState(Tweens.ScalarTween action, CCNode target, float endValue) : base(action, target)
        {
            sprite = target as Effects2.ViewSprite;
            if (sprite == null)
            {
                throw new InvalidOperationException(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9312));
            }
            startValue = sprite.GetNormalizedOpacity();
            this.endValue = endValue;
        }
        public override void Update(float time)
        {
            // Fading from 1 to 0 sets opacity 0.75 at time 0.25.
            sprite.SetNormalizedOpacity(startValue + (endValue - startValue) * time);
        }
    }
}
