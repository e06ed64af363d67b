/*
 * Runs one deferred step: on its first scheduler update it removes itself, then either reports
 * completion at once when there is no action or starts an eased animation with the stored time.
 */
using System;
using CocosSharp;
using Easing;
using Effects2;

namespace Game.Timers
{
    internal class ScheduledCallback : ICCUpdatable
    {
        Action mAction;
        Action<bool> mOnComplete;

        float time;
        EaseType easeType;

        public void Update (float dt)
        {
            // Unscheduling first makes this a one-shot, so later frames never repeat the step.
            ViewSprite.Application.Scheduler.Unschedule(this);

            if (mAction == null)
            {
                mOnComplete(true);
            } else
            {
                ViewSprite.RunAnimationCore(time, 0, easeType, mAction, mOnComplete);
            }
        }
 
        public ScheduledCallback(float time, EaseType easeType, Action action, Action<bool> onComplete)
        {
            this.time = time;
            this.easeType = easeType;
            mAction = action;
            mOnComplete = onComplete;
        }
    }
}
