// Stand-in for CocosSharp 1.6: the action/state split (an action is a description; StartAction makes the running state that the action manager steps).
using System;

namespace CocosSharp
{
    public abstract class CCAction
    {
        protected CCAction()
        {
        }

        protected internal virtual CCActionState StartAction(CCNode target)
        {
            return null;
        }
    }

    public abstract class CCActionState
    {
        protected CCActionState(CCAction action, CCNode target)
        {
            Action = action;
            Target = target;
            OriginalTarget = target;
        }

        public CCNode Target { get; protected set; }

        internal CCNode OriginalTarget { get; private set; }

        internal CCAction Action { get; private set; }

        public virtual bool IsDone
        {
            get { return true; }
        }

        protected internal virtual void Stop()
        {
            Target = null;
        }

        protected internal virtual void Step(float dt)
        {
        }

        public virtual void Update(float time)
        {
        }
    }

    public abstract class CCFiniteTimeAction : CCAction
    {
        private float duration;

        protected CCFiniteTimeAction()
            : this(0f)
        {
        }

        protected CCFiniteTimeAction(float duration)
        {
            Duration = duration;
        }

        // A zero duration becomes float.Epsilon, so normalized time stays defined.
        public virtual float Duration
        {
            get { return duration; }
            set { duration = value == 0f ? float.Epsilon : value; }
        }

        public abstract CCFiniteTimeAction Reverse();

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCFiniteTimeActionState(this, target);
        }

        // Starts a child action of a composite (sequence, repeat, ease) as a finite-time state.
        internal static CCFiniteTimeActionState StartChild(CCFiniteTimeAction action, CCNode target)
        {
            CCActionState state = action.StartAction(target);
            CCFiniteTimeActionState finite = state as CCFiniteTimeActionState;
            if (finite == null)
            {
                throw new InvalidOperationException(action.GetType().Name + ".StartAction must return a CCFiniteTimeActionState");
            }

            return finite;
        }
    }

    public class CCFiniteTimeActionState : CCActionState
    {
        private bool firstTick = true;

        public CCFiniteTimeActionState(CCFiniteTimeAction action, CCNode target)
            : base(action, target)
        {
            Duration = action.Duration;
            Elapsed = 0f;
        }

        public virtual float Duration { get; set; }

        public float Elapsed { get; private set; }

        public override bool IsDone
        {
            get { return Elapsed >= Duration; }
        }

        // The first step shows the start (time 0); later steps add dt and pass elapsed/duration clamped to [0, 1].
        protected internal override void Step(float dt)
        {
            if (firstTick)
            {
                firstTick = false;
                Elapsed = 0f;
            }
            else
            {
                Elapsed += dt;
            }

            Update(Math.Max(0f, Math.Min(1f, Elapsed / Math.Max(Duration, float.Epsilon))));
        }

        // Used by composites: moves this state to normalized time t (keeping Elapsed in step, so IsDone holds at t = 1) and updates it.
        internal void Drive(float time)
        {
            firstTick = false;
            Elapsed = Math.Max(Elapsed, time * Duration);
            if (time >= 1f)
            {
                Elapsed = Math.Max(Elapsed, Duration);
            }

            Update(time);
        }
    }
}
