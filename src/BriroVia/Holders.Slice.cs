using CocosSharp;

namespace BriroVia
{
	partial class Holders
	{
		// The slices left in a pizza box (CustomDrags.Pizza holds the next one there): in the middle of the box.
		public static void Slice (ObjectView box)
		{
			foreach (var item in box.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null || v.Object.Moving)
					continue;
				v.Object.Center = new CCPoint (box.Object.Width / 2f, box.Object.Height / 2f);
				v.SetLogicalPosition (v.Object.Center);
			}
		}
	}
}
