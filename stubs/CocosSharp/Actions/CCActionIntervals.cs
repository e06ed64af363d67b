// Stand-in for CocosSharp 1.6: the interval actions the program uses (sequence, repeat, repeat-forever, rotate-by, rotate-to).
using System;

namespace CocosSharp
{
    public class CCSequence : CCFiniteTimeAction
    {
        public CCSequence(CCFiniteTimeAction action1, CCFiniteTimeAction action2)
            : base(action1.Duration + action2.Duration)
        {
            First = action1;
            Second = action2;
        }

        internal CCFiniteTimeAction First { get; private set; }

        internal CCFiniteTimeAction Second { get; private set; }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCSequence(Second.Reverse(), First.Reverse());
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCSequenceState(this, target);
        }
    }

    internal class CCSequenceState : CCFiniteTimeActionState
    {
        private readonly CCFiniteTimeAction[] actions;
        private readonly CCFiniteTimeActionState[] states = new CCFiniteTimeActionState[2];
        private readonly float split;
        private int last = -1;

        internal CCSequenceState(CCSequence action, CCNode target)
            : base(action, target)
        {
            actions = new[] { action.First, action.Second };
            split = action.Duration > 0f ? action.First.Duration / action.Duration : 0f;
        }

        public override void Update(float time)
        {
            int found;
            float newTime;
            if (time < split)
            {
                found = 0;
                newTime = split != 0f ? time / split : 1f;
            }
            else
            {
                found = 1;
                newTime = split == 1f ? 1f : (time - split) / (1f - split);
            }

            if (found == 1)
            {
                if (last == -1)
                {
                    // The first action was skipped over: run it to its end at once.
                    states[0] = CCFiniteTimeAction.StartChild(actions[0], OriginalTarget);
                    states[0].Drive(1f);
                    states[0].Stop();
                }
                else if (last == 0)
                {
                    states[0].Drive(1f);
                    states[0].Stop();
                }
            }
            else if (last == 1)
            {
                states[1].Drive(0f);
                states[1].Stop();
            }

            if (found == last && states[found].IsDone)
            {
                return;
            }

            if (found != last)
            {
                states[found] = CCFiniteTimeAction.StartChild(actions[found], OriginalTarget);
            }

            states[found].Drive(Math.Min(1f, Math.Max(0f, newTime)));
            last = found;
        }

        protected internal override void Stop()
        {
            if (last >= 0 && states[last] != null)
            {
                states[last].Stop();
            }

            base.Stop();
        }
    }

    public class CCRepeat : CCFiniteTimeAction
    {
        public CCRepeat(CCFiniteTimeAction action, uint times)
            : base(action.Duration * times)
        {
            InnerAction = action;
            Times = times;
        }

        internal CCFiniteTimeAction InnerAction { get; private set; }

        internal uint Times { get; private set; }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeat(InnerAction.Reverse(), Times);
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRepeatState(this, target);
        }
    }

    internal class CCRepeatState : CCFiniteTimeActionState
    {
        private readonly CCFiniteTimeAction innerAction;
        private readonly uint times;
        private CCFiniteTimeActionState innerState;
        private uint total;

        internal CCRepeatState(CCRepeat action, CCNode target)
            : base(action, target)
        {
            innerAction = action.InnerAction;
            times = action.Times;
            if (times > 0)
            {
                innerState = CCFiniteTimeAction.StartChild(innerAction, target);
            }
        }

        public override bool IsDone
        {
            get { return total >= times || base.IsDone; }
        }

        // Time t of the whole repeat is t * times runs of the inner action; each finished run is completed and restarted.
        public override void Update(float time)
        {
            if (times == 0 || innerState == null)
            {
                return;
            }

            float scaled = Math.Max(0f, time) * times;
            while (total < times && scaled >= total + 1)
            {
                innerState.Drive(1f);
                innerState.Stop();
                total++;
                if (total < times)
                {
                    innerState = CCFiniteTimeAction.StartChild(innerAction, OriginalTarget);
                }
            }

            if (total < times)
            {
                innerState.Drive(scaled - total);
            }
        }

        protected internal override void Stop()
        {
            if (innerState != null && total < times)
            {
                innerState.Stop();
            }

            base.Stop();
        }
    }

    public class CCRepeatForever : CCFiniteTimeAction
    {
        public CCRepeatForever(CCFiniteTimeAction action)
            : base(action.Duration)
        {
            InnerAction = action;
        }

        internal CCFiniteTimeAction InnerAction { get; private set; }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeatForever(InnerAction.Reverse());
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRepeatForeverState(this, target);
        }
    }

    internal class CCRepeatForeverState : CCFiniteTimeActionState
    {
        private readonly CCFiniteTimeAction innerAction;
        private CCFiniteTimeActionState innerState;

        internal CCRepeatForeverState(CCRepeatForever action, CCNode target)
            : base(action, target)
        {
            innerAction = action.InnerAction;
            innerState = CCFiniteTimeAction.StartChild(innerAction, target);
        }

        public override bool IsDone
        {
            get { return false; }
        }

        protected internal override void Step(float dt)
        {
            innerState.Step(dt);
            int guard = 0;
            while (innerState.IsDone && guard++ < 1000)
            {
                float overflow = innerState.Elapsed - innerState.Duration;
                innerState.Stop();
                innerState = CCFiniteTimeAction.StartChild(innerAction, OriginalTarget);
                innerState.Step(0f);
                if (overflow > 0f)
                {
                    innerState.Step(overflow);
                }
            }
        }

        protected internal override void Stop()
        {
            innerState.Stop();
            base.Stop();
        }
    }

    public class CCRotateBy : CCFiniteTimeAction
    {
        public CCRotateBy(float duration, float deltaAngle)
            : base(duration)
        {
            AngleX = deltaAngle;
            AngleY = deltaAngle;
        }

        internal float AngleX { get; private set; }

        internal float AngleY { get; private set; }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRotateBy(Duration, -AngleX);
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRotateByState(this, target);
        }
    }

    internal class CCRotateByState : CCFiniteTimeActionState
    {
        private readonly float angleX;
        private readonly float angleY;
        private readonly float startAngleX;
        private readonly float startAngleY;

        internal CCRotateByState(CCRotateBy action, CCNode target)
            : base(action, target)
        {
            angleX = action.AngleX;
            angleY = action.AngleY;
            startAngleX = target.RotationX;
            startAngleY = target.RotationY;
        }

        public override void Update(float time)
        {
            if (Target == null)
            {
                return;
            }

            Target.RotationX = startAngleX + angleX * time;
            Target.RotationY = startAngleY + angleY * time;
        }
    }

    public class CCRotateTo : CCFiniteTimeAction
    {
        public CCRotateTo(float duration, float deltaAngle)
            : base(duration)
        {
            DistanceAngle = deltaAngle;
        }

        internal float DistanceAngle { get; private set; }

        public override CCFiniteTimeAction Reverse()
        {
            throw new NotImplementedException();
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRotateToState(this, target);
        }
    }

    internal class CCRotateToState : CCFiniteTimeActionState
    {
        private readonly float startAngleX;
        private readonly float startAngleY;
        private readonly float diffAngleX;
        private readonly float diffAngleY;

        internal CCRotateToState(CCRotateTo action, CCNode target)
            : base(action, target)
        {
            startAngleX = Normalize(target.RotationX);
            startAngleY = Normalize(target.RotationY);
            diffAngleX = ShortestTurn(action.DistanceAngle - startAngleX);
            diffAngleY = ShortestTurn(action.DistanceAngle - startAngleY);
        }

        public override void Update(float time)
        {
            if (Target == null)
            {
                return;
            }

            Target.RotationX = startAngleX + diffAngleX * time;
            Target.RotationY = startAngleY + diffAngleY * time;
        }

        private static float Normalize(float angle)
        {
            return angle > 0f ? angle % 360f : angle % -360f;
        }

        private static float ShortestTurn(float diff)
        {
            if (diff > 180f)
            {
                diff -= 360f;
            }

            if (diff < -180f)
            {
                diff += 360f;
            }

            return diff;
        }
    }
}
