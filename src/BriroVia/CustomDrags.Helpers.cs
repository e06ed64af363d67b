/*
 * A set of small nested helpers for CustomDrags, each holding an ObjectView (and sometimes a
 * target point) and exposing one method that repositions, rescales, hides or destroys that view.
 * The positioning helpers write through SetLogicalPosition, and DragContext also writes the result
 * back into the view's data object. The removal helpers work in two steps: Remove hides the view
 * and flags its object as destroyed, and HandleDestroyed then destroys the view itself.
 * DateComparer orders DHObjects by a stored date value.
 */
using System;
using App.Sync;
using CocosSharp;

namespace BriroVia
{
	internal partial class CustomDrags
	{
		internal static CustomDrags GetInstance() { return Instance; }

		private sealed class DragContext
		{
			public ObjectView View;

			internal void Update()
			{
				// Pins the view's center at Y = 820 - Height/2, so for a height of 100 the center
				// goes to 770 and the top edge sits at 820. X is left unchanged.
				View.SetLogicalPosition(new CCPoint(View.GetLogicalPosition().X, 820f - View.Object.Height / 2f));
				View.Object.Center = View.GetLogicalPosition();
				((CCNode)View).ScaleX = View.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)) ? -1f : 1f;
				((CCNode)View).ScaleY = 1f;
				// This uses the Center just copied on the line above, so the result equals 820
				// after the snap (770 + 50 in the example).
				View.Object.SurfaceElevation = View.Object.Center.Y + View.Object.Height / 2f;
				// Sets the draw order from the elevation and truncates to int: 200 × 820 gives
				// 164000.
				View.Presenter.Index = (int)(200f * View.Object.SurfaceElevation);
			}
		}

		private sealed class CarrotContext
		{
			public ObjectView View;
			public CCPoint Point;

			internal void Move()
			{
				// Places the view 40 or 70 units below the stored point, depending on
				// DeviceEnvironment.IsAlwaysTrue().
				View.SetLogicalPosition(new CCPoint(Point.X, Point.Y - (DeviceEnvironment.IsAlwaysTrue() ? 40 : 70)));
			}
		}

		private sealed class ViewRemover
		{
			public ObjectView View;
			public DHObject DataObject;

			/// <summary>
			/// Only hides the view and marks the data object. The view is released later, in
			/// HandleDestroyed.
			/// </summary>
			internal void Remove()
			{
				View.SetNormalizedOpacity(0f);
				DataObject.Destroyed = true;
			}

			internal void HandleDestroyed(bool c)
			{
				View.Destroy();
			}
		}

		private sealed class FlowerContext
		{
			public ObjectView View;
			public CCPoint Point;

			internal void Move()
			{
				View.SetLogicalPosition(new CCPoint(Point.X, Point.Y - 30f));
			}
		}

		private sealed class FlowerHolder
		{
			public ObjectView View;

			internal void Remove()
			{
				View.SetNormalizedOpacity(0f);
				View.Object.Destroyed = true;
			}

			internal void HandleDestroyed(bool c)
			{
				View.Destroy();
			}
		}

		[Serializable]
		private sealed class DateComparer
		{
			public static Comparison<object> ObjectComparison;
			public static Comparison<DHObject> DateComparison;
			public static readonly DateComparer Default = new DateComparer();

			/// <summary>
			/// Sorts by date, newest first, because the second argument's date is compared against
			/// the first's. If the second argument has no date, the result is -1. A missing date on
			/// the first argument compares as null, which DateTime.CompareTo treats as smaller.
			/// </summary>
			internal int CompareObjects(object b, object a)
			{
				DateTime? aDate = ((DHObject)a).ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12420)).ToObject() as DateTime?;
				DateTime? bDate = ((DHObject)b).ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12420)).ToObject() as DateTime?;
				if (!aDate.HasValue)
				{
					return -1;
				}

				return aDate.Value.CompareTo((object)bDate);
			}

			/// <summary>
			/// Sorts by date, oldest first. If the first argument has no date, it goes after the
			/// other.
			/// </summary>
			internal int CompareDates(DHObject b, DHObject a)
			{
				DateTime? aDate = a.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12420)).ToObject() as DateTime?;
				DateTime? bDate = b.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12420)).ToObject() as DateTime?;
				if (!bDate.HasValue)
				{
					return 1;
				}

				return bDate.Value.CompareTo((object)aDate);
			}
		}

		private sealed class RailDragState
		{
			public ObjectView View;

			internal void Enlarge()
			{
				View.SetUniformBaseScale(1.2f);
			}
		}

		private sealed class ToiletPaperState
		{
			public ObjectView View;

			internal void Remove()
			{
				View.SetNormalizedOpacity(0f);
				View.Object.Destroyed = true;
			}

			internal void HandleDestroyed(bool c)
			{
				View.Destroy();
			}
		}

		private sealed class DragState
		{
			public ObjectView View;

			internal void Move()
			{
				// Shifts the view down from its current position by 25 or 40, so each call moves
				// it further.
				View.SetLogicalPosition(new CCPoint(View.GetLogicalPosition().X, View.GetLogicalPosition().Y - (DeviceEnvironment.IsAlwaysTrue() ? 25 : 40)));
			}
		}

		private sealed class DragContext2
		{
			public ObjectView View;
			public CCPoint Point;

			internal void Move()
			{
				View.SetLogicalPosition(Point);
			}
		}

		private sealed class DragContext3
		{
			public ObjectView View;
			public CCPoint Point;

			internal void Pulse()
			{
				View.SetLogicalPosition(Point);
				View.SetUniformBaseScale(1.2f);
			}
		}

		private sealed class PointSetter
		{
			public ObjectView View;
			public CCPoint Point;

			internal void Apply()
			{
				View.SetLogicalPosition(Point);
			}
		}

		private sealed class CenterSnapper
		{
			public ObjectView View;

			internal void Snap()
			{
				// Returns the view to its data object's stored Center before resetting its
				// transform.
				View.SetLogicalPosition(View.Object.Center);
				View.ResetTransform();
			}
		}
	}
}
