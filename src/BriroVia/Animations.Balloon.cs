/*
 * Three static handlers on Animations drive objects in a room. Balloon runs once per update and
 * ties a balloon view to a rope-end view through a Box2D mouse joint. On the first pass it builds
 * that joint, sets collision filters and keeps the joint in the balloon's temp object "RopeEnd";
 * later passes read it back, so the setup block must run before the code that uses the joint. Dial
 * plays a random keypad tone and counts presses, and Printer_init hides whatever sits on a
 * printer's "top".
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Common;
using AppUtilities;
using App.Sync;
using Notification;
using Collections2;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class Animations
	{
		/// <summary>
		/// Returns early when the balloon changes room, is held, or drifts too far from its rope
		/// end; state that persists between calls lives on balloon.Object.
		/// </summary>
		public static void Balloon(ObjectView balloon)
		{
			DHObject rope_object = DeviceEnvironment.GetCachedObject2(balloon.Object.String(ResourceStrings.ReadResourceString(17956)));
			// If the rope's object has moved to another room, the balloon follows it and its view
			// is removed, so nothing else runs for this call.
			if (rope_object.Room != balloon.Object.Room)
			{
				balloon.Object.Room.MoveObjectTo(balloon.Object, rope_object.Room);
				balloon.RemoveFromSuperview();
				return;
			}
			ObjectView rope_end = balloon.RoomView.FindObjectViewByName(balloon.Object.String(ResourceStrings.ReadResourceString(17956)));
			if (rope_end == null)
				return;
			rope_end.RoomView.LoadEffect(ResourceStrings.ReadResourceString(18138), false);
			// A rope end without a body means Rope_init has not yet run; the block below needs the
			// bodies it creates.
			if (rope_end.B2Body == null)
			{
				if (!Rope_init(balloon, rope_end))
					return;
				// Category 4 with mask 5 (bits 1 and 4) lets the balloon collide only with
				// fixtures in categories 1 and 4.
				for (b2Fixture fixture = balloon.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
				{
					b2Filter filter = new b2Filter();
					filter.categoryBits = 4;
					filter.maskBits = 5;
					fixture.SetFilterData(filter);
				}
				balloon.B2Body.LinearDamping = 2f;
				balloon.Object.BoolValue(ResourceStrings.ReadResourceString(18514), false);
				// The anchor uses a default body definition, and the joint starts with zero max
				// force, so it pulls nothing until the force is raised further down.
				b2BodyDef anchor_def = new b2BodyDef();
				b2World world = rope_end.B2Body.World;
				b2Body anchor = world.CreateBody(anchor_def);
				b2MouseJointDef b2MouseJointDef = new b2MouseJointDef();
				b2MouseJointDef.BodyA = anchor;
				b2MouseJointDef.BodyB = balloon.B2Body;
				b2MouseJointDef.target.Set(balloon.B2Body.Position.x, balloon.B2Body.Position.y);
				b2MouseJointDef.maxForce = 0f;
				b2MouseJointDef.frequencyHz = 60f;
				b2MouseJoint joint = (b2MouseJoint)world.CreateJoint(b2MouseJointDef);
				balloon.Object.TempObject("RopeEnd", joint);
				// Category 0 and mask 0 make the rope end collide with nothing.
				for (b2Fixture fixture = rope_end.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
				{
					b2Filter filter = new b2Filter();
					filter.categoryBits = 0;
					filter.maskBits = 0;
					fixture.SetFilterData(filter);
				}
			}

			// A held balloon is swapped for its rope end: the holder drops the balloon and holds
			// the rope end at the same slot, placed at the balloon's center.
			if (balloon.Object.Held)
			{
				DHObject held_by = balloon.Object.Held_by;
				string name = held_by.WhereHolding(balloon.Object);
				ObjectView hold_by = (ObjectView)balloon.FindParentView();
				hold_by.Drop(balloon);
				if (rope_end.Object.Held)
				{
					((ObjectView)rope_end.FindParentView()).Drop(rope_end);
				}
				rope_end.Object.Center = balloon.Object.Center;
				rope_end.SetLogicalPosition(rope_end.Object.Center);
				hold_by.Hold(rope_end, name);
				return;
			}

			b2MouseJoint rope_joint = (b2MouseJoint)balloon.Object.TempObject("RopeEnd");
			// The joint pulls (3000) only while the rope end is held and the balloon is still; a
			// still rope end sets it to 0; otherwise the force is left as it was.
			if (rope_end.Object.Held && !balloon.Object.Moving)
			{
				rope_joint.SetMaxForce(3000f);
			}
			else if (!rope_end.Object.Moving)
			{
				rope_joint.SetMaxForce(0f);
			}

			// The countdown is written back only while it stays non-negative, so 3 is stored as 2,
			// but 0 becomes -1 and the stored value stays 0.
			int delay = (int)balloon.Object.Value("delay");
			balloon.B2Body.SetType(b2BodyType.b2_dynamicBody);
			delay--;
			if (delay >= 0)
			{
				balloon.Object.ValueValue("delay", delay);
			}
			if (!rope_end.Object.Held)
			{
				balloon.Object.SurfaceElevation = 1000f;
			}
			double mass = balloon.B2Body.Mass;
			// The upward force is 3.5 × 9.8 × mass; a mass of 0.5 gives 17.15.
			balloon.B2Body.ApplyForce(new b2Vec2(0f, (float)(9.8 * mass * 3.5)), balloon.B2Body.WorldCenter);
			bool fg = ExtensionMethods.MyExtensions.BoolValue(balloon.Object.Room.GetConfig().GetSetting("foreground"));

			if (!rope_end.Object.Held)
			{
				// Logical Y 100 maps to body y (height − 100) / 90, so the body's y axis runs
				// opposite to logical Y.
				if (balloon.GetLogicalPosition().Y < 0f && !fg)
				{
					balloon.Object.Center = new CCPoint(balloon.GetLogicalPosition().X, 100f);
					balloon.B2Body.SetTransform(new b2Vec2(balloon.GetLogicalPosition().X / 90f, (balloon.Object.Room.GetHeight() - 100f) / 90f), 0f);
				}
				// In the foreground, a rope end past the top is handed to the "confetti position"
				// object and both views are removed.
				if (rope_end.GetLogicalPosition().Y < 0f && fg)
				{
					DHObject ent = DeviceEnvironment.GetCachedObject2("confetti position");
					ent.HoldOn(rope_end.Object, "confetti position.creator");
					rope_end.Object.Center = new CCPoint(0f, 0f);
					rope_end.RemoveFromSuperview();
					balloon.RemoveFromSuperview();
					return;
				}
				if (!rope_end.Object.Moving)
				{
					// Pushes of 12 keep the balloon between X 110 and room width − 60.
					if (balloon.GetLogicalPosition().X < 110f)
					{
						balloon.B2Body.ApplyForce(new b2Vec2(12f, 0f), balloon.B2Body.WorldCenter);
					}
					if (balloon.GetLogicalPosition().X > balloon.Object.Room.GetWidth() - 60f)
					{
						balloon.B2Body.ApplyForce(new b2Vec2(-12f, 0f), balloon.B2Body.WorldCenter);
					}
				}
			}

			// Random drift: while recording, values whose last digit is 3 to 9 push left and
			// downward; otherwise, values whose last digit is 7 to 9 push right by 0 to 19.5.
			if (fg)
			{
				if (DeviceEnvironment.IsRecording)
				{
					if (AppHelper.NextRandomValue() % 10 > 2)
					{
						balloon.B2Body.ApplyForce(new b2Vec2(-AppHelper.NextRandomValue() % 80, -40 - AppHelper.NextRandomValue() % 40), balloon.B2Body.WorldCenter);
					}
				}
				else if (AppHelper.NextRandomValue() % 10 > 6)
				{
					balloon.B2Body.ApplyForce(new b2Vec2(AppHelper.NextRandomValue() % 40 / 2f, 0f), balloon.B2Body.WorldCenter);
				}
			}
			else if (rope_end.Object.Held && AppHelper.NextRandomValue() % 10 > 4)
			{
				balloon.B2Body.ApplyForce(new b2Vec2(AppHelper.NextRandomValue() % 40 / 15f, 0f), balloon.B2Body.WorldCenter);
			}

			Rope(balloon);
			ObjectHandlers handler = ObjectHandlers.GetSharedHandler();
			// An active shared handler freezes the balloon as static, overriding the type set
			// earlier.
			if (handler != null && handler.IsActive)
			{
				balloon.B2Body.SetFixedRotation(true);
				balloon.B2Body.SetType(b2BodyType.b2_staticBody);
			}
			else
			{
				balloon.B2Body.SetType(b2BodyType.b2_dynamicBody);
				balloon.B2Body.SetFixedRotation(false);
			}

			bool free = !balloon.Object.Held && !balloon.Object.Moving;
			// A free balloon near the top in the foreground becomes a sensor; nothing here turns
			// sensing back off.
			if (free && fg && balloon.GetLogicalPosition().Y < 50f)
			{
				for (b2Fixture fixture = balloon.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
				{
					fixture.IsSensor = true;
				}
			}

			// The draw index follows the rope end's elevation: 2 gives (2 + 5) × 200 + 10 = 1410.
			// A moving holder forces 400000.
			balloon.Presenter.Index = (int)(rope_end.Object.SurfaceElevation + 5f) * 200 + 10;
			balloon.Object.SurfaceElevation = rope_end.Object.SurfaceElevation;
			DHObject holding = rope_end.Object.Held_by;
			if (holding != null && holding.Moving)
			{
				balloon.Presenter.Index = 400000;
			}

			CCPoint p2 = rope_end.RoomView.ConvertPointFrom(rope_end.GetLogicalPosition(), rope_end.FindParentView());
			float dx = p2.X - balloon.GetLogicalPosition().X;
			float dy = p2.Y - balloon.GetLogicalPosition().Y;
			// This is the squared distance, compared against three times the stored value; beyond
			// that limit the balloon snaps to the rope end and stays static for this call.
			float distance = dx * dx + dy * dy;
			if (distance > balloon.Object.Value(ResourceStrings.ReadResourceString(18628)) * 3f)
			{
				AppHelper.InitLogging(ResourceStrings.ReadResourceString(23598));
				AppHelper.InitLogging(ResourceStrings.ReadResourceString(23654) + balloon.Object.Value(ResourceStrings.ReadResourceString(18628)).ToString() + ResourceStrings.ReadResourceString(23666) + distance.ToString());
				balloon.B2Body.SetType(b2BodyType.b2_staticBody);
				balloon.B2Body.SetTransform(rope_end.B2Body.Position, 0f);
				balloon.SetLogicalPosition(p2);
				return;
			}
			balloon.B2Body.SetType(b2BodyType.b2_dynamicBody);
		}

		/// <summary>
		/// Tones are skipped when the dial is held by a "police" object. "counting" rises on every
		/// other call, and only the eighth press plays "zzzz_empty".
		/// </summary>
		public static void Dial(ObjectView view)
		{
			ObjectView dial = view.RoomView.FindObjectViewByName(view.Object.String("dial"));
			dial.StopSound();
			view.RoomView.GetOrCreateEffect("police/policekeypad", false).FadeOut(0.2f);
			DHObject holder = dial.Object.Held_by;
			if (holder != null && holder.IsType("police"))
				return;
			List<string> tones = new List<string>();
			tones.Add(ResourceStrings.ReadResourceString(3910));
			tones.Add(ResourceStrings.ReadResourceString(11742));
			tones.Add(ResourceStrings.ReadResourceString(11760));
			tones.Add(ResourceStrings.ReadResourceString(23742));
			tones.Add(ResourceStrings.ReadResourceString(23748));
			string sound = ResourceStrings.ReadResourceString(23754) + tones[AppHelper.NextRandomValue() % tones.Count].ToString();
			view.RoomView.GetOrCreateEffect(sound, false).FadeOut(0.1f);
			var d = (int)dial.Object.Value("counting") + 1;
			dial.Object.ValueValue("counting", d);
			if (d == 8)
				view.RoomView.GetOrCreateEffect("zzzz_empty", true);
		}

		/// <summary>
		/// Only the first object on "top" is hidden and moved to (-1000, -1000); with no view
		/// found, a message is logged instead.
		/// </summary>
		public static void Printer_init(ObjectView view) 
		{
			if(view.Object.GetObjectsOn("top") is ObjectList top_objects && top_objects.Count > 0)
			{
				var sm = view.FindObjectView(top_objects[0] as DHObject);
				if (sm != null)
				{
					sm.SetIsHidden(true);
					sm.Object.Center = new CCPoint(-1000, -1000);
				}
				else
				{
					AppHelper.InitLogging("Printer without anything in it");
				}
			}
		}
	}
}
