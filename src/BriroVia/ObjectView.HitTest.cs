/*
 * Decides which object view a touch or a drag lands on, and handles the related frame, overlap,
 * interaction and teardown work for ObjectView. HitTestWithRadius walks subviews from last to
 * first, then falls back to a widened rectangle test on the view itself, and finally to pixel
 * tests through HitTestPoint. IntersectsWith reuses HitTestPoint to test overlap pixel by pixel.
 * InteractingWithInteraction pairs each change of subject with a call to a static Interactions
 * method chosen by name through reflection. Dispose and GetSubViewsForInteractions handle teardown
 * and collect the views that can be interacted with.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CocosSharp;
using Box2D.Dynamics;
using Effects2;
using Rooms;
using Actions;
using App.Sync;
using Behaviors;
using ExtensionMethods;

namespace BriroVia
{
	internal partial class ObjectView : ViewSprite
	{
		public ViewSprite HitTestWithRadius(CCPoint point, float radius)
		{
			if (!GetTouchEnabled()) return null;
			if (GetIsHidden()) return null;
			if (Object.Hidden)
				return null;
			// Stays false unless the object is held and its Held_by value passes Bool for this
			// key. When true, any child hit is reported as this view instead.
			bool is_held_directive = Object.Held && Object.Held_by.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41244));
			bool check_children = true;
			if (Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41278)) != null)
			{
				var directive = Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41278));
				// Builds the Interactions method name by capitalizing the first letter of the
				// stored value, so "abc" looks up "Abc". If no such method exists, children are
				// still tested.
				var method_info = typeof(Interactions).GetMethod(directive.Substring(0, 1).ToUpper() + directive.Substring(1));
				if (method_info != null)
					check_children = (bool)method_info.Invoke(null, new object[] { this, point });
			}

			if (check_children)
			{
				ObjectView biggest_result = null;
				float biggest_result_depth = 0;
				// Goes from the last subview to the first. Subviews that are not ObjectView are
				// skipped.
				for (int i = GetSubviews().Count; i > 0; i--)
				{
					ObjectView child = GetSubviews()[i - 1] as ObjectView;
					if (child == null)
						continue;
					ViewSprite child_result = child.HitTestWithRadius(GetSubviews()[i - 1].ConvertToNodeSpace (point), radius);
					if (child_result == null)
						continue;
					// If the grandparent view is an ObjectPager, a hit on any child also selects
					// this view as a whole.
					if (is_held_directive || FindParentView().FindParentView() is ObjectPager)
						return this;
					// Keeps the hit child with the highest Presenter.Index. The test is strict, so
					// on a tie the first child reached (the later subview) wins.
					if (biggest_result == null || biggest_result_depth < child.Presenter.Index)
					{
						biggest_result = (ObjectView)child_result;
						biggest_result_depth = child.Presenter.Index;
					}
				}
				if (biggest_result != null)
					return biggest_result;
			}

			// When this flag is set, only children can be hit. The view itself never is.
			if (Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28950)))
				return null;

			CGRect test_rect;
			// The rectangle reaches 1.5 radius below the point and 0.5 above it. For radius 20 at
			// (100,100), this branch gives x 95..105 and y 70..110.
			if (DeviceEnvironment.IsAlwaysTrue())
			{
				test_rect = CGRect.Make (point.X - radius / 4f, point.Y - radius * 1.5f, radius / 2f, radius * 2f);
			}
			else
			{
				// This branch is twice as wide: x 90..110 for the same input. Doors instead use a
				// 10 by 10 box centred on the point.
				test_rect = CGRect.Make (point.X - radius / 2f, point.Y - radius * 1.5f, radius, radius * 2f);
				if (Object.door)
					test_rect = CGRect.Make (point.X - radius / 4f, point.Y - radius / 4f, radius / 2f, radius / 2f);
			}
			if (!CGRect.IntersectsRect (test_rect, GetContentBounds()))
				return null;

			// Without the transparency flag, overlapping the content bounds is enough for a hit.
			if (!Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11168)))
				return this;

			// Tries the point itself, then one full radius to the left, to the right and below,
			// stopping at the first opaque hit.
			ViewSprite actor_result = HitTestPoint (point);
			if (actor_result != null)
				return actor_result;
			actor_result = HitTestPoint (new CCPoint (point.X - radius, point.Y));
			if (actor_result != null)
				return actor_result;
			actor_result = HitTestPoint (new CCPoint (point.X + radius, point.Y));
			if (actor_result != null)
				return actor_result;
			actor_result = HitTestPoint (new CCPoint (point.X, point.Y - radius));
			if (actor_result != null)
				return actor_result;

			// For radius 17 the step becomes 10, so the two final probes sit at (x±10, y−20).
			radius /= 1.7f;
			actor_result = HitTestPoint (new CCPoint (point.X + radius, point.Y - radius - radius));
			if (actor_result != null)
				return actor_result;
			actor_result = HitTestPoint (new CCPoint (point.X - radius, point.Y - radius - radius));
			return actor_result;
		}

		public ViewSprite HitTestPoint(CCPoint point)
		{
			// The point must already be in this view's content space. Transparency is looked up at
			// the truncated integer coordinates.
			if (!CGRect.ContainsPoint (GetContentBounds(), point))
				return null;
			if (Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11168)))
			{
				if (IsTransparentAtXAndY ((int)point.X, (int)point.Y))
					return null;
				else
					return this;
			}
			else
				return this;
		}

        /// <summary>
        /// Works like HitTestPoint, except that hidden views and objects with the 26524 flag are
        /// never hit.
        /// </summary>
        public ViewSprite HitTestPointVisible(CCPoint point)
        {
            if (GetIsHidden())
                return null;

            if (!CGRect.ContainsPoint(GetContentBounds(), point))
                return null;

            if (Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(26524)))
                return null;

            if (Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11168)))
            {
                if (IsTransparentAtXAndY ((int)point.X, (int)point.Y))
                    return null;
                else
                    return this;
            }
            else
                return this;
        }

		public void SetFixedSideFrame(CCPoint location)
		{
			// A missing or zero value falls back to a minimum of 60.
			float side_fix = (float)Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41314));
			if (side_fix == 0)
				side_fix = 60;
			float x;
			// On this side the frame keeps Object.Rect's left edge and moves its right edge to the
			// touch plus 30. The edge is clamped to at least side_fix past the left edge and at
			// most the rect's right edge. Example: rect 0..200, touch 100, right edge 130, width
			// 130.
			if (Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11094)).IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)))
			{
				x = location.X + 30;
				if (x > CGRect.GetMaxX (Object.Rect))
					x = CGRect.GetMaxX (Object.Rect);
				// This clamp runs second, so it wins when side_fix is wider than the rect.
				if (x < CGRect.GetMinX (Object.Rect) + side_fix)
					x = CGRect.GetMinX (Object.Rect) + side_fix;

				SetFrameRect(CGRect.Make(CGRect.GetMinX(Object.Rect), CGRect.GetMinY(GetFrameRect()), Object.Width - (CGRect.GetMaxX(Object.Rect) - x), Object.Height));
			}
			else
			{
				// On the other side the left edge follows the touch minus 30, clamped between
				// Object.Rect's left edge and side_fix short of its right edge. The width shrinks
				// by the same amount.
				x = location.X - 30;
				if (x < CGRect.GetMinX (Object.Rect))
					x = CGRect.GetMinX (Object.Rect);
				if (x > CGRect.GetMaxX (Object.Rect) - side_fix)
					x = CGRect.GetMaxX (Object.Rect) - side_fix;

				SetFrameRect(CGRect.Make(x, CGRect.GetMinY(GetFrameRect()), Object.Width - (x - CGRect.GetMinX(Object.Rect)), Object.Height));
			}
		}

        public bool IntersectsWith(ObjectView other)
        {
            if (other == null)
                return false;
            ObjectView self = this;
            // Swaps so that self is the view with the larger content area. The pixel test below
            // then samples the larger view's image.
            if (CGRect.GetWidth(self.GetContentBounds()) * CGRect.GetHeight(self.GetContentBounds()) < CGRect.GetWidth(other.GetContentBounds()) * CGRect.GetHeight(other.GetContentBounds()))
            {
                var o = other;
                other = self;
                self = o;
            }
            var room_view = other.RoomView;
            if (room_view == null)
                return false;
            if (other.FindParentView() == null || self.FindParentView() == null)
                return false;
            // Both frames are converted into the room view's space, so views with different
            // parents can be compared. Despite its name, intersection_rect holds other's whole
            // frame.
            CGRect intersection_rect = other.FindParentView().ComputeConvertedRect(other.GetFrameRect(), room_view);
            CGRect self_rect = self.FindParentView().ComputeConvertedRect(self.GetFrameRect(), room_view);

            // The plain rectangle test is used when neither view uses the transparency flag, when
            // either has the 41338 flag, or when either has no current image.
            if (!self.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11168)) && !other.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11168)))
                return CGRect.IntersectsRect(intersection_rect, self_rect);
            if (self.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41338)) || other.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(41338)))
                return CGRect.IntersectsRect(intersection_rect, self_rect);
            if (self.CurrentImage == null || other.CurrentImage == null)
                return CGRect.IntersectsRect(intersection_rect, self_rect);

            if (!CGRect.IntersectsRect(intersection_rect, self_rect))
                return false;

            // Other's frame is moved into self's space, and nine points (corners, edge midpoints,
            // centre) are tested against self's opaque pixels.
            intersection_rect = room_view.ComputeConvertedRect(intersection_rect, self);
            var test_points = new[]
            {
                new CCPoint(CGRect.GetMinX(intersection_rect), CGRect.GetMinY(intersection_rect)),
                new CCPoint(CGRect.GetMidX(intersection_rect), CGRect.GetMidY(intersection_rect)),
                new CCPoint(CGRect.GetMinX(intersection_rect), CGRect.GetMaxY(intersection_rect)),
                new CCPoint(CGRect.GetMaxX(intersection_rect), CGRect.GetMinY(intersection_rect)),
                new CCPoint(CGRect.GetMaxX(intersection_rect), CGRect.GetMaxY(intersection_rect)),
                new CCPoint(CGRect.GetMidX(intersection_rect), CGRect.GetMinY(intersection_rect)),
                new CCPoint(CGRect.GetMidX(intersection_rect), CGRect.GetMaxY(intersection_rect)),
                new CCPoint(CGRect.GetMinX(intersection_rect), CGRect.GetMidY(intersection_rect)),
                new CCPoint(CGRect.GetMaxX(intersection_rect), CGRect.GetMidY(intersection_rect)),
            };
            foreach (var test_point in test_points)
            {
                if (self.HitTestPoint(test_point) != null)
                    return true;
            }
            return false;
        }



		public void InteractingWithInteraction(ObjectView subject, ConfigData action)
		{
			// The end handler runs only when the subject changes and a previous action exists. It
			// is the Interactions method named after that action plus a fixed suffix.
			if (subject != _interactingWith)
			{
				if (InteractingWithAction != null)
				{
					if (RoomView != null)
						RoomView.RemoveSelectedView (this);
					string directive = InteractingWithAction.GetName () + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (41368);
					var method_info = typeof(Interactions).GetMethod (directive.Substring (0, 1).ToUpper () + directive.Substring (1));
					if (method_info != null)
						method_info.Invoke (null, new object[] { this });
				}
			}
			// The action is replaced even when the subject is unchanged, and in that case no end
			// handler runs.
			InteractingWithAction = action;
			_interactingWith = subject;
			if (action != null)
			{
				if (action.GetIsSelected () && RoomView != null)
					RoomView.AddSelectedView (this);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes repeated calls do nothing.
			if (disposed)
				return;
			base.Dispose(disposing);

			UnscheduleAll ();

			foreach (var child in GetSubviews ())
			{
				((CCNode)child).Dispose ();
				if (child is ParticleEmitter)
					((ParticleEmitter)child).Freeze ();
			}

			if (B2Body != null)
			{
				// UserData is cleared before the body is destroyed, so the body no longer refers
				// to this view.
				B2Body.UserData = null;
				B2Body.World.DestroyBody (B2Body);
			}

			if (sound != null)
				sound.Dispose ();
			if (finishingSound != null)
				finishingSound.Dispose ();
			if (BackgroundSound != null)
				BackgroundSound.Stop ();
			if (BackgroundSound != null)
				BackgroundSound.Release ();
			// Breaks the ghost's back-reference to this view.
			if (Ghost != null)
				Ghost.GhostOf = null;
			TransparencyData = null;
			sound = null;
			finishingSound = null;
			BackgroundSound = null;
			disposed = true;
		}

		public CCRawList<ObjectView> GetSubViewsForInteractions()
		{
			var result = new CCRawList<ObjectView> (false);
			if (Object.Hidden)
				return result;
			// With this flag set, nothing from this subtree is offered for interaction.
			if (Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40944)))
				return result;
			foreach (var child in GetSubviews ()) {
				if (child is ObjectView) {
					// Hidden children, children with interactions disabled and children that have
					// a Ghost are left out, together with their descendants.
					if (!child.GetIsHidden () && !((ObjectView)child).InteractionsDisabled && ((ObjectView)child).Ghost == null) {
						if (!Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(40944)))
							result.AddRange (((ObjectView)child).GetSubViewsForInteractions ());
						result.Add ((ObjectView)child);
					}
				}
			}
			return result;
		}
	}
}
