/*
 * Drops an object view into its room and keeps its image and held objects in step. PutDownAtMinZ
 * first lowers the allowed floor level below any overlapping surface, then loops: it asks the room
 * for a surface under a probe point, lets that surface's matching interaction rules accept or
 * reject the drop, and moves the probe upward until the drop is accepted. UpdateImage picks the
 * image file and resizes the view; for Lift objects it also repositions held objects and calls
 * Holders methods looked up by name through reflection. Reset and Destroy take the view out of the
 * room, and RemoveFromSuperview and AddSubview reset the room caches whenever views change.
 */
using System;
using CocosSharp;
using ExtensionMethods;

using Microsoft.AppCenter.Crashes;
using Microsoft.Xna.Framework;
using Box2D.Dynamics;
using Box2D.Common;
using System.Reflection;
using Random = System.Random;
using Serilog;
using Effects2;
using Rooms;
using Behaviors;
using App.Sync;
using Notification;
using AppUtilities;
using Actions;
using Timing;
using Easing;
using Collections2;
using Storage;
using Nb4W4rDicAHvwKk6dq7;
using static BriroVia.DHObject;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class ObjectView:ViewSprite
	{
		public void PutDownAtMinZ(float min_z)
		{
			ObjectView me = this;
			DHObject o = Object;
			PhysicsLayer rm = RoomView;
			// Objects flagged OverFetcher are detached through ObjectPager and not placed; a view
			// with a B2Body is also left unchanged.
			if(o.OverFetcher == true)
			{
				ObjectPager.Instance.DetachObjects(me);
				return;
			}
			if(B2Body != null)
			{
				return;
			}
			// y caps both min_z and the landing height: if the device check is false and the
			// target height differs from the menu height, y becomes the menu height, e.g. 768 and
			// 700 give y = 700.
			var y = rm.Target.GetHeight();
			if(!DeviceEnvironment.IsAlwaysTrue() && rm.Target.GetHeight() - rm.Target.GetMenuHeight() != 0)
			{
				y -= rm.Target.GetHeight() - rm.Target.GetMenuHeight();
			}
			me.FindParentView().MoveToTop(me);
			bool placed = true;
			// p starts at the object's top edge: position Y 100 with height 40 gives p.Y 120.
			CCPoint p = new CCPoint(me.GetLogicalPosition().X, me.GetLogicalPosition().Y + o.Height / 2f);
			float maxz = me.Presenter.Index / 200;
			// Lift objects skip this scan; for others, only visible, closed, unheld, non-StackTop
			// views that intersect this one can lower min_z.
			if(!me.Object.IsType("Lift"))
			{
				foreach(var n in rm.CollectDescendants())
				{
					if(n.GetIsHidden() == true)
					{
						continue;
					}
					if(!(n is ObjectView))
					{
						continue;
					}
					ObjectView v = (ObjectView)n;
					if(v.Object.IsHeldBy(me.Object) == true)
					{
						continue;
					}
					DHObject other = v.Object;
					// Bathtubs, and objects held by a bathtub or a lift, count as held and are
					// skipped.
					bool other_held;
					if(other.BoolValue("bathtub"))
					{
						other_held = true;
					}
					else if(other.IsHeld)
					{
						if(other.held_by.BoolValue("bathtub"))
						{
							other_held = true;
						}
						else
						{
							other_held = other.held_by.BoolValue("lift");
						}
					}
					else
					{
						other_held = false;
					}
					if(me == v)
					{
						continue;
					}
					if(other.Open)
					{
						continue;
					}
					if(other_held)
					{
						continue;
					}
					if(other.BoolValue("StackTop") == true)
					{
						continue;
					}
					if(v.IntersectsWith(me) == false)
					{
						continue;
					}
					// Only surfaces with elevation strictly between min_z and maxz count, and each
					// one drops min_z to 10 below it: elevation 50 gives min_z 40, and later views
					// are compared against the new value.
					if(min_z >= v.Object.SurfaceElevation)
					{
						continue;
					}
					if(v.Object.SurfaceElevation >= maxz)
					{
						continue;
					}
					AppHelper.InitLogging("Min Z blocked by " + v.Object.Name + "'s Z value of " + v.Object.SurfaceElevation.ToString());
					min_z = v.Object.SurfaceElevation - 10f;
				}
			}
			if(min_z > y)
			{
				min_z = y;
			}
			// placed starts true and only the surface branch sets it false, so the loop repeats
			// only while a found surface rejects the drop.
			do
			{
				float max_y = p.Y;
				// Animated objects without can_drop get their velocity damped instead of being
				// placed: x is halved and y divided by 1.8, each clamped to ±25, so Vector_x 80
				// becomes 40 and then 25.
				if(o.Animator_method != null && !o.BoolValue("can_drop"))
				{
					o.Vector_x = o.Vector_x / 2f;
					o.Vector_y = o.Vector_y / 1.8f;
					if(o.Vector_x > 25f)
					{
						o.Vector_x = 25f;
					}
					if(o.Vector_x < -25f)
					{
						o.Vector_x = -25f;
					}
					if(o.Vector_y < -25f)
					{
						o.Vector_y = -25f;
					}
					if(o.Vector_y > 25f)
					{
						o.Vector_y = 25f;
					}
					o.NumberValue("hit_points", -10d);
					o.Center = me.GetLogicalPosition();
				}
				else
				{
					me.UpdateImage();
					// Item2 is the surface found under p at level min_z, or null when there is
					// none.
					System.Tuple<CCPoint, DHObject> r = rm.Target.FindSurfaceAtLevel(o, p, min_z);
					bool is_success = false;
					if(r.Item2 != null)
					{
						// The object is placed by its bottom edge; if the returned surface has the
						// flag named by resource string 5058, placement is retried 15 higher.
						DHObject surface = o.PlaceAtMinz(new CCPoint(p.X, p.Y - o.Height / 2f), min_z);
						if(surface != null && surface.BoolValue(ResourceStrings.ReadResourceString(5058)))
						{
							surface = o.PlaceAtMinz(new CCPoint(p.X, p.Y - o.Height / 2f), min_z + 15f);
						}
						placed = false;
						bool has_rule = false;
						if(surface != null)
						{
							// An enabled rule matches when its label is null or a type of this
							// object and its tag is null or equal to this object's name. The rule
							// name with its first letter upper-cased names a static Interactions
							// method, called with this view and the surface's view. A missing
							// method or a result other than true leaves the drop rejected, and
							// once a rule accepts, later rules are not called.
							foreach(ConfigData i in surface.Interactions)
							{
								if(!i.GetIsEnabled())
								{
									continue;
								}
								bool ok = true;
								if(i.GetLabel() != null && !me.Object.IsType(i.GetLabel()))
								{
									ok = false;
								}
								if(i.GetTag() != null && !i.GetTag().IsEqualToString(me.Object.Name))
								{
									ok = false;
								}
								if(ok)
								{
									has_rule = true;
									if(me.Object != surface)
									{
										MethodInfo method = typeof(Interactions).GetMethod(i.GetName().Substring(0,1).ToUpper() + i.GetName().Substring(1));
										if(!placed)
										{
											object result = null;
											if(method != null)
											{
												result = method.Invoke(null, new object[] {me, rm.FindObjectViewByObject(surface)});
											}
											placed = (bool?)result == true;
										}
										is_success = placed;
									}
								}
							}
						}
						// A surface with no matching rule always accepts the drop.
						if(!has_rule)
						{
							placed = true;
						}
						// On rejection, p jumps to 1 above the found surface's top, or rises by 1
						// if that is not higher: center Y 200 with height 60 gives 231.
						if(!placed)
						{
							DHObject min_o_top = r.Item2;
							CCPoint above = new CCPoint(p.X, min_o_top.GetCenterInRoom().Y + (min_o_top.Height / 2f) + 1f);
							if(above.Y > p.Y)
							{
								p = above;
							}
							else
							{
								p = new CCPoint(p.X, p.Y + 1f);
							}
						}
					}
					else
					{
						// With no surface found, the top is clamped to y and the object is placed
						// at min_z + 15.
						placed = true;
						if(max_y > y)
						{
							max_y = y;
						}
						o.PlaceAtMinz(new CCPoint(me.GetLogicalPosition().X, max_y - (o.Height / 2f)), min_z + 15f);
					}
					if(placed)
					{
						// The drop sound plays only when no interaction accepted the drop; moving
						// a surface clears the room's surface caches, since other objects may rest
						// on it.
						if(me.Animating == false)
						{
							if(!is_success)
							{
								me.PlayDropSound();
							}
							me.UpdatePosition();
						}
						if(o.Surface)
						{
							o.Room.ClearSurfaceCaches();
						}
					}
				}
				if(o.Animator_method != null)
				{
					GameClock.GetInstance().RunAnimator(me, o.Animator_method);
				}
			}
			while(!placed);
			// Surface objects have their motion stopped once the loop ends, and the room layout is
			// marked dirty for every drop.
			if(o.Surface)
			{
				o.StopMoving();
			}
			me.UpdateImage();
			rm.MarkLayoutDirty();
		}
		/// <summary>
		/// Eases the view to the object's model Center, so PutDownAtMinZ moves the model first and
		/// this animates the view after it.
		/// </summary>
		public void UpdatePosition()
		{
			RunAnimationCore(0.3, 0d, EaseType.EaseOut, delegate
			{
				SetLogicalPosition(Object.Center);
			}, null);
		}
		/// <summary>
		/// The float argument is ignored; this overload only forwards the call.
		/// </summary>
		public void Reset(float f)
		{
			Reset();
		}
		/// <summary>
		/// Resets the model and removes this view; after the room rebuilds its views, the object's
		/// new view starts at opacity 0 and fade.Apply runs as the animation step.
		/// </summary>
		public void Reset()
		{
			OpacityFullClosure fade = new OpacityFullClosure();
			Object.Reset();

			PhysicsLayer rm = RoomView;

			RemoveFromSuperview();
			if(rm == null)
			{
				return;
			}
			rm.UpdateObjectViews();
			fade.View = rm.FindObjectViewByObject(Object);
			if(fade.View == null)
			{
				return;
			}
			fade.View.SetNormalizedOpacity(0f);
			RunAnimationCore(1d, 0d, EaseType.EaseOut, fade.Apply, null);
		}
		public void Destroy(float f)
		{
			Destroy();
		}
		/// <summary>
		/// The holder view and slot name are read before the object is destroyed and the view
		/// removed; afterwards the Holders method named after the slot gets the holder view, and
		/// any exception from the lookup or call is swallowed.
		/// </summary>
		public void Destroy()
		{
			DeviceEnvironment.Discard(this);
			GameClock.GetInstance().Detach(this);
			bool held = Object.Held;
			ObjectView holder = null;
			string prev_holder = null;
			if(held)
			{
				holder = (ObjectView)FindParentView();
				if(holder != null)
				{
					prev_holder = holder.Object.WhereHolding(Object);
				}
			}
			SetTouchEnabled(false);
			Object.Destroy();
			RemoveFromSuperview();
			if(held)
			{
				try
				{
					var fMethod = typeof(Holders).GetMethod(prev_holder.Substring(0,1).ToUpper() + prev_holder.Substring(1));
					if(fMethod != null)
					{
						fMethod.Invoke(null, new object[] {holder});
					}
				}
				catch{}
			}
		}
		public void UpdateImage()
		{
			string act_image;
			string overlay_image;
			bool use_specific = false;
			// A Lift shown for the fetcher that is not held by a grid_half_1 object uses its
			// cur_image; other fetcher views look for a position-specific file.
			if(ForFetcher && Object.IsType("Lift") && Object.GetHolderOfType("grid_half_1") == null)
			{
				act_image = Object.StringValue("cur_image");
				use_specific = true;
			}
			else
			{
				string file = null;
				if(ForFetcher)
				{
					PropertyBag pos_states = Object.ObjectValue("position_states") as PropertyBag;
					if(pos_states != null)
					{
						// The key is the current position state plus "_file", with normal_file as
						// the fallback.
						file = pos_states[Object.Position_state + "_file"].ToString();
						if(file == null)
						{
							file = pos_states["normal_file"].ToString();
						}
					}
				}
				if(file == null)
				{
					act_image = Object.CurrentImageFile();
					Object.UpdateImage(act_image);
				}
				else
				{
					use_specific = true;
					act_image = file;
				}
			}
			overlay_image = Object.CurrentOverlayImageFile();
			// Nothing changes when there is no image, or when the image is unchanged and the
			// overlay is null or unchanged.
			if(act_image == null)
			{
				return;
			}
			if(act_image.IsEqualToString(CurrentImage))
			{
				if(overlay_image == null)
				{
					return;
				}
				if(overlay_image.IsEqualToString(CurrentOverlayImage))
				{
					return;
				}
			}
			ObjectHandlers.ApplyState(this);
			CurrentImage = act_image.Copy();
			CurrentOverlayImage = overlay_image.Copy();
			TransparencyData = null;
			// Specific images size the view from the image file, 1×1 when the width is zero;
			// otherwise the object's own size is used. The position is saved and restored around
			// SetFrameRect so resizing does not move the view.
			if(use_specific)
			{
				CCSize size_data = DeviceEnvironment.GetImageSize(CurrentImage);
				SetContentBounds(CGRect.Make(0, 0, size_data.Width, size_data.Height));
				if(size_data.Width == 0)
				{
					SetContentBounds(CGRect.Make(0, 0, 1, 1));
				}
			}
			else
			{
				SetContentBounds(CGRect.Make(0, 0, Object.Width, Object.Height));
			}
			CCPoint new_pos = GetLogicalPosition();
			SetFrameRect(GetContentBounds());
			SetLogicalPosition(new_pos);
			MarkNeedsLayout();
			// For a Lift holding objects, each slot's occupant is repositioned from the fetcher
			// rect for that slot.
			if(!Object.IsType("Lift"))
			{
				return;
			}
			if(Object.Holding == null)
			{
				return;
			}
			foreach(string key in Object.Holding.Keys)
			{
				object on = Object.GetObjectsOn(key);
				if(on == null)
				{
					continue;
				}
				if(on is DHObject)
				{
					ObjectView op = FindObjectView((DHObject)on);
					if(op == null)
					{
						continue;
					}
					CGRect rect = Object.GetRectForFetcher(key, use_specific).GetRect();
					// The slot named by resource string 39856 rests its occupant on the rect's
					// bottom edge: MinY 100 with height 40 gives Y 120. Other slots center it,
					// lowered by cosmetic_height_adjust.
					if(key.IsEqualToString(ResourceStrings.ReadResourceString(39856)))
					{
						op.SetLogicalPosition(new CCPoint(CGRect.GetMidX(rect), CGRect.GetMinY(rect) + op.Object.Height / 2f));
					}
					else
					{
						op.SetLogicalPosition(new CCPoint(CGRect.GetMidX(rect), (float)(CGRect.GetMidY(rect) - op.Object.NumberValue("cosmetic_height_adjust"))));
					}
					op.Object.Center = op.GetLogicalPosition();
					string name2 = op.Object.StringValue("name2");
					if(name2 == null)
					{
						continue;
					}
					// name2, with its first letter upper-cased, names a Holders method that gets
					// the occupant's view.
					MethodInfo prop = typeof(Holders).GetMethod(name2.Substring(0,1).ToUpper() + name2.Substring(1));
					if(prop != null)
					{
						prop.Invoke(null, new object[] {op});
					}
				}
				else
				{
					// Slots holding a list skip repositioning; each item only has its Holders
					// method called.
					foreach(object fObject in (ObjectList)on)
					{
						DHObject o = (DHObject)fObject;
						string name2 = o.StringValue("name2");
						ObjectView op = FindObjectView(o);
						if(op == null)
						{
							continue;
						}
						if(name2 == null)
						{
							continue;
						}
						MethodInfo p2 = typeof(Holders).GetMethod(name2.Substring(0,1).ToUpper() + name2.Substring(1));
						if(p2 != null)
						{
							p2.Invoke(null, new object[] {op});
						}
					}
				}
			}
		}
		/// <summary>
		/// Clearing ForFetcher and the ghost links here means every removal path, including Reset
		/// and Destroy, drops them.
		/// </summary>
		public override void RemoveFromSuperview()
		{
			if(RoomView!=null)
			{
				RoomView.ResetCaches();
			}
			ForFetcher = false;
			if(GhostOf != null)
			{
				GhostOf.SetTouchEnabled(false);
				GhostOf.RemoveFromSuperview();
				if(Ghost != null)
				{
					Ghost.GhostOf = null;
				}
			}
			Ghost = null;
			base.RemoveFromSuperview();
		}
		public override void AddSubview(ViewSprite view)
		{
			if(view is ObjectView)
			{
				PhysicsLayer a = RoomView;
				if(a != null)
				{
					a.ResetCaches();
				}
			}
			base.AddSubview(view);
			// Setting the position to its current value again applies it within the new parent.
			view.SetLogicalPosition(view.GetLogicalPosition());
		}
		/// <summary>
		/// Converts the skew from degrees to radians and sets the camera from it: skew 0 with X 512
		/// puts the camera at (1280, 844, 1461), aimed at (1280, 844, 0).
		/// </summary>
		public void Update3D(float f)
		{
			CCPoint o_center = new CCPoint(1280f, 844f);
			double radians = (GetSkewXAngle() / 180d) * Math.PI;
			float fold = (float)(o_center.X + (o_center.X * Math.Sin(radians)));
			float diff = GetLogicalPosition().X - 512f;
			GetContentTarget().Camera.CenterInWorldspace = new CCPoint3((float)(fold - (diff * AffineWorldTransform.ScaleX)), o_center.Y, (float)(1461 * Math.Cos(radians)));
			GetContentTarget().Camera.TargetInWorldspace = new CCPoint3((float)(o_center.X - (diff * AffineWorldTransform.ScaleX)), o_center.Y, 0);
		}
	}
}
