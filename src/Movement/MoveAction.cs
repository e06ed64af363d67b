/*
 * Moves a sprite in a straight line from where it sits when the action starts to an end point. The
 * action records the start position and end point. Its state copies them, writes itself into the
 * sprite's PositionMotion, and on each update interpolates linearly and marks the sprite dirty.
 * The state's setters and ApplyTransform can change the path while it is running.
 */
using System;
using CocosSharp;
namespace Movement
{
    internal class MoveAction : CCFiniteTimeAction
    {
        protected CCPoint EndPosition;
        protected CCPoint StartPosition;
        protected override CCActionState StartAction(CCNode target)
        {
            // The direct cast requires the target to be a ViewSprite, and StartPosition saved here
            // is the point that Reverse later moves back to.
            StartPosition = ((CCNode)(Effects2.ViewSprite)target).Position;
            return new MovementStates.MoveActionState(this, target, EndPosition);
        }
        public MoveAction(float duration, CCPoint endPosition) : base(duration)
        {
            EndPosition = endPosition;
        }
        /// <summary>
        /// Only the action's own fields change, so a state that has already started keeps the end
        /// point it copied at construction.
        /// </summary>
        public void ExtendTo(float extraDuration, CCPoint endPosition)
        {
            Duration = Duration + extraDuration;
            EndPosition = endPosition;
        }
        public override CCFiniteTimeAction Reverse()
        {
            return new MoveAction(base.Duration, StartPosition);
        }
        private CCPoint GetStartPosition()
        {
            return StartPosition;
        }
        private CCPoint GetEndPosition()
        {
            return EndPosition;
        }
    }
}
namespace MovementStates
{
    internal class MoveActionState : CCFiniteTimeActionState
    {
        private CCPoint endPosition;
        private CCPoint startPosition;
        private readonly Effects2.ViewSprite sprite;
        public MoveActionState(Movement.MoveAction action, CCNode target, CCPoint endPosition) : base(action, target)
        {
            sprite = target as Effects2.ViewSprite;
            while (sprite == null)
            {
                throw new InvalidOperationException(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9312));
            }

            startPosition = ((CCNode)sprite).Position;
            this.endPosition = endPosition;
            if (target is Effects2.ViewSprite)
            {
                ((Effects2.ViewSprite)target).PositionMotion = this;
            }
        }
        public CCPoint GetEndPosition()
        {
            return endPosition;
        }
        public void SetStartPosition(CCPoint position)
        {
            startPosition = position;
        }
        public void SetEndPosition(CCPoint position)
        {
            endPosition = position;
        }
        public void ApplyTransform(Effects2.ViewSprite source)
        {
            // Replaces the start point with the result of source.ConvertPointFrom given the
            // sprite's parent view; the end point is left as it was.
            startPosition = source.ConvertPointFrom(startPosition, sprite.FindParentView());
        }
        /// <summary>
        /// With start (0,0), end (100,50) and time 0.5, the sprite is placed at (50,25).
        /// </summary>
        public override void Update(float time)
        {
            ((CCNode)sprite).Position = new CCPoint(startPosition.X + (endPosition.X - startPosition.X) * time, startPosition.Y + (endPosition.Y - startPosition.Y) * time);
            sprite.MarkDirty();
        }
    }
}
