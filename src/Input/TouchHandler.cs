/*
 * Holds the state of one touch (start and end points, handled flag, phase and the underlying
 * CCTouch) behind get/set pairs, and converts the touch's current or previous screen location into
 * a given view's coordinates. Both conversions climb to the view's topmost ancestor and map the
 * screen point into its parent space. They then flip Y, shift by the root's anchored content size
 * and correct X by the first subview's logical X minus 512. The first subview then converts the
 * point into the target view. Serialization writes nothing, and equality checks only the type.
 */
using CocosSharp;
using Conversion;
using Effects2;
using BinaryPlist;

namespace Input
{
    internal class TouchHandler : ObjectItem
    {
        protected ViewSprite ownerView;

        public ViewSprite TargetView;

        private CCPoint startPoint;

        private CCPoint endPoint;

        private bool handled;

        private TouchPhase.TouchPhase phase;

        private CCTouch touch;

        public CCPoint GetStartPoint()
        {
            return this.startPoint;
        }

        public void SetStartPoint(CCPoint a)
        {
            startPoint = a;
        }

        public CCPoint GetEndPoint()
        {
            return this.endPoint;
        }

        public void SetEndPoint(CCPoint a)
        {
            endPoint = a;
        }

        public bool GetIsHandled()
        {
            return this.handled;
        }

        public void SetIsHandled(bool a)
        {
            handled = a;
        }

        public TouchPhase.TouchPhase GetPhase()
        {
            return this.phase;
        }

        public void SetPhase(TouchPhase.TouchPhase a)
        {
            phase = a;
        }

        public CCTouch GetTouch()
        {
            return this.touch;
        }

        public void SetTouch(CCTouch a)
        {
            touch = a;
        }

        public CCPoint GetLocationInView(ViewSprite a)
        {
            // With no touch set, the origin is returned and no conversion is attempted.
            if (this.GetTouch() == null)
            {
                return new CCPoint(0f, 0f);
            }
            CCPoint screenLocation = this.GetTouch().LocationOnScreen;
            

            ViewSprite rootView = FindRootView(a);
            CCPoint location = rootView.WorldToParentspace(screenLocation);
            // Example: if the first subview sits at logical X 600, the offset is 88 and is
            // subtracted from X below; at 512 there is no shift.
            float offset = rootView.GetSubviews()[0].GetLogicalPosition().X - 512f;
            
                // Y is negated and then raised by height times anchor Y; with height 768 and
                // anchor 0.5, parent-space Y 100 becomes 284.
                location = new CCPoint(location.X + rootView.GetContentBounds().size.Width * rootView.AnchorPoint.X - offset, -location.Y + rootView.GetContentBounds().size.Height * rootView.AnchorPoint.Y);
            
            // The root must have at least one subview, because its first subview does the final
            // conversion into view a.
            location = rootView.GetSubviews()[0].ComputeConvertedPoint(location, a);
            return location;
        }

        public CCPoint GetPreviousLocationInView(ViewSprite a)
        {
            // Same steps as GetLocationInView but from the previous screen position; the touch is
            // read directly, so SetTouch must be called first.
            CCPoint screenLocation = this.GetTouch().PreviousLocationOnScreen;
            

            ViewSprite rootView = FindRootView(a);
            CCPoint location = rootView.WorldToParentspace(screenLocation);
            float offset = rootView.GetSubviews()[0].GetLogicalPosition().X - 512f;
            
                location = new CCPoint(location.X - offset + rootView.GetContentBounds().size.Width * rootView.AnchorPoint.X, -location.Y + rootView.GetContentBounds().size.Height * rootView.AnchorPoint.Y);
            
            location = rootView.GetSubviews()[0].ComputeConvertedPoint(location, a);
            return location;
        }

        /// <summary>
        /// Follows parent links until FindParentView returns null; a view with no parent is its own
        /// root.
        /// </summary>
        private static ViewSprite FindRootView(ViewSprite a)
        {
            ViewSprite view = a;
            while (view.FindParentView() != null)
            {
                view = view.FindParentView();
            }
            return view;
        }

        /// <summary>
        /// All four serialization overrides are empty, so a handler adds nothing to XML, binary or
        /// ASCII output.
        /// </summary>
        internal override void ToXml(System.Text.StringBuilder a, int b)
        {
        }

        internal override void ToBinary(BinaryOutput a)
        {
        }

        internal override void ToASCII(System.Text.StringBuilder a, int b)
        {
        }

        internal override void ToASCIIGnuStep(System.Text.StringBuilder a, int b)
        {
        }

        /// <summary>
        /// Any two TouchHandler instances compare equal, whatever their points, phase or touch.
        /// </summary>
        public override bool Equals(ObjectItem a)
        {
            return a is TouchHandler;
        }
    }
}
