/*
 * Shows one DHObject as a sprite in a room scene and keeps the sprite's frame, rotation, anchor
 * and touch handling in step with the object's data. The constructor sizes the view from the
 * object, builds its item key and decides whether it takes touches. Callers then drive it through
 * methods such as SwingToPoint, which turns a hinged object toward a touch and writes the angles
 * back into the object, and DoCocosDoorTransform, which anchors and skews door views by door type.
 * The AnchorPoint setter offsets the content and overlay sprites, and MuteLevel rescales the
 * background sound's volume.
 */
using System;
using Android.Graphics;
using Box2D.Dynamics;
using Android.Content;
using System.Numerics;
using System.Runtime.CompilerServices;
using CocosSharp;
using Effects2;
using AudioPlayback;
using Audio;
using Actions;
using Rooms;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
	using ExtensionMethods;
	using Storage;

	partial class ObjectView : ViewSprite
	{
		public DHObject Object;
		private AudioPlayer sound;
		private AudioPlayer finishingSound;
		/// <summary>
		/// Fraction of the background sound's volume that is held back; MuteLevel divides the old
		/// fraction out before applying a new one.
		/// </summary>
		private float muteLevel;
		private bool Drawn_once;
		private bool Anims_initialised;
		private CCSprite Clothing;
		private bool disposed;
		private string CurrentImage;
		private string CurrentOverlayImage;
		private string SoundFile;
		private bool[] TransparencyData;
		private int ObjectSyncVal;
		private bool localDragging;
		private bool localTouch;
		private DHObject myObject;
		private SoundEffect2 backgroundSoundTrack;
		private string BackgroundSoundFile;
		private ConfigData interactingAction;
		protected ObjectView _interactingWith;
		private bool fetcherMode;
		private CCPoint fetcherPoint;
		private float fetcherScale;
		private ObjectView ghostView;
		private ObjectView ghostOfView;
		private bool animating;
		private bool awaitingPlacing;
		private bool interactionsDisabled;
		private bool interactingFrameLock;
		private b2Body box2DBody;
		private bool animationsDisabled;
		private PropertyBag wearing;
		private CCSprite overlaySprite;

		public bool MPClocalDrag
{
get { return localDragging; } set { localDragging = value; } }
		public bool MPCisLocalTouch { get { return localTouch; } set { localTouch = value; } }

		public DHObject GetObject()
		{
			return Object;
		}

		public DHObject MyObject
		{
			get { return myObject; }
			private set { myObject = value; }
		}
		/// <summary>
		/// Walks up the parent views from this one and returns the first PhysicsLayer found, or
		/// null if the chain ends without one.
		/// </summary>
		public PhysicsLayer RoomView
		{
			get
			{
				ViewSprite p = this;
				while (p != null)
				{
if (p is PhysicsLayer)
			return((PhysicsLayer)p);
		p = p.FindParentView();
}
return(null);
			}
		}

		public override CCPoint AnchorPoint
		{
			set
			{
				CCPoint p;
				// Offset of the anchor from the centre, scaled by the content size; for anchor (0,
				// 0) with bounds 100 by 50 this gives (50, 25).
				p = new CCPoint((0.5f - value.X) * GetContentBounds().size.Width, (0.5f - value.Y) * GetContentBounds().size.Height);
				if(GetContentTarget() != null)
{
			GetContentTarget().Position = p;
}
				if(Overlaysprite != null)
{
			Overlaysprite.Position = p;
}
				base.AnchorPoint = value;
			}
		}

		public SoundEffect2 BackgroundSound
		{
			get { return backgroundSoundTrack; }
			private set { backgroundSoundTrack = value; }
		}

		public float MuteLevel
		{
			get { return muteLevel; }
			set
			{
				float volume;
				if (BackgroundSound != null)
				{
					volume = BackgroundSound.GetVolume();
					// Restores the unmuted volume by dividing out the old factor, then scales by
					// the new one: volume 0.4 at mute 0.5 becomes 0.8, and at a new mute of 0.75
					// it is set to 0.2. Skipping the division when muteLevel is 1 avoids dividing
					// by zero.
					if (volume > 0 && muteLevel < 1)
						volume /= 1f - muteLevel;
					muteLevel = value;
					volume *= 1f - muteLevel;
					BackgroundSound.SetVolume(volume);
				}
			}
		}

		public ConfigData InteractingWithAction
		{
			get { return interactingAction; }
			set { interactingAction = value; }
		}

		public ObjectView InteractingWith
		{
			get { return _interactingWith; }
			// Assigning goes through InteractingWithInteraction with no action, so it isn't a
			// plain field store.
			set { InteractingWithInteraction(value, null); }
		}

		public bool ForFetcher
		{
			get { return fetcherMode; }
			private set { fetcherMode = value; }
		}

		public CCPoint FetcherPoint
		{
			get { return fetcherPoint; }
			set { fetcherPoint = value; }
		}

		public float FetcherScale
		{
			get { return fetcherScale; }
			set { fetcherScale = value; }
		}

		public ObjectView Ghost
		{
			get { return ghostView; }
			set { ghostView = value; }
		}

		public ObjectView GhostOf
		{
			get { return ghostOfView; }
			set { ghostOfView = value; }
		}

		public bool Animating
		{
			get { return animating; }
			set { animating = value; }
		}

		public bool AwaitingPlacing
		{
			get { return awaitingPlacing; }
			set { awaitingPlacing = value; }
		}

		public bool InteractionsDisabled
		{
			get { return interactionsDisabled; }
			set { interactionsDisabled = value; }
		}

		public bool InteractingWithFrameLock
		{
			get { return interactingFrameLock; }
			set { interactingFrameLock = value; }
		}

		public b2Body B2Body
		{
			get { return box2DBody; }
			set { box2DBody = value; }
		}

		public bool AnimationsDisabled
		{
			get { return animationsDisabled; }
			set { animationsDisabled = value; }
		}

		public PropertyBag TryWearing
		{
			get { return wearing; }
			private set { wearing = value; }
		}

		public CCSprite Overlaysprite
		{
			get { return overlaySprite; }
			private set { overlaySprite = value; }
		}

		public ObjectView(DHObject ob) : this(ob, false, null)
		{
		}

		public ObjectView(DHObject ob, bool fetcher) : this(ob, fetcher, null)
		{
		}

		/// <summary>
		/// The fetcher flag both skips setting an item key and blocks input on the view.
		/// </summary>
		public ObjectView(DHObject ob, bool fetcher, string uuidsuffix)
		{
			CGRect r1 = CGRect.Make(0f, 0f, ob.Width, ob.Height);
			SetFrameRect(r1);
			if(!fetcher)
			{
				// With a suffix, the key is the object's Uuid followed by "'*'" and the suffix, so
				// several views of one object get distinct keys.
				if(uuidsuffix == null)
					SetItemKey(ob.Uuid);
				else
					SetItemKey(ob.Uuid + "'*'" + uuidsuffix);
			}
			// A "template" suffix marks a view whose animations are turned off.
			if(uuidsuffix.IsEqualToString("template"))
			{
				AnimationsDisabled = true;
			}
			B2Body = null;
			CurrentImage = null;
			GhostOf = null;
			Ghost = null;
			Object = ob;
			Drawn_once = false;
			Anims_initialised = false;
			ForFetcher = fetcher;
			SetIsInputBlocked(fetcher);
			ObjectSyncVal = ob.ObjectSyncVal;
			SetRotationAngle(ob.Rotation);
			UpdateImage();
			// Touch stays on only when the object is movable, is a door, has a parents_place, has
			// a wildcardinteract value, has one further string value, or has a sound file;
			// otherwise it is turned off.
			if(!(Object.Movable || Object.door || Object.String("parents_place") != null || Object.StringValue("wildcardinteract") != null || Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5868)) != null || Object.SoundFile != null))
			{
						SetTouchEnabled(false);
			}
			TransparencyData = null;
			TryWearing = new PropertyBag();
			SoundFile = Object.SoundFile.Copy();
			MPCisLocalTouch = true;
		}
		/// <summary>
		/// Rotates the view about a hinge at the middle of the object's bottom edge so it points
		/// toward the touch, and records the angle and a clamped step in the object's number
		/// values.
		/// </summary>
		public void SwingToPoint(CCPoint touch)
		{
CCPoint hinge;
double deltaa,curra, angle, previous, RotationAngleSnapRadius=0.12;
			hinge = new CCPoint(CGRect.GetMidX(Object.Rect), CGRect.GetMinY(Object.Rect));
			deltaa = touch.X-hinge.X;
			curra = touch.Y-hinge.Y;
			// Avoids dividing by zero when the touch is level with the hinge.
			if (curra == 0)
				curra = 0.00001;
			// For a touch 10 right and 10 above the hinge, atan(1) is pi/4, so the angle is -pi/4
			// plus the stored offset value.
			angle = -Math.Atan(deltaa / curra) + Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10994));
			// Atan only covers half a turn; adding pi handles touches below the hinge.
			if (curra < 0)
				angle += Math.PI;
			previous = Object.NumberValue("angle");
			Object.NumberValue("angle", angle);
			// The change since the last call is clamped to plus or minus 0.12 radians before it is
			// stored as additionalAngle.
			deltaa = (angle-previous);
			if (deltaa > RotationAngleSnapRadius)
				deltaa = RotationAngleSnapRadius;
			else
				if (deltaa < -RotationAngleSnapRadius)
					deltaa = -RotationAngleSnapRadius;
			Object.NumberValue("additionalAngle", deltaa);
			// The angle is kept in radians in the object but the view rotation takes degrees.
			SetRotationAngle((float)(angle * 180 / Math.PI));
			SetLogicalPosition(new CCPoint(Object.Center.X, Object.Center.Y-(CGRect.GetHeight(Object.Rect)/2)));
		}


		/// <summary>
		/// Sets the anchor, position and skew of a door view from its door type and open state; a
		/// skew of 0 for a closed door undoes any earlier open skew.
		/// </summary>
		public void DoCocosDoorTransform()
		{
			float tt;
			AnchorPoint = new CCPoint(0f, 0f);
			tt = (float)Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(40920));
			// A stored angle of zero falls back to 120.
			if (tt == 0)
				tt = 120;
			if(Object.StringValue("door").IsEqualToString("sweepingdoor"))
			{
				AnchorPoint = new CCPoint(0.5f, 0f);
				SetLogicalPosition(new CCPoint(Object.Center.X, Object.Center.Y-(Object.Height/2f)));
				// A sweeping door doesn't skew; when open it moves the camera centre instead.
				if(Object.Open)
					Camera.CenterInWorldspace = new CCPoint3(0f, -1f, 1f);
				return;
			}
			// This door type hinges on the right edge and skews the opposite way to the default
			// door.
			if(Object.StringValue("door").IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(13366)))
			{
				AnchorPoint = new CCPoint(1f, 0.5f);
				SetLogicalPosition(new CCPoint(Object.Center.X+(Object.Width/2f), Object.Center.Y));
				if(Object.Open)
					SetSkewXAngle(-tt);
				else
					SetSkewXAngle(0);
				return;
			}
			if(Object.StringValue("door").IsEqualToString("horizontal"))
			{
				AnchorPoint = new CCPoint(0.5f, 1f);
				SetLogicalPosition(new CCPoint(Object.Center.X, Object.Center.Y+(Object.Height/2f)));
				if(Object.Open)
					SetSkewYAngle(tt);
				else
					SetSkewYAngle(0);
				return;
			}
			// Any other door type hinges on its left edge.
			AnchorPoint = new CCPoint(0f, 0.5f);
			SetLogicalPosition(new CCPoint(Object.Center.X-(Object.Width/2f), Object.Center.Y));
			if(!Object.Open)
			{
				SetSkewXAngle(0);
				return;
			}
			SetSkewXAngle(tt);
		}
		public void PlayDropSound()
		{
			if(Object.StringValue("dropSoundFile") != null)
			{
// Nothing plays unless the object names a drop sound file.
RoomView.GetOrCreateEffect(Object.StringValue("dropSoundFile"), false);
}
		}

		public void PutDown()
		{
			PutDownAtMinZ(0f);
		}
	}
}
