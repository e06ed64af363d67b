/*
 * Animates a node's X and Y scale from the values it has when the state is created to two target
 * values. The action only holds the targets, and the state stores itself in a ViewSprite's
 * ScaleMotion so Retarget can change the targets and stretch the duration while it runs. Reverse
 * is not supported and throws.
 */
using System;
using CocosSharp;
namespace Scaling
{
    internal class ScaleAction : CCFiniteTimeAction
    {
        private float startScale;
        private float endScale;
        public float GetStartScale()
        {
            return startScale;
        }
        private void SetStartScale(float value)
        {
            startScale = value;
        }
        public float GetEndScale()
        {
            return endScale;
        }
        private void SetEndScale(float value)
        {
            endScale = value;
        }
        /// <summary>
        /// Passing one scale gives both targets the same value, so the node scales uniformly.
        /// </summary>
        public ScaleAction(float duration, float scale) : this(duration, scale, scale)
        {
        }
        public ScaleAction(float duration, float startScale, float endScale) : base(duration)
        {
            SetStartScale(startScale);
            SetEndScale(endScale);
        }
        public override CCFiniteTimeAction Reverse()
        {
            throw new NotSupportedException();
        }
        protected override CCActionState StartAction(CCNode target)
        {
            return new ScalingStates.ScaleActionState(this, target);
        }
    }
}
namespace ScalingStates
{
    internal class ScaleActionState : CCFiniteTimeActionState
    {
        protected float ScaleXDelta;
        protected float ScaleYDelta;
        protected float TargetScaleX;
        protected float TargetScaleY;
        protected float InitialScaleX;
        protected float InitialScaleY;
        public ScaleActionState(Scaling.ScaleAction action, CCNode target) : base(action, target)
        {
            InitialScaleX = target.ScaleX;
            InitialScaleY = target.ScaleY;
            // The action's start scale becomes the X target and its end scale the Y target, while
            // the initial values come from the node itself.
            TargetScaleX = action.GetStartScale();
            TargetScaleY = action.GetEndScale();
            ScaleXDelta = TargetScaleX - InitialScaleX;
            ScaleYDelta = TargetScaleY - InitialScaleY;
            if (target is Effects2.ViewSprite)
            {
                ((Effects2.ViewSprite)target).ScaleMotion = this;
            }
        }
        public override void Update(float time)
        {
            if (Target == null)
            {
                return;
            }
            Target.ScaleX = InitialScaleX + ScaleXDelta * time;
            Target.ScaleY = InitialScaleY + ScaleYDelta * time;
        }
        public void Retarget(float extraDuration, float scaleX, float scaleY)
        {
            if (Target == null)
            {
                return;
            }
            // Duration grows by the full extra amount only when less than that remains: Duration
            // 1, Elapsed 0.8 and extra 0.5 leaves 0.2, so Duration becomes 1.5, while extra 0.1
            // leaves it at 1.
            if (Duration - Elapsed < extraDuration)
            {
                Duration = Duration + extraDuration;
            }
            TargetScaleX = scaleX;
            TargetScaleY = scaleY;
            // Deltas stay measured from the initial scale, so later updates interpolate from the
            // original start to the new targets.
            ScaleXDelta = TargetScaleX - InitialScaleX;
            ScaleYDelta = TargetScaleY - InitialScaleY;
        }
    }
}
