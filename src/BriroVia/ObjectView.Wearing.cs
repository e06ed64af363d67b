/*
 * Handles one object view's part in dragging, dropping onto it, previewing and wearing other
 * objects, and pixel-level hit testing. When a held object starts being dragged, its view moves
 * into the room view and gets a high draw index. Drop settles a view back into the room, finishes
 * any moving objects it holds, and calls a Holders method named after the holding spot. TryOn and
 * StopTryingOn add or remove a TryWearing entry and animate opacity; Wear clears those previews
 * before committing. IsTransparentAtXAndY lazily builds a quarter-resolution alpha mask cached in
 * TransparencyData.
 */
using System;
using System.Reflection;
using CocosSharp;
using Collections2;
using Conversion;
using Effects2;
using Notification;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using Behaviors;
using Storage;
using Easing;
using ExtensionMethods;

namespace BriroVia
{
	partial class ObjectView : ViewSprite
	{
		/// <summary>
		/// start dragging the current object around.
		/// </summary>
		void StartMovingLocalDrag()
		{
			if (ForFetcher)
			{
				// Clears ForFetcher on each ObjectView among the descendants.
				foreach (ViewSprite child in CollectDescendants())
				{
					ObjectView view = child as ObjectView;
					if (view != null)
						view.ForFetcher = false;
				}
			}

			if (Object.IsHeld)
			{
				// The position is read before reparenting and then converted from the old parent's
				// space to the new one, so the view keeps its on-screen place.
				CCPoint pos = GetLogicalPosition();
				ViewSprite parent = FindParentView();
				RoomView.AddObjectView(this);
				SetLogicalPosition(parent.ComputeConvertedPoint(pos, FindParentView()));
				Presenter.Index = 400000;

				DHObject obj = Object.held_by;
				// When the holder is a gun, the dragged object itself is selected instead of its
				// holder.
				if (obj.IsType("object.gun"))
				{
					obj = Object;
				}
				ObjectPager.Instance.SelectObject(obj);
			}

			// Only held-and-frozen objects keep the 400000 index set above; everything else ends
			// at 200000.
			if (!Object.BoolValue("held_and_frozen"))
			{
				Presenter.Index = 200000;
			}
		}

		/// <summary>
		/// drops the specified thing at self
		/// </summary>
		/// <param name="thingview">Thingview.</param>
		public void Drop(ObjectView thingview)
		{
			string key = Object.WhereHolding(thingview.Object);
			AppHelper.InitLogging("wilie drop trying to hold at" + key);

			if (thingview.Object.Holding != null)
			{
				foreach (string spot in thingview.Object.Holding.Keys)
				{
					ObjectItem item = thingview.Object.Holding.ObjectForKey(spot);
					// A spot holds either one DHObject or an ObjectList; both become a list, and a
					// list is copied so DropFrom and HoldOn cannot alter what the loop walks.
					ObjectList held = new ObjectList(Array.Empty<ObjectItem>());
					if (item is DHObject)
					{
						held.Add(item);
					}
					else if (item is ObjectList)
					{
						held = ((ObjectList)item).Copy();
					}

					foreach (DHObject obj in held)
					{
						if (!obj.Moving)
							continue;

						// Dropping and re-holding in the same spot, then stopping motion, settles
						// objects that are still mid-move.
						thingview.Object.DropFrom(obj, spot);
						thingview.Object.HoldOn(obj, spot);
						obj.StopMoving();

						ObjectView view = thingview.FindObjectView(obj);
						view.NormalizeItemKeys();
						// A hidden view also has a counterpart in the room view, and that
						// counterpart's ghost must be detached too.
						if (view.GetIsHidden())
						{
							ObjectView shown = thingview.RoomView.FindObjectViewByObject(obj);
							shown.Ghost.GhostOf = null;
							shown.Ghost.RemoveFromSuperview();
							shown.Ghost = null;
						}
						view.SetLogicalPosition(obj.Center);
						view.Ghost.GhostOf = null;
						view.Ghost.RemoveFromSuperview();
						view.Ghost = null;
						view.SetIsHidden(false);
						view.SetTouchEnabled(true);
					}
				}
			}

			// The center is stored in room coordinates; views with a physics body are then placed
			// at that center.
			thingview.Object.Center = thingview.RoomView.ConvertPointFrom(thingview.GetLogicalPosition(), thingview.FindParentView());
			if (thingview.B2Body != null)
				thingview.SetLogicalPosition(thingview.Object.Center);

			var updateempty = RoomView;
			if (updateempty != null)
				updateempty.AddObjectView(thingview);

			thingview.ResetTransform();
			// After the transform reset, a nonzero "left_hand" value becomes the uniform base
			// scale.
			if (thingview.Object.NumberValue("left_hand") != 0)
			{
				thingview.SetUniformBaseScale((float)thingview.Object.NumberValue("left_hand"));
			}
			Object.DropFrom(thingview.Object, key);
			thingview.UpdateImage();

			if (key != null)
			{
				// The spot key with its first letter capitalized names a public static Holders
				// method, for example "hat" becomes "Hat"; it is called with this view, and
				// nothing happens if no such method exists.
				MethodInfo method = typeof(Holders).GetMethod(key.Substring(0, 1).ToUpper() + key.Substring(1));
				if (method != null)
				{
					method.Invoke(null, new object[] { this });
				}
			}

			ObjectPager.Instance.SelectObject(Object);
		}

		public void TryOn (ObjectView thingview)
		{
			var closure = new OpacityPartialClosure();
			closure.View = thingview;
			if (closure.View == null)
				return;

			PropertyBag values = closure.View.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27698)) as PropertyBag;
			// Records the object in TryWearing under a key from its property bag, then relays out
			// and fades it over 0.3 seconds with ease-out.
			ExtensionMethods.MyExtensions.SetObjectForKey(TryWearing, closure.View.Object, values.ObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(2658)).ToString());
			MarkNeedsLayout();
			ObjectHandlers.ApplyState(this);
			ViewSprite.RunAnimationCore(0.3, 0, EaseType.EaseOut, new Action(closure.Apply), null);
		}

		public void StopTryingOn (ObjectView thingview)
		{
			var closure = new OpacityOneClosure();
			closure.View = thingview;
			if (closure.View == null)
				return;

			PropertyBag values = closure.View.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27698)) as PropertyBag;
			// Removes the key TryOn added and fades the view back.
			TryWearing.Remove(values.ObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(2658)).ToString());
			MarkNeedsLayout();
			ObjectHandlers.ApplyState(this);
			ViewSprite.RunAnimationCore(0.3, 0, EaseType.EaseOut, new Action(closure.Apply), null);
		}

		/// <summary>
		/// Wear the specified thingview.
		/// </summary>
		/// <param name="thingview">Thingview.</param>
		public void Wear(ObjectView thingview)
		{
			// Previews from TryOn are cleared before the real wear.
			ExtensionMethods.MyExtensions.RemoveAllObjects(TryWearing);

			DHObject o = Object.Wear(thingview.Object);

			if (o != null)
			{
				// The returned object sits at this view's room position, 25 units above this
				// object's elevation, capped at the target height: elevation 90 with height 100
				// gives 115, capped to 100.
				o.Center = FindParentView().ComputeConvertedPoint(GetLogicalPosition(), RoomView);
				o.SurfaceElevation = Object.SurfaceElevation + 25f;
				float top = RoomView.Target.GetHeight();
				if (o.SurfaceElevation > top)
				{
					o.SurfaceElevation = top;
				}
				if (o.StringValue("dh_kind") != null)
				{
					RoomView.GetOrCreateEffect(o.StringValue("dh_kind"), false);
				}
				RoomView.RequestRedraw();
			}

			Object.Updated();
			MarkNeedsLayout();
			ObjectHandlers.ApplyState(this);
			ObjectHandlers.ApplyState(thingview);
			thingview.RemoveFromSuperview();
		}

		public void Takeoff (DHObject thing)
		{
			Object.Takeoff (thing);
			RoomView.RequestRedraw();
		}

		public bool IsTransparentAtXAndY (int xx, int yy)
		{
			if (ForFetcher)
			{
				return false;
			}

			// Coordinates and size are divided by 4 to index the mask: a 100x60 object gives a
			// 25x15 mask, and point (37,9) maps to (9,2), index 59.
			uint w = (uint)Object.Width, h = (uint)Object.Height;

			xx /= 4;
			yy /= 4;
			w = (uint)Math.Round(w / 4.0);
			h = (uint)Math.Round(h / 4.0);

			if (xx >= w)
			{
				return true;
			}
			if (yy >= h)
			{
				return true;
			}
			if (xx < 0)
			{
				return true;
			}
			if (yy < 0)
			{
				return true;
			}

			// The mask is built once; if the image, its size or its texture is missing, the call
			// reports opaque and the build is retried next time.
			if(TransparencyData==null)
			{
				var GForm = SpriteCache.CreateFromName(CurrentImage);
				if(GForm == null)
				{
					return false;
				}

				CCSprite sprite = SpriteCache.CreateSprite(CurrentImage);

				if (sprite.ContentSize.Width == 0)
				{
					return false;
				}

				if (sprite.Texture.XNATexture == null)
				{
					return false;
				}

				Microsoft.Xna.Framework.Color[] imageData = new Microsoft.Xna.Framework.Color[sprite.Texture.PixelsHigh*sprite.Texture.PixelsWide];
				TransparencyData = new bool[w * h];
				sprite.Texture.XNATexture.GetData(imageData);

				// Samples every fourth pixel, with alpha above 128 counting as opaque.
				for (int y1 = 0, p = 0; y1 < sprite.Texture.PixelsHigh && p < h; y1 += 4, p++)
				{
					for (int x1 = 0, o = 0; x1 < sprite.Texture.PixelsWide && o < w; x1 += 4, o++)
					{
						Microsoft.Xna.Framework.Color color = imageData[y1 * sprite.Texture.PixelsWide + x1];
						if (color.A > 128)
						{
							TransparencyData[p * w + o] = true;
						}
					}
				}
			}
			// Indices beyond the mask count as transparent.
			if (yy * w + xx < TransparencyData.Length)
			{
				return !TransparencyData[yy * w + xx];
			}
			else
			return true;
		}

		public override ViewSprite HitTest (CCPoint point)
		{
			return HitTestWithRadius (point, 30f);
		}
	}
}
