using CocosSharp;

namespace BriroVia
{
    // Nested helper ("closure") classes of Interactions whose construction sites are in
    // BriroVia/Interactions.Lab.cs, BriroVia/Interactions.Eating.cs,
    // BriroVia/Interactions.School.cs and BriroVia/Interactions.WateringCan.cs.
    // Same shape as the helpers in BriroVia/Interactions.ShopHelpers.cs: public fields set by the
    // caller, internal methods passed to ViewSprite.RunAnimation* as the animation block
    // (Action) or the completion (Action<bool>). An animation block only sets the end values;
    // ViewSprite animates them, so no block calls UpdatePosition (that starts its own animation).
    internal partial class Interactions
    {
        // Hang_schoolbag: the bag taken off the hook moves to the place it was put at.
        private sealed class CenterStep
        {
            public ObjectView Target;

            internal void CenterAndRefresh()
            {
                Target.SetLogicalPosition(Target.Object.Center);
                Target.UpdateImage();
            }
        }

        // Fill_beaker_stop: the flask, tilted a little at each pouring step, stands up again.
        private sealed class StopFillState
        {
            public ObjectView Target;

            internal void Apply()
            {
                Target.SetRotationAngle(0f);
            }
        }

        // Pour_beaker_in_sink_stop: the beaker, tilted by its fill level while pouring, stands up again.
        private sealed class ClearOffsetStep
        {
            public ObjectView Target;

            internal void Apply()
            {
                Target.SetRotationAngle(0f);
            }
        }

        // Pour_into_cup_stop: the bottle stands up again.
        private sealed class ClearAngleStep
        {
            public ObjectView Target;

            internal void Apply()
            {
                Target.SetRotationAngle(0f);
            }
        }

        // Pour_into_cup: the bottle leans toward the cup. Offset is the bottle's bottom in the
        // cup's coordinates; a positive angle turns clockwise (toward the right).
        private sealed class PourState
        {
            public ObjectView Target;
            public CCPoint Offset;

            internal void Sway()
            {
                Target.SetRotationAngle(Offset.X < 0f ? 45f : -45f);
            }
        }

        // School_put_in_bag: the full bag held by a person is lifted a little...
        private sealed class ElevateStep
        {
            public ObjectView Target;

            internal void LiftAbove()
            {
                CCPoint position = Target.GetLogicalPosition();
                Target.SetLogicalPosition(new CCPoint(position.X, position.Y - Target.Object.Height / 2f));
            }
        }

        // ...then the person (Receiver, the bag's holder) lets it go and it settles on the floor.
        private sealed class DropSequence
        {
            public ElevateStep Lift;
            public ObjectView Receiver;

            internal void DropAndSettle(bool finished)
            {
                ObjectView bag = Lift.Target;
                if (Receiver != null && bag.RoomView != null)
                {
                    bag.SetLogicalPosition(bag.RoomView.ConvertPointFrom(bag.GetLogicalPosition(), bag.GetParentView()));
                    Receiver.Drop(bag);
                    bag.Object.PlaceAtMinz(bag.GetLogicalPosition(), 0f);
                    bag.UpdatePosition();
                }

                bag.SetTouchEnabled(true);
            }
        }

        // Entrance: the person going through the door fades out, then leaves this room's view.
        private sealed class DismissStep
        {
            public ObjectView Target;

            internal void Apply()
            {
                Target.SetNormalizedOpacity(0f);
            }

            internal void RemoveView(bool finished)
            {
                Target.RemoveFromSuperview();
            }
        }

        // Break_egg: the egg made in the pan fades in.
        private sealed class HeldObjectState
        {
            public ObjectView View;

            internal void Raise()
            {
                View.SetNormalizedOpacity(1f);
            }
        }

        // Wateringcanpour: the can tilts toward its spout (left, or right when flipped), then the
        // water emitter of the watered object starts at the spout, unless the pour stopped meanwhile.
        private sealed class CachedInstanceHolder
        {
            public ObjectView Source;
            public ObjectView Subject;
            public bool Reverse;
            public CCPoint Position;
            public ParticleEmitter Emitter;
            public ObjectView Holder;

            internal void Tilt()
            {
                Source.SetRotationAngle(Reverse ? 30f : -30f);
            }

            internal void Pour2(bool finished)
            {
                if (Emitter == null || !Holder.Object.Bool("Particle_running"))
                {
                    return;
                }

                Emitter.Source(Position);
                Emitter.Start();
            }
        }
    }
}
