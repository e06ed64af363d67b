using Effects2;

namespace BriroVia
{
    // Nested helper ("closure") classes of ObjectView whose construction sites are in
    // BriroVia/ObjectView.Holding.cs (Hold), BriroVia/ObjectView.PutDown.cs (Reset)
    // and BriroVia/ObjectView.Wearing.cs (TryOn, StopTryingOn). Their methods are the animation
    // blocks passed to ViewSprite.RunAnimation*; same shape as Animations.ResetOpacityAction.
    internal partial class ObjectView
    {
        // Hold: the ghost of the newly held thing, first shown bigger, moves to the thing's place
        // in the holder and takes the holder's scale (as CreateHoldingGhostViews/CreateGhostView set it).
        private sealed class GhostFollowClosure
        {
            public ObjectView View;

            internal void Update()
            {
                ObjectView ghost = View.Ghost;
                if (ghost == null)
                {
                    return;
                }

                ViewSprite holder = View.FindParentView();
                ViewSprite ghostParent = ghost.FindParentView();
                if (holder != null && ghostParent != null)
                {
                    ghost.SetLogicalPosition(holder.ComputeConvertedPoint(View.Object.Center, ghostParent));
                }

                ghost.SetUniformBaseScale(holder != null ? holder.GetBaseScaleX() : 1f);
            }
        }

        // Reset: the object put back in its place fades in.
        private sealed class OpacityFullClosure
        {
            public ObjectView View;

            internal void Apply()
            {
                View.SetNormalizedOpacity(1f);
            }
        }

        // StopTryingOn: the piece of clothing no longer tried on is fully shown again.
        private sealed class OpacityOneClosure
        {
            public ObjectView View;

            internal void Apply()
            {
                View.SetNormalizedOpacity(1f);
            }
        }

        // TryOn: while the person shows the piece of clothing (TryWearing), the dragged piece is half see-through.
        private sealed class OpacityPartialClosure
        {
            public ObjectView View;

            internal void Apply()
            {
                View.SetNormalizedOpacity(0.5f);
            }
        }
    }
}
