/*
 * Per-frame view behaviours for room objects. The blanket handlers read the room's beds that are
 * resting in the "on" position, set the first subview's state and scale from the surface
 * elevations they find, and redraw only when that state changes; the MPC handlers rebuild a sprite
 * from the blanket's current image. The remaining handlers shake a sounding alarm, drift and pop
 * bubbles, flicker or put out candles, and toggle a candle flag.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using AppUtilities;
using App.Sync;
using Frames;
using Counters;
using Effects2;
using Easing;
using AudioPlayback;

namespace BriroVia {
	partial class Animations {

		public static void Parents_blanket(ObjectView view) {
			if(view.GetSubviews().Count==0) {
				return;
			}
			// Only the first subview is treated as the blanket; a view with no subviews, or whose
			// first subview is not an ObjectView, is left unchanged.
			ObjectView blanket=view.GetSubviews()[0] as ObjectView;
			if(blanket==null) {
				return;
			}
			bool is_bed=false, is_pulled_up=false;
			// Only beds that are still, in the "on" position and with zero vertical velocity
			// count; elevation 489 sets is_bed and 554 sets is_pulled_up, so both can end up true.
			foreach(DHObject o in blanket.Object.Room.Objects) {
				if (!o.IsType("bed")) {
					continue;
				}
				if (o.Moving || !o.Position_state.IsEqualToString("on")) {
					continue;
				}
				if(o.Vector_y!=0) {
					continue;
				}
				if (o.SurfaceElevation==489) {
					is_bed=true;
					continue;
				}
				if (o.SurfaceElevation==554) {
					is_pulled_up=true;
				}
			}
			// The old state is copied before it is overwritten so the comparison below can skip an
			// UpdateImage when nothing changed.
			string blanket_state=blanket.Object.State.Copy();
			// With is_pulled_up alone the state is "_tucked_in", with both it is "_half", with
			// is_bed alone it is a resource string, and with neither it is empty.
			if (!is_bed & is_pulled_up) {
				blanket.Object.State="_tucked_in";
			} else if (is_bed & is_pulled_up) {
				blanket.Object.State="_half";
			} else if (is_bed & !is_pulled_up) {
				blanket.Object.State=Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(17602);
			} else {
				blanket.Object.State="";
			}
			if (blanket_state.IsEqualToString(blanket.Object.State)) {
				return;
			}
			blanket.UpdateImage();
		}
		
		public static void Blanket_nextdoor(ObjectView view) {
			if(view.GetSubviews().Count==0) {
				return;
			}
			ObjectView blanket=view.GetSubviews()[0] as ObjectView;
			if(blanket==null) {
				return;
			}
			bool is_bed=false, is_pulled_up=false;
			foreach(DHObject o in blanket.Object.Room.Objects) {
				if (!o.IsType("bed") || o.Moving || !o.Position_state.IsEqualToString("on") || o.Vector_y!=0) {
					continue;
				}
				if(o.SurfaceElevation == 585) {
					is_bed=true;
					continue;
				}
				if(o.SurfaceElevation == 586) {
					is_pulled_up=true;
				}
			}
			string blanket_state=blanket.Object.State.Copy();
			// Either matching bed (elevation 585 or 586) gives the same resource state; the two
			// flags differ only in the vertical scale chosen below.
			if (is_bed || is_pulled_up) {
				blanket.Object.State=Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13824);
			} else {
				blanket.Object.State="";
			}
			// The scale is set on every call, even when the state is unchanged and the method
			// returns early.
			if (is_pulled_up && !is_bed) {
				((CCNode)view).ScaleY=0.8f;
			} else {
				((CCNode)view).ScaleY=1;
			}
			if (blanket_state.IsEqualToString(blanket.Object.State)) {
				return;
			}
			blanket.UpdateImage();
		}
		
		public static void MPC_blanket_nextdoor(ObjectView view) {
			MPC_blanket(view);
		}
		public static void MPC_blanket_top_bunk(ObjectView view) {
			MPC_blanket(view);
		}
		public static void MPC_blanket_bottom_bunk(ObjectView view) {
			MPC_blanket(view);
		}
		/// <summary>
		/// Shared by the three MPC wrappers above: "o_file" on the view's object remembers the last
		/// image used, so the sprite is rebuilt only when the blanket's current image file differs
		/// from it.
		/// </summary>
		public static void MPC_blanket(ObjectView view) {
			string cur_file;
			if(view.GetSubviews().Count==0) {
				return;
			}
			ObjectView blanket=view.GetSubviews()[0] as ObjectView;
			if(blanket==null) {
				return;
			}
			string o_file=view.Object.String("o_file");
			cur_file=blanket.Object.CurrentImageFile();
			if (o_file.IsEqualToString(cur_file)) {
				return;
			}
			view.Object.StringValue("o_file",cur_file);
			SpriteCache image=SpriteCache.CreateFromName(cur_file);
			SpriteNode clip=new SpriteNode();
			// The clip frame starts at the origin and takes the image's content size, and the new
			// node replaces the presenter's owner.
			clip.Frame = CGRect.Make(0,0,image.GetContentSize().Width,image.GetContentSize().Height);
			clip.SetContent(image.GetOrLoadSprite());
			view.Presenter.Owner = clip;
		}

		public static void Blanket_bottom_bunk(ObjectView view) {
			if (view.GetSubviews().Count==0) {
        return;
      }
      ObjectView blanket=view.GetSubviews()[0] as ObjectView;
      if(blanket==null) {
        return;
      }
      string blanket_state=blanket.Object.State.Copy();
      bool is_bed=false, is_pulled_up=false;
      foreach(DHObject o in blanket.Object.Room.Objects) {
        if (!o.IsType("bed")) {
          continue;
        }
        if (o.Moving==false) {
          if (o.Position_state.IsEqualToString("on")) {
            if (o.Vector_y == 0) {
              if (o.SurfaceElevation == 479) {
                is_bed=true;
              }
              if (o.SurfaceElevation == 480) {
                is_pulled_up=true;
              }
            }
          }
        }
      }
      // Only is_bed (elevation 479) sets the state; a bed at 480 alone changes just the scale, to
      // 1.14.
      if (is_bed) {
        blanket.Object.State=Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13824);
      } else {
        blanket.Object.State="";
      }
      if (is_pulled_up && !is_bed) {
        ((CCNode)view).ScaleY=1.14f;
      } else {
        ((CCNode)view).ScaleY=1;
      }
      if (blanket_state.IsEqualToString(blanket.Object.State)) {
        return;
      }
      blanket.UpdateImage();
      // After a state change the current image file is stored under a resource-named key and a
      // clip sprite is rebuilt as in MPC_blanket.
      view.Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13836), blanket.Object.CurrentImageFile());
			SpriteCache mask = SpriteCache.CreateFromName(blanket.Object.CurrentImageFile());
      	SpriteNode clip=new SpriteNode();
      	clip.Frame = CGRect.Make(0,0,mask.GetContentSize().Width,mask.GetContentSize().Height);
      	clip.SetContent(mask.GetOrLoadSprite());
      	view.Presenter.Owner = clip;
    }
		
		public static void Alarm(ObjectView objectView) {
			AlarmState state=new AlarmState();
			state.Target=objectView;
			// A view that is already playing its sound is not restarted or shaken again.
			if (state.Target.SoundPlaying) {
				return;
			}
			state.Target.PlaySound();
			// When this returns zero the sound still plays but the shake and Bother_dog are
			// skipped.
			if (DeviceEnvironment.GetOne()==0) {
				return;
			}
			ViewSprite.RunAnimationCore(0.1, 0, EaseType.SineLoop, state.Shake, state.OnShakeFinished);
			Bother_dog(state.Target);
		}
		public static void Blowbubble(ObjectView objectView) {
			DHObject o=objectView.Object;
			// Popping happens when "pop_until" has passed or the centre leaves the 0–1024
			// horizontal or 0–768 vertical bounds; a popped bubble still keeps drifting below.
			if (!o.Bool("popped")) {
				objectView.SetUniformBaseScale(o.Value("child"));
				if (((DateTime)o.ObjectValue("pop_until")).ToUtc() < DateTime.UtcNow) {
					Bubblepop(objectView);
				}
				if (o.Center.X + o.Width/2 > 1024) {
					Bubblepop(objectView);
				}
				if (o.Center.X < o.Width/2) {
					Bubblepop(objectView);
				}
				if (o.Center.Y + o.Height/8 > 768) {
					Bubblepop(objectView);
				}
				if (o.Center.Y + o.Height/8 < 0) {
					Bubblepop(objectView);
				}
				if (o.Center.Y + o.Height/8 < 0) {
					Bubblepop(objectView);
				}
			}
			// Each velocity component is damped by 0.95 and nudged randomly; for a non-negative
			// random value the x nudge lies in -0.2..0.295 and the y nudge in -0.22..0.275.
			o.Vector_x *= 0.95f;
			o.Vector_x += AppHelper.NextRandomValue()%100/200f-0.2f;
			o.Vector_y *= 0.95f;
			o.Vector_y += AppHelper.NextRandomValue()%100/200f-0.22f;
			o.Center = new CCPoint(o.Center.X + o.Vector_x, o.Center.Y + o.Vector_y);
			// Draw order follows elevation scaled by 200, so an elevation of 1.5 gives index 300.
			objectView.Presenter.Index = (int)(o.SurfaceElevation*200);
			objectView.SetLogicalPosition(o.Center);
		}
		public static void Bubblepop(ObjectView objectView) {
			BubblepopState state=new BubblepopState();
			state.Target=objectView;
			state.Target.Object.BoolValue("popped",true);
			ViewSprite.RunAnimationCore(0.05, 0, EaseType.EaseOut, state.Pop, state.OnPopFinished);
			AudioPlayer sound = state.Target.RoomView.GetOrCreateEffect("BubblePop", true);
			// A timed-out pop plays at volume 0.3 with Position 0.5 plus (random % 50)/50, which
			// is 0.5 to 1.48 for a non-negative value; an early pop uses volume 1 and Position 1.
			if(((DateTime)state.Target.Object.ObjectValue("pop_until")).ToUtc() < DateTime.UtcNow) {
				sound.Volume = 0.3f;
				sound.Position=0.5f+(float)(AppHelper.NextRandomValue()%50/50f);
				return;
			}
			sound.Volume = 1;
			sound.Position=1;
		}
		
		public static void Candle(ObjectView candle) {
			if (DeviceEnvironment.GetOne()==0) {
				return;
			}
			int new_state;
			bool is_small;
			bool is_lit=candle.Object.Bool("is_lit");
			is_small=candle.Object.Bool("is_small");
			// "is_lit" follows "is_small", so the step below runs once, on the call where a lit
			// candle stops being small.
			if (is_lit!=is_small) {
				candle.Object.BoolValue("is_lit",is_small);
			}
			if (is_lit && !is_small) {
				candle.Object.State="";
				candle.UpdateImage();
				// Each puff returned by CreateSmokePuff has its vertical speed halved.
				CreateSmokePuff(candle).Vector_y/=2;
				CreateSmokePuff(candle).Vector_y/=2;
			}
			if (!is_small) {
				return;
			}
			Heat(candle);
			// "favor" counts calls down from 5, so after a new frame is picked, five decrements
			// pass before the sixth call picks again.
			if (candle.Object.Value("favor")<1) {
				int current_state=(int)candle.Object.Value("current_image_file_id");
				// A frame from 1 to 4 is redrawn until it differs from the stored one, so a stored
				// value outside 1–4 is accepted on the first draw.
				new_state=AppHelper.NextRandomValue()%4+1;
				while(new_state==current_state) {
					new_state=AppHelper.NextRandomValue()%4+1;
				}
				candle.Object.ValueValue("current_image_file_id",new_state);
				candle.Object.ValueValue("favor",5);
				candle.Object.State=new_state.ToString();
				candle.UpdateImage();
			} else {
				candle.Object.ValueValue("favor",candle.Object.Value("favor")-1);
			}
		}
		public static void Candle_toggle(ObjectView flag) {
			flag.Object.BoolValue("is_small",!flag.Object.Bool("is_small"));
			// A held flag copies its new "is_small" to the object holding it, keeping both in
			// step.
			if(flag.Object.Held) {
				flag.Object.Held_by.BoolValue("is_small",flag.Object.Bool("is_small"));
			}
		} 
	}
}
