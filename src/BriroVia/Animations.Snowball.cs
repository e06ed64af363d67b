/*
 * Animates two kinds of room objects: a stereo that switches an animated sprite sequence and
 * background music, and a snowball run by per-frame physics. Stereo flips the object's "playerDie"
 * flag, shows or hides the sequence node, then Stereo_playmusic turns the "music" value into a
 * track name and starts it, or clears it, on the home layer. Stereoinit builds that sequence and
 * moves the object named by "music" under the stereo view. Snowball moves only while in one state
 * and neither moving nor held; on any bounce it plays a sound, emits sparks, switches to "stop"
 * and schedules its own destroy one second later.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using ExtensionMethods;
using Actions2;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using App.Sync;
using Gameplay;
using Effects;
using Timing;
using AppUtilities;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// When the flag is set, each known "music" value maps to a fixed track name; any other
        /// value leaves s null, and that null is what gets stored and passed to GetEntry.
        /// </summary>
        public static void Stereo_playmusic(DHObject obj, HomeLayer stage){
            if(obj.Bool($"playerDie")){
                string s=null;
                if(ExtensionMethods.MyExtensions.IsEqualToString(obj.StringValue($"music"), $"default")){
                    s=$"drvamarchangeofface";
                }else if(ExtensionMethods.MyExtensions.IsEqualToString(obj.StringValue($"music"), $"califoine")){
                    s=$"fsoscalifornie";
                }else if(ExtensionMethods.MyExtensions.IsEqualToString(obj.StringValue($"music"), $"canyon")){
                    s=$"drandymastersforthecanyon";
                }else if(ExtensionMethods.MyExtensions.IsEqualToString(obj.StringValue($"music"), $"dust")){
                    s=$"ojnthedustystreet";
                }
                obj.StringValue(Localization.ReadResourceString(14404), s);
                stage.GetEntry(s);
            }else{
                // The off branch stores a different resource string under the same key and clears
                // the stage's entry instead of starting one.
                obj.StringValue(Localization.ReadResourceString(14404), Localization.ReadResourceString(16930));
                stage.ClearCurrentEntry();
            }
        }
        /// <summary>
        /// Uses the last SequenceNode among the subviews, which is the one Stereoinit adds.
        /// </summary>
        public static void Stereo(ObjectView objectView){
            SequenceNode fX=null;
            foreach(var i in objectView.GetSubviews()){
                if(i is SequenceNode){
                    fX=(SequenceNode)i;
                }
            }
            // Without the sequence node neither the flag nor the music changes.
            if(fX==null){
                return;
            }
            // The flag is flipped before Stereo_playmusic runs, so the music follows the new
            // state; hiding uses zero opacity and keeps the node.
            if(!objectView.Object.BoolValue($"playerDie")){
                objectView.Object.BoolValue($"playerDie", true);
                fX.SetNormalizedOpacity(1f);
                fX.Play();
            }else{
                objectView.Object.BoolValue($"playerDie", false);
                fX.SetNormalizedOpacity(0f);
                fX.Stop();
            }
            // The cast assumes the current room's parent view is a HomeLayer.
            Stereo_playmusic(objectView.Object, (HomeLayer)DeviceEnvironment.Options.CurrentRoom.FindParentView());
        }
        public static void Stereoinit(ObjectView objectView){
            // The sequence is built only when the view has no subviews yet, so repeated calls
            // don't stack animations; the reparenting below still runs every time.
            if(objectView.GetSubviews().Count==0){
                SpriteCache frame1=SpriteCache.CreateFromName(Localization.ReadResourceString(16534));
                SpriteCache frame2=SpriteCache.CreateFromName(Localization.ReadResourceString(16552));
                SpriteCache frame3=SpriteCache.CreateFromName(Localization.ReadResourceString(16570));
                SpriteCache frame4=SpriteCache.CreateFromName(Localization.ReadResourceString(16588));
                SpriteCache frame5=SpriteCache.CreateFromName(Localization.ReadResourceString(16606));
                SpriteCache frame6=SpriteCache.CreateFromName(Localization.ReadResourceString(16624));
                SpriteCache frame7=SpriteCache.CreateFromName(Localization.ReadResourceString(16642));
                SequenceNode s=new SequenceNode(frame1);
                s.SetLogicalPosition(new CCPoint(79, 12));
                // A 28-entry playlist that reuses the seven frames in a fixed mixed order.
                List<SpriteCache> list=new List<SpriteCache>(new SpriteCache[]{frame1,frame2,frame3,frame4,frame5,frame6,frame7,frame1,frame3,frame7,frame2,frame1,frame5,frame4,frame1,frame5,frame7,frame3,frame2,frame6,frame1,frame4,frame3,frame7,frame6,frame2,frame4,frame5});
                s.SetItems(list);
                s.SetLength(-1);
                // The interval is 60 when GetOne returns 0 and 3 otherwise.
                s.SetInterval(DeviceEnvironment.GetOne()==0 ? 60 : 3);
                s.SetTouchEnabled(false);
                objectView.AddSubview(s);
                // Initial visibility follows the stored flag, in the same way Stereo does.
                if(objectView.Object.Bool($"playerDie")){
                    s.Play();
                }else{
                    s.SetNormalizedOpacity(0f);
                }
            }
            objectView.SetUsesRenderTexture(true);
            ObjectView body=objectView.RoomView.FindObjectViewByName(objectView.Object.String($"music"));
            // The position is converted from the old parent's coordinates into the stereo view's
            // before reparenting, then replaced by a centred spot 20 units below.
            body.SetLogicalPosition(body.FindParentView().ComputeConvertedPoint(body.GetLogicalPosition(), objectView));
            objectView.AddSubview(body);
            body.SetTouchEnabled(false);
            body.SetLogicalPosition(new CCPoint(objectView.Object.Width/2f, -20f));
        }
        public static void Snowball(ObjectView objectView){
            DHObject dHObject=objectView.Object;
            if(dHObject.State!=Localization.ReadResourceString(16668)){
                return;
            }
            if(dHObject.Moving){
                return;
            }
            if(dHObject.Held){
                return;
            }
            // rea scales per-step constants to the elapsed time against a 0.02 s step: a 0.04 s
            // frame gives rea 2, so friction becomes 0.99^2.
            float rea=(float)(GameClock.GetDeltaTime()/0.02);
            // p1 estimates last frame's position by subtracting the unscaled velocity; the
            // collision checks below use it.
            CCPoint p1=new CCPoint(dHObject.Center.X - dHObject.Vector_x, dHObject.Center.Y - dHObject.Vector_y);
            CCPoint p2=dHObject.Center;
            // MoveToSurface shifts Center; r1 keeps the Y it lands on, and Center is put back
            // right after, so only the surface height and s1 survive.
            DHObject s1=dHObject.MoveToSurface(dHObject.Value($"surface"));
            float r1=dHObject.Center.Y;
            dHObject.Center=p2;
            float QM=0.8f;
            dHObject.Vector_x=(float)(dHObject.Vector_x*Math.Pow(0.99, rea));
            bool hasJump=false;
            ObjectView hit=null;
            // The device rotation is halved, and values strictly between -0.1 and 0.1 are zeroed
            // so slight tilt does not push the ball.
            double tilt=DeviceEnvironment.GetInstance().Rotation;
            tilt/=2d;
            if(tilt>0 && tilt<0.1){
                tilt=0;
            }
            if(tilt<0 && tilt>-0.1){
                tilt=0;
            }
            dHObject.Vector_x+=(float)(tilt*rea);
            foreach(ObjectView i in objectView.FindParentView().GetSubviews()){
                if(i==objectView){continue;}
                // Contact counts only if the ball did not already overlap at p1, so an object
                // touched on the previous frame does not bounce it again.
                if(i.Object.IsType(Localization.ReadResourceString(5042)) && i.IntersectsWith(objectView)){
                    objectView.SetLogicalPosition(p1);
                    bool wasTouching=i.IntersectsWith(objectView);
                    objectView.SetLogicalPosition(p2);
                    if(!wasTouching){
                        // Horizontal velocity is reflected, damped and given the other object's
                        // speed: vx 5 against 1 gives -5*0.8+1 = -3.
                        dHObject.Vector_x=-dHObject.Vector_x*QM+i.Object.Vector_x;
                        hasJump=true;
                        hit=i;
                        if(dHObject.Vector_y>0){
                            dHObject.Vector_y=-dHObject.Vector_y+i.Object.Vector_y;
                        }
                    }
                }
                // Stones use the same fresh-contact test but leave horizontal velocity unchanged.
                if(i.Object.IsType($"stone") && i.IntersectsWith(objectView)){
                    objectView.SetLogicalPosition(p1);
                    bool wasTouching=i.IntersectsWith(objectView);
                    objectView.SetLogicalPosition(p2);
                    if(!wasTouching){
                        hasJump=true;
                        hit=i;
                        if(dHObject.Vector_y>0){
                            dHObject.Vector_y=-dHObject.Vector_y+i.Object.Vector_y;
                        }
                    }
                }
            }
            dHObject.Rotation+=(float)(dHObject.Vector_x*1.45f*rea);
            objectView.SetRotationAngle(dHObject.Rotation);
            // Positive Vector_y is the direction gravity adds to below, so this branch handles
            // falling onto or past the surface height.
            if(dHObject.Center.Y+dHObject.Vector_y>=r1 && dHObject.Vector_y>0){
                // Landing reverses x and keeps a fifth of vy; at rea 1, vy 10 becomes 2, which is
                // under 3 and is zeroed.
                if(s1!=null || dHObject.Center.Y+dHObject.Vector_y<r1+dHObject.Vector_y*2f){
                    dHObject.Vector_x=-dHObject.Vector_x;
                    dHObject.Vector_y=dHObject.Vector_y/5f;
                    if(dHObject.Vector_y<3f*rea && dHObject.Vector_y>-3f*rea){
                        dHObject.Vector_y=0;
                    }
                    dHObject.Center=new CCPoint(dHObject.Center.X, r1+dHObject.Vector_y);
                    hasJump=true;
                }else{
                    dHObject.Vector_y*=(float)Math.Pow(0.9, rea);
                }
            }else if(dHObject.Center.Y>=r1 && dHObject.Vector_y<=0){
                dHObject.Vector_y=dHObject.Vector_y*(float)Math.Pow(QM, rea);
                if(s1!=null){
                    dHObject.Vector_y=-dHObject.Vector_y*QM+2f;
                    dHObject.Center=new CCPoint(dHObject.Center.X, r1);
                    dHObject.ValueValue($"surface", (double)s1.SurfaceElevation);
                }
            }else{
                // Gravity adds 1.3^rea, so 1.3 at rea 1 and 1.69 at rea 2.
                dHObject.Vector_y+=(float)Math.Pow(1.3, rea);
            }
            // Walls apply only when the room's source flag is false; the right wall accounts for
            // half the width, the left is a fixed x of 20.
            bool wraps=ExtensionMethods.MyExtensions.BoolValue(dHObject.Room.GetSource().ObjectForKey(Localization.ReadResourceString(5512)));
            if(!wraps){
                if(dHObject.Center.X+dHObject.Width/2f>=dHObject.Room.GetWidth()){
                    dHObject.Vector_x=-dHObject.Vector_x*(float)Math.Pow(QM, rea);
                    dHObject.Center=new CCPoint((float)(dHObject.Room.GetWidth()-dHObject.Width/2f+dHObject.Vector_x*rea), dHObject.Center.Y);
                    hasJump=true;
                }
                if(dHObject.Center.X<20){
                    dHObject.Vector_x=-dHObject.Vector_x*(float)Math.Pow(QM, rea);
                    dHObject.Center=new CCPoint((float)(20f+dHObject.Vector_x*rea), dHObject.Center.Y);
                    hasJump=true;
                }
            }
            // Above 750 the ball is sent back at -1 and this counts as a bounce.
            if(dHObject.Center.Y>750){
                dHObject.Vector_y=-1;
                hasJump=true;
            }
            if(dHObject.Vector_x<0.1*rea && dHObject.Vector_x>-0.1*rea){
                dHObject.Vector_x=0;
            }
            dHObject.Center=new CCPoint(dHObject.Center.X + dHObject.Vector_x*rea, dHObject.Center.Y + dHObject.Vector_y*rea);
            objectView.SetLogicalPosition(dHObject.Center);
            // The cast applies before the multiply, so elevation 1.7 gives draw index 200.
            objectView.Presenter.Index = (int)dHObject.SurfaceElevation*200;
            // Without a bounce the ball just keeps moving; everything below ends its flight.
            if(!hasJump){
                return;
            }
            var pp=objectView.PlaySound();
            // Louder at higher speed: a speed of 25 gives volume 0.5.
            pp.Volume = (float)Math.Sqrt(dHObject.Vector_squared)/50f;
            // For a non-negative random value this pans between 0.5 and 0.995.
            pp.Position=0.5f+(float)(AppHelper.NextRandomValue()%100/200d);
            ParticleEmitter e=new ParticleEmitter(CGRect.Make(0, 0, 400, 400));
            e.StartAtParticle(new CCPoint(200, 200), typeof(SparkParticle), 50, 50, null, objectView);
            objectView.AddSubview(e);
            e.SetLogicalPosition(new CocosSharp.CCPoint(0, 0));
            e.Start();
            e.JumpFrames(2);
            e.Stop();
            // Once State leaves the value checked at the top, later calls return at once; the view
            // is reset and destroyed one second later.
            dHObject.State="stop";
            objectView.UpdateImage();
            objectView.SetRotationAngle(0f);
            objectView.SetTouchEnabled(false);
            // After a hit, the ball is drawn 100 above the object it struck.
            if(hit!=null){
                objectView.Presenter.Index = hit.Presenter.Index+100;
            }
            ((CCNode)objectView).ScheduleOnce(objectView.Destroy, 1.0f);
        }
    }
}
