/*
 * Defines a finite-time action whose state adds no behaviour of its own, so running it only takes
 * up its duration on the target node before the sequence moves on.
 */
using CocosSharp;
namespace Actions3
{
    internal class PassthroughAction : CCFiniteTimeAction
    {
        public PassthroughAction() { }
        public PassthroughAction(float duration) : base(duration)
        {
        }
        protected override CCActionState StartAction(CCNode target)
        {
            return new ActionStates.PassthroughActionState(this, target);
        }
        public override CCFiniteTimeAction Reverse()
        {
            return new Actions3.PassthroughAction();
        }
    }
}
namespace ActionStates
{
    internal class PassthroughActionState : CCFiniteTimeActionState
    {
        public PassthroughActionState(Actions3.PassthroughAction action, CCNode target) : base(action, target)
        {
        }
    }
}
