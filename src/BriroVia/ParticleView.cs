/*
 * Animates a sprite as a drifting particle. The constructor sets a random transparency and calls
 * Reset. Reset places the particle at its emitter's point, or at the start point when there is no
 * emitter, picks a velocity and takes one Update step. Each Update damps the horizontal speed,
 * adds to the vertical speed and moves the sprite by both. Reset and Update are virtual and called
 * from the constructor and from Reset, so subclass overrides run even during base construction.
 */
using CocosSharp;
using System;
using App.Sync;
using AppUtilities;
using Game.Sprites;


namespace BriroVia {
	class ParticleView : ShearSprite
	{
		protected float vector_x;
		protected float vector_y;
		protected CCPoint start;
		protected ParticleEmitter emitter;

		public float Vector_x {
			get {
				return vector_x;
			}
			set {
				vector_x = value;
			}
		}

		public float Vector_y {
			get {
				return vector_y;
			}
			set {
				vector_y = value;
			}
		}		

		public ParticleEmitter Emitter {
			get {
				return emitter;
			}
			set {
				emitter = value;
			}
		}

		/// <summary>
		/// Input is clamped to 0..1 and stored as a byte, so precision is lost: 0.5 becomes Opacity
		/// 127 and reads back as about 0.498.
		/// </summary>
		public float Alpha {
			set {
				if (value > 1D) {
					value = 1;
				} else if (value < 0) {
					value = 0;
				}
				Opacity = (byte)(value * 255);
			}

			get {
				return Opacity / 255f;
			}
		}

		public int ZPosition {
			get {
				return ZOrder;
			}
			set {
				ZOrder = value;
			}
		}

		/// <summary>
		/// Only the size is kept; the origin is dropped, and the getter always reports (0, 0).
		/// </summary>
		public CGRect Bounds {
			set {
				// We are considering Frame as Bounds
				ContentSize = new CCSize(value.Size.Width, value.Size.Height);
			}

			get {
				return new CGRect(0, 0, ContentSize.Width, ContentSize.Height);
			}
		}

		public object Contents {
			set {
				var view = value;

				var sprite = (CCSprite)view;
				SpriteFrame = sprite.SpriteFrame;
			}

			get {
				return this;
			}
		}

		public CCNode Superlayer {
			get {
				return Parent;
			}
		}

		public ParticleView(CCPoint point, ParticleEmitter parent, string file) : base(file, null) {
			start = point;
			Emitter = parent;
			// With a non-negative random value this gives 0.2 to 1.1875, and Alpha clamps the
			// upper part to 1.
			Alpha = (float)(AppHelper.NextRandomValue() % 80) / 80 + 0.2f;
			IsAntialiased = true;
			FlipY = true;

			// opacity and alpha need to be specially cascaded with new particle system
			IsOpacityCascaded = true;

			Reset();
		}

		public ParticleView(CCPoint point, ParticleEmitter parent) : this(point, parent, "FADE32") {
		}

		public virtual void Reset() {
			Position = start;
			if (emitter != null) {
				Position = emitter.Point;
			}

			Vector_x = AppHelper.NextRandomValue() % 30/2 + 10;
			Vector_y = AppHelper.NextRandomValue() % 4 + 4;

			if (DeviceEnvironment.GetOne() > 0) {
				Bounds = new CGRect(0, 0, 15, 15);
			}
			Update();
		}

		public virtual void Update() {
			// Damping by 0.9 per step: a horizontal speed of 20 becomes 18, then 16.2.
			vector_x = vector_x * 0.9f;
			vector_y += 1 + (AppHelper.NextRandomValue() % 4) / 8;
			Bounds = new CGRect(0, 0, (float)Math.Abs(vector_y) + 4, (float)Math.Abs(vector_y) + 4);
			Position = new CCPoint(Position.X+vector_x, Position.Y+vector_y);
		}
	}
}
