// Stand-in for CocosSharp 1.6: the scheduler (timers with interval, repeat and delay per target), which also steps the action manager once per frame.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public interface ICCUpdatable
    {
        void Update(float dt);
    }

    public class CCScheduler
    {
        internal const uint RepeatForever = uint.MaxValue - 1;

        private static CCScheduler shared;

        private readonly object sync = new object();
        private readonly Dictionary<ICCUpdatable, Entry> entries = new Dictionary<ICCUpdatable, Entry>(ReferenceEqualityComparer.Instance);
        private readonly List<Entry> order = new List<Entry>();

        internal CCScheduler()
        {
            ActionManager = new CCActionManager();
        }

        // The scheduler of the current application (a new application brings a new one).
        internal static CCScheduler Shared
        {
            get
            {
                if (shared == null)
                {
                    shared = new CCScheduler();
                }

                return shared;
            }
            set
            {
                shared = value;
            }
        }

        internal CCActionManager ActionManager { get; private set; }

        private bool ownedByApplication;

        // The first application adopts the scheduler nodes may already have used; later ones get a fresh one.
        internal static CCScheduler ClaimForApplication()
        {
            CCScheduler scheduler = Shared;
            if (scheduler.ownedByApplication)
            {
                scheduler = new CCScheduler();
                Shared = scheduler;
            }

            scheduler.ownedByApplication = true;
            return scheduler;
        }

        // Calls selector after delay, then every interval, repeat more times (RepeatForever: until unscheduled). Scheduling a selector
        // already scheduled for the target only changes its interval. A new target starts paused when paused is true.
        public void Schedule(Action<float> selector, ICCUpdatable target, float interval, uint repeat, float delay, bool paused)
        {
            if (selector == null || target == null)
            {
                throw new ArgumentNullException(selector == null ? "selector" : "target");
            }

            lock (sync)
            {
                Entry entry;
                if (!entries.TryGetValue(target, out entry))
                {
                    entry = new Entry(target, paused);
                    entries.Add(target, entry);
                    order.Add(entry);
                }

                foreach (Timer existing in entry.Timers)
                {
                    if (!existing.Removed && existing.Selector == selector)
                    {
                        existing.Interval = interval;
                        return;
                    }
                }

                entry.Timers.Add(new Timer(this, target, selector, interval, repeat, delay));
            }
        }

        // Removes every timer of the target.
        public void Unschedule(ICCUpdatable target)
        {
            if (target == null)
            {
                return;
            }

            lock (sync)
            {
                Entry entry;
                if (entries.TryGetValue(target, out entry))
                {
                    foreach (Timer timer in entry.Timers)
                    {
                        timer.Removed = true;
                    }

                    entry.Timers.Clear();
                    RemoveEntry(entry);
                }
            }
        }

        // Removes one selector of the target; selectors compare as delegates (same target object and method).
        internal void Unschedule(Action<float> selector, ICCUpdatable target)
        {
            if (selector == null || target == null)
            {
                return;
            }

            lock (sync)
            {
                Entry entry;
                if (!entries.TryGetValue(target, out entry))
                {
                    return;
                }

                for (int i = 0; i < entry.Timers.Count; i++)
                {
                    if (entry.Timers[i].Selector == selector)
                    {
                        entry.Timers[i].Removed = true;
                        entry.Timers.RemoveAt(i);
                        break;
                    }
                }

                if (entry.Timers.Count == 0)
                {
                    RemoveEntry(entry);
                }
            }
        }

        internal void PauseTarget(ICCUpdatable target)
        {
            SetPaused(target, true);
        }

        internal void ResumeTarget(ICCUpdatable target)
        {
            SetPaused(target, false);
        }

        // One frame: the actions first, then the timers of every target that is not paused.
        internal void Update(float dt)
        {
            ActionManager.Update(dt);

            Entry[] snapshot;
            lock (sync)
            {
                snapshot = order.ToArray();
            }

            foreach (Entry entry in snapshot)
            {
                Timer[] timers;
                lock (sync)
                {
                    if (entry.Removed || entry.Paused)
                    {
                        continue;
                    }

                    timers = entry.Timers.ToArray();
                }

                foreach (Timer timer in timers)
                {
                    if (timer.Removed || entry.Paused)
                    {
                        continue;
                    }

                    timer.Update(dt);
                }
            }
        }

        private void SetPaused(ICCUpdatable target, bool paused)
        {
            if (target == null)
            {
                return;
            }

            lock (sync)
            {
                Entry entry;
                if (entries.TryGetValue(target, out entry))
                {
                    entry.Paused = paused;
                }
            }
        }

        private void RemoveEntry(Entry entry)
        {
            entry.Removed = true;
            entries.Remove(entry.Target);
            order.Remove(entry);
        }

        private sealed class Entry
        {
            internal Entry(ICCUpdatable target, bool paused)
            {
                Target = target;
                Paused = paused;
                Timers = new List<Timer>();
            }

            internal ICCUpdatable Target { get; private set; }

            internal List<Timer> Timers { get; private set; }

            internal bool Paused { get; set; }

            internal bool Removed { get; set; }
        }

        private sealed class Timer
        {
            private readonly CCScheduler scheduler;
            private readonly ICCUpdatable target;
            private readonly uint repeat;
            private readonly float delay;
            private readonly bool runForever;
            private bool useDelay;
            private float elapsed = -1f;
            private uint timesExecuted;

            internal Timer(CCScheduler scheduler, ICCUpdatable target, Action<float> selector, float interval, uint repeat, float delay)
            {
                this.scheduler = scheduler;
                this.target = target;
                Selector = selector;
                Interval = interval;
                this.repeat = repeat;
                this.delay = delay;
                useDelay = delay > 0f;
                runForever = repeat == RepeatForever;
            }

            internal Action<float> Selector { get; private set; }

            internal float Interval { get; set; }

            internal bool Removed { get; set; }

            // As cocos2d: the first frame after scheduling only starts the clock; the selector receives the time since its last call.
            internal void Update(float dt)
            {
                if (elapsed == -1f)
                {
                    elapsed = 0f;
                    timesExecuted = 0;
                    return;
                }

                elapsed += dt;
                if (runForever && !useDelay)
                {
                    if (elapsed >= Interval)
                    {
                        float passed = elapsed;
                        elapsed = 0f;
                        Selector(passed);
                    }

                    return;
                }

                if (useDelay)
                {
                    if (elapsed >= delay)
                    {
                        float passed = elapsed;
                        elapsed -= delay;
                        timesExecuted++;
                        useDelay = false;
                        Fire(passed);
                    }
                }
                else if (elapsed >= Interval)
                {
                    float passed = elapsed;
                    elapsed = 0f;
                    timesExecuted++;
                    Fire(passed);
                }
            }

            private void Fire(float passed)
            {
                bool finished = !runForever && timesExecuted > repeat;
                if (finished)
                {
                    scheduler.Unschedule(Selector, target);
                }

                Selector(passed);
            }
        }
    }
}
