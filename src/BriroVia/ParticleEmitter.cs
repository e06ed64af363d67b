/*
 * Emits particle views of a configured type into a child node, scales a background sound's volume
 * with how many are live, and stops itself once none remain. StartAtParticle sets the particle
 * type, rate, cap, spawn point and sound, and Start schedules UpdateParticles to run each frame.
 * Each update moves particles, recycles or removes those that leave the content bounds, and spawns
 * new ones. Hold and Resume keep the running state in Resumestate, so Resume restarts only what
 * Hold paused. Updates are skipped while the owning room view is not selected.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using App.Sync;
using Effects2;
using Rooms;


namespace BriroVia {
	class ParticleEmitter : ViewSprite {
		protected int max_particles;
		protected float rate;
		protected float rate_counter;
		protected List<ParticleView> particles;
		protected bool stop;
		protected string Sound;
		protected Type ParticleClass;
		protected int Resumestate;
		protected ObjectView parentObjectView;
		/// <summary>
		/// Every live particle is a child of this node, which the constructor offsets by minus half
		/// the content size.
		/// </summary>
		public readonly CCNode spriteBatchNode;

		public int Max_particles {
			get {
				return max_particles;
			}
			set {
				max_particles = value;
			}
		}

		public ObjectView ParentObjectView {
			get {
				return parentObjectView;
			}
			set {
				parentObjectView = value;
			}
		}

		CCPoint point;
		public CCPoint Point {
			get {
				return point;
			}
			private set {
				point = value;
			}
		}		

		public ParticleEmitter(CGRect frame) : base(frame) {
			ParentObjectView = null;
			Max_particles = 0;
			rate = 0;
			rate_counter = 0;
			stop = true;
			// -1 means no hold is pending, 0 means held while stopped, and 1 means held while
			// running.
			Resumestate = -1;

			spriteBatchNode = new CCNode();
			AttachContentNode(spriteBatchNode);

			spriteBatchNode.Position = new CCPoint(
				-GetContentBounds().Size.Width / 2,
				-GetContentBounds().Size.Height / 2
			);

			// opacity and alpha need to be specially cascaded with new particle system
			spriteBatchNode.IsOpacityCascaded = true;
			IsOpacityCascaded = true;

			particles = new List<ParticleView>();
		}

		void MPCinit() {
			
		}

		public void StartAtParticle(
			CCPoint start,
			Type particle,
			int max,
			float maxrate,
			string soundfile
		) {
			StartAtParticle(start, particle, max, maxrate, soundfile, null);
		}

		public void StartAtParticle(
			CCPoint start,
			Type particle,
			int max,
			float maxrate,
			string soundfile,
			ObjectView parent
		) {
			if (parent != null) {
				if (parent != parentObjectView) {
					parentObjectView = parent;
				}
			}
			ParticleClass = particle;
			rate = maxrate;
			rate_counter = 0;
			max_particles = max;
			// Each new particle is constructed at this point.
			Point = start;
			if (soundfile != null) {
				Sound = soundfile ?? "";
			}
		}

		public void Source(CCPoint newpoint) {
			CCPoint oldpoint = Point;
			if (oldpoint.Equals(newpoint)) {
				return;
			}
			Point = newpoint;
		}

		public void Stop() {
			if (stop) {
				return;
			}
			stop = true;
		}

		public void Start() {
			// While a hold is pending, Start only records that Resume should restart emission.
			if (Resumestate > -1) {
				Resumestate = 1;
				return;
			}
			if (stop == false) {
				return;
			}
			stop = false;
			rate_counter = 0;
			Schedule(UpdateParticles);
		}

		public void Hold() {
			if (Resumestate == -1) {
				// Only the first Hold records the state, because Stop has already run by the time
				// of a second Hold.
				Resumestate = (stop) ? 0 : 1;
			}
			Stop();
		}

		public void Resume() {
			if (Resumestate != 1) {
				Resumestate = -1;
				return;
			}
			Resumestate = -1;
			Start();
		}

		public bool Stopped() {
			return stop;
		}

		public void JumpFrames(int frames) {
			for (int i = 0; i < frames; i++) {
				// The timer argument is not read, so each call advances one frame and may spawn
				// particles.
				UpdateParticles(0);
			}
		}
			
		public void UpdateParticles(float timer) {
			if (parentObjectView == null && FindParentView() is ObjectView) {
				parentObjectView = (ObjectView)FindParentView();
			}

			if (parentObjectView != null) {
				PhysicsLayer roomView = parentObjectView.RoomView;
				bool selected = roomView != null && roomView.IsSelected;
				// If the room is not selected, the frame is skipped. The cached parent is dropped
				// unless the room's target slot is occupied, so it is looked up again on the next
				// frame.
				if (selected == false) {
					if (roomView == null || DeviceEnvironment.Options.IsSlotOccupied(roomView.Target) == false) {
						parentObjectView = null;
					}
					return;
				}
			}

			// move particles
			if (spriteBatchNode.Children != null) {
				foreach (ParticleView particle in spriteBatchNode.Children) {
					particle.Update();
					if (CGRect.ContainsPoint(GetContentBounds(), particle.Position)) {
						continue;
					}
					// A particle that has left the bounds is removed when the node is over the
					// cap, when emission is stopped, or when it is of an older type. Otherwise it
					// is reset and reused.
					if (spriteBatchNode.Children.Count > max_particles || stop || particle.GetType() != ParticleClass) {
						particles.Add(particle);
					} else {
						particle.Reset();
					}
				}
			}

			// remove particles
			foreach (ParticleView particle in particles) {
				particle.RemoveFromParent(true);
			}
			particles.Clear();

			rate_counter += rate;
			// Fractional rates carry over between frames. With a rate of 2.5, the counter goes
			// 2.5, 1.5, 0.5, -0.5, giving three spawns. On the next frame it goes 2.0, 1.0, 0.0,
			// giving two.
			while (rate_counter > 0) {
				if (spriteBatchNode.ChildrenCount < max_particles && stop == false) {
					ParticleView particle = (ParticleView)Activator.CreateInstance(ParticleClass, Point, this);
					spriteBatchNode.AddChild(particle, 0);
					particle.Reset();
				}
				rate_counter--;
			}

			ObjectView objectView = null;
			ViewSprite node = this;
			while (node != null) {
				if (node is ObjectView) {
					objectView = (ObjectView)node;
					break;
				}
				node = node.FindParentView();
			}

			// Once stopped emission has drained every particle, updates are unscheduled and the
			// sound is stopped.
			if (spriteBatchNode.ChildrenCount == 0) {
				Unschedule(UpdateParticles);
				if (objectView != null && objectView.BackgroundSound != null) {
					objectView.StopBackgroundSound();
				}
				return;
			}

			if (objectView == null || Sound == null) {
				return;
			}
			if (objectView.BackgroundSound == null) {
				objectView.PlayBackgroundSound(Sound);
			}
			objectView.BackgroundSound.Play();
			// Volume is the fraction of the cap in use. For example, 30 of 60 particles gives 0.5.
			float level = (float)spriteBatchNode.ChildrenCount / (float)max_particles;
			if (level != objectView.BackgroundSound.GetVolume()) {
				objectView.BackgroundSound.SetVolume(level);
			}
		}

		void RemoveFromSuperview () {
			// Unscheduling first stops updates from running on a detached emitter.
			Unschedule(UpdateParticles);
			base.RemoveFromSuperview ();
		}

		public PhysicsLayer RoomView() {
			ViewSprite node = this;
			while (node != null) {
				if (node is PhysicsLayer) {
					return (PhysicsLayer)node;
				}
				node = node.FindParentView();
			}
			return null;
		}

		public void Freeze() {
			Hold();
			// Unlike Stop, this halts updates at once instead of letting the particles drain.
			Unschedule(UpdateParticles);
		}

		~ParticleEmitter() {
			UnscheduleAll();
		}
	}
}
