using System;
using System.Collections.Generic;
using Actions;
using AppUtilities;
using BriroVia;
using Effects2;
using Gameplay;
using Microsoft.AppCenter.Crashes;
using Rooms;

namespace Timing
{
    // The frame clock. HomeLayer.UpdateRefresh hands it every engine frame (Tick); it keeps the
    // frame's length for the per-frame code (GetDeltaTime: seconds, the code's nominal frame is
    // 0.02 s), runs the per-object animators (the objects' animator_method, an Animations method
    // found by name) and the continuous interactions, then steps the rooms' physics and their
    // repeating interactions.
    internal class GameClock
    {
        // Longest frame passed on: after a stall the world moves at most this much at once.
        private const double MaxDeltaTime = 0.1;

        private sealed class AnimatorEntry
        {
            public ObjectView View;
            public string MethodName;
            public bool Removed;
        }

        private sealed class InteractionEntry
        {
            public ObjectView View;
            public ConfigData Interaction;
            public bool Removed;
        }

        private static GameClock instance;

        private readonly List<AnimatorEntry> animators = new List<AnimatorEntry>();
        private readonly Dictionary<ObjectView, AnimatorEntry> animatorByView = new Dictionary<ObjectView, AnimatorEntry>();
        private readonly List<InteractionEntry> interactions = new List<InteractionEntry>();
        private double deltaTime = 1.0 / 60.0;

        private bool suspended;

        private GameClock()
        {
        }

        public static GameClock GetInstance()
        {
            if (instance == null)
            {
                instance = new GameClock();
            }
            return instance;
        }

        // Length of the current frame in seconds (the engine's frame time, at most MaxDeltaTime).
        public static double GetDeltaTime()
        {
            return GetInstance().deltaTime;
        }

        // The animation method Animations.Xxx(ObjectView) named by the house data, or null.
        public static Action<ObjectView> GetAnimationByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return Animations.GetAction(name);
        }

        // True between EndDrop (the room views were released) and EndDrag (a room is placed again).
        public bool IsSuspended
        {
            get { return suspended; }
        }

        // Runs the named animator on the view once per frame from now on (one animator per view).
        public void RunAnimator(ObjectView view, string methodName)
        {
            if (view == null || string.IsNullOrEmpty(methodName))
            {
                return;
            }
            AnimatorEntry entry;
            if (animatorByView.TryGetValue(view, out entry))
            {
                entry.MethodName = methodName;
                return;
            }
            entry = new AnimatorEntry();
            entry.View = view;
            entry.MethodName = methodName;
            animators.Add(entry);
            animatorByView[view] = entry;
        }

        // Checks the view's continuous interaction against the objects it overlaps every frame.
        public void PingInteraction(ObjectView view, ConfigData interaction)
        {
            if (view == null || interaction == null || interaction.GetName() == null)
            {
                return;
            }
            foreach (InteractionEntry existing in interactions)
            {
                if (existing.View == view && existing.Interaction == interaction)
                {
                    return;
                }
            }
            InteractionEntry entry = new InteractionEntry();
            entry.View = view;
            entry.Interaction = interaction;
            interactions.Add(entry);
        }

        // Forgets the per-frame work of the view and of the views inside it.
        public void Detach(ObjectView view)
        {
            if (view == null)
            {
                return;
            }
            for (int i = animators.Count - 1; i >= 0; i--)
            {
                AnimatorEntry entry = animators[i];
                if (IsWithin(entry.View, view))
                {
                    RemoveAnimatorAt(i);
                }
            }
            for (int i = interactions.Count - 1; i >= 0; i--)
            {
                InteractionEntry entry = interactions[i];
                if (IsWithin(entry.View, view))
                {
                    entry.Removed = true;
                    interactions.RemoveAt(i);
                }
            }
        }

        // Drops the work of views that were destroyed or are no longer in a room.
        public void Refresh()
        {
            for (int i = animators.Count - 1; i >= 0; i--)
            {
                if (IsGone(animators[i].View))
                {
                    RemoveAnimatorAt(i);
                }
            }
            for (int i = interactions.Count - 1; i >= 0; i--)
            {
                if (IsGone(interactions[i].View))
                {
                    interactions[i].Removed = true;
                    interactions.RemoveAt(i);
                }
            }
        }

        // A new scene starts: forget everything and run again.
        public void Reset()
        {
            ClearAll();
            suspended = false;
            deltaTime = 1.0 / 60.0;
        }

        // The room views were released (the app goes to the background): forget their work and pause.
        public void EndDrop()
        {
            ClearAll();
            suspended = true;
        }

        // A room is placed again: run again.
        public void EndDrag()
        {
            suspended = false;
        }

        // One engine frame of dt seconds; rooms are the room views (PhysicsLayer) shown by the layer.
        public void Tick(HomeLayer rooms, float dt)
        {
            deltaTime = dt > MaxDeltaTime ? MaxDeltaTime : (dt < 0f ? 0.0 : dt);
            if (suspended)
            {
                return;
            }

            foreach (AnimatorEntry entry in animators.ToArray())
            {
                if (!entry.Removed)
                {
                    RunAnimatorOnce(entry);
                }
            }

            foreach (InteractionEntry entry in interactions.ToArray())
            {
                if (!entry.Removed)
                {
                    RunInteractionOnce(entry);
                }
            }

            if (rooms == null)
            {
                return;
            }
            foreach (ViewSprite child in new List<ViewSprite>(rooms.GetSubviews()))
            {
                PhysicsLayer room = child as PhysicsLayer;
                if (room == null || !room.IsSuspended || room.FindParentView() != rooms)
                {
                    continue;
                }
                room.StepPhysics();
                room.ProcessInteractions();
            }
        }

        private void RunAnimatorOnce(AnimatorEntry entry)
        {
            ObjectView view = entry.View;
            if (view.Object == null || view.Object.Destroyed)
            {
                RemoveAnimator(entry);
                return;
            }
            if (view.RoomView == null || view.AnimationsDisabled || !view.RoomView.IsSuspended)
            {
                return;
            }
            Action<ObjectView> animator = GetAnimationByName(entry.MethodName);
            if (animator == null)
            {
                AppHelper.InitLogging("GameClock: no animator " + entry.MethodName + " for " + view.Object.Name);
                RemoveAnimator(entry);
                return;
            }
            try
            {
                animator(view);
            }
            catch (Exception e)
            {
                // A failing animator would fail every frame: report it once and stop it.
                RemoveAnimator(entry);
                Crashes.TrackError(e, new Dictionary<string, string>() { { "Animator", entry.MethodName } });
            }
        }

        private void RunInteractionOnce(InteractionEntry entry)
        {
            ObjectView owner = entry.View;
            if (owner.Object == null || owner.Object.Destroyed)
            {
                entry.Removed = true;
                interactions.Remove(entry);
                return;
            }
            PhysicsLayer room = owner.RoomView;
            if (room == null || owner.Object.Hidden || owner.InteractionsDisabled)
            {
                return;
            }
            Func<ObjectView, ObjectView, bool> method = FindInteraction(entry.Interaction.GetName());
            if (method == null)
            {
                entry.Removed = true;
                interactions.Remove(entry);
                return;
            }
            ConfigData interaction = entry.Interaction;
            foreach (ObjectView partner in new List<ObjectView>(room.GetInteractionViews()))
            {
                if (partner == owner || partner.Object == null || partner.Object.Hidden || partner.Object.Destroyed)
                {
                    continue;
                }
                if (IsWithin(partner, owner) || IsWithin(owner, partner))
                {
                    continue;
                }
                if (interaction.GetLabel() != null && !partner.Object.IsType(interaction.GetLabel()))
                {
                    continue;
                }
                if (interaction.GetTag() != null && interaction.GetTag() != partner.Object.Name)
                {
                    continue;
                }
                if (!owner.IntersectsWith(partner))
                {
                    continue;
                }
                // Same order as ObjectView.DoInteractions: the partner first, the interaction's owner second.
                bool handled;
                try
                {
                    handled = method(partner, owner);
                }
                catch (Exception e)
                {
                    entry.Removed = true;
                    interactions.Remove(entry);
                    Crashes.TrackError(e, new Dictionary<string, string>() { { "Interaction", interaction.GetName() } });
                    return;
                }
                if (handled || entry.Removed)
                {
                    return;
                }
            }
        }

        private static Func<ObjectView, ObjectView, bool> FindInteraction(string name)
        {
            Func<ObjectView, ObjectView, bool> method;
            if (Interactions.DelegateCache.TryGetValue(name, out method))
            {
                return method;
            }
            System.Reflection.MethodInfo info = typeof(Interactions).GetMethod(name.Substring(0, 1).ToUpper() + name.Substring(1), new Type[] { typeof(ObjectView), typeof(ObjectView) });
            if (info != null && info.ReturnType == typeof(bool))
            {
                method = (Func<ObjectView, ObjectView, bool>)Delegate.CreateDelegate(typeof(Func<ObjectView, ObjectView, bool>), info);
            }
            Interactions.DelegateCache[name] = method;
            return method;
        }

        private static bool IsWithin(ViewSprite view, ViewSprite ancestor)
        {
            for (ViewSprite v = view; v != null; v = v.FindParentView())
            {
                if (v == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsGone(ObjectView view)
        {
            return view.Object == null || view.Object.Destroyed || view.RoomView == null;
        }

        private void RemoveAnimator(AnimatorEntry entry)
        {
            int index = animators.IndexOf(entry);
            if (index >= 0)
            {
                RemoveAnimatorAt(index);
            }
        }

        private void RemoveAnimatorAt(int index)
        {
            AnimatorEntry entry = animators[index];
            entry.Removed = true;
            animators.RemoveAt(index);
            AnimatorEntry current;
            if (animatorByView.TryGetValue(entry.View, out current) && current == entry)
            {
                animatorByView.Remove(entry.View);
            }
        }

        private void ClearAll()
        {
            foreach (AnimatorEntry entry in animators)
            {
                entry.Removed = true;
            }
            foreach (InteractionEntry entry in interactions)
            {
                entry.Removed = true;
            }
            animators.Clear();
            animatorByView.Clear();
            interactions.Clear();
        }
    }
}
