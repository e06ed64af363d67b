// Stand-in for CocosSharp 1.6: the action manager, stepped by the scheduler each frame; a target's actions pause while its node is not running.
using System.Collections.Generic;

namespace CocosSharp
{
    internal sealed class CCActionManager
    {
        private readonly object sync = new object();
        private readonly Dictionary<CCNode, Element> targets = new Dictionary<CCNode, Element>(ReferenceEqualityComparer.Instance);
        private readonly List<Element> order = new List<Element>();

        internal CCActionState AddAction(CCAction action, CCNode target, bool paused)
        {
            CCActionState state = action.StartAction(target);
            if (state == null)
            {
                return null;
            }

            lock (sync)
            {
                Element element;
                if (!targets.TryGetValue(target, out element))
                {
                    element = new Element(target, paused);
                    targets.Add(target, element);
                    order.Add(element);
                }

                element.States.Add(state);
            }

            return state;
        }

        internal void RemoveAction(CCActionState state)
        {
            if (state == null || state.OriginalTarget == null)
            {
                return;
            }

            lock (sync)
            {
                Element element;
                if (targets.TryGetValue(state.OriginalTarget, out element))
                {
                    element.States.Remove(state);
                    RemoveIfEmpty(element);
                }
            }
        }

        internal void RemoveAllActionsFromTarget(CCNode target)
        {
            if (target == null)
            {
                return;
            }

            lock (sync)
            {
                Element element;
                if (targets.TryGetValue(target, out element))
                {
                    element.States.Clear();
                    RemoveIfEmpty(element);
                }
            }
        }

        internal void PauseTarget(CCNode target)
        {
            SetPaused(target, true);
        }

        internal void ResumeTarget(CCNode target)
        {
            SetPaused(target, false);
        }

        internal void Update(float dt)
        {
            Element[] elements;
            lock (sync)
            {
                elements = order.ToArray();
            }

            foreach (Element element in elements)
            {
                CCActionState[] states;
                lock (sync)
                {
                    if (element.Removed || element.Paused)
                    {
                        continue;
                    }

                    states = element.States.ToArray();
                }

                foreach (CCActionState state in states)
                {
                    lock (sync)
                    {
                        if (element.Removed || element.Paused || !element.States.Contains(state))
                        {
                            continue;
                        }
                    }

                    state.Step(dt);
                    if (!state.IsDone)
                    {
                        continue;
                    }

                    bool removed;
                    lock (sync)
                    {
                        removed = element.States.Remove(state);
                        RemoveIfEmpty(element);
                    }

                    if (removed)
                    {
                        state.Stop();
                    }
                }
            }
        }

        private void SetPaused(CCNode target, bool paused)
        {
            lock (sync)
            {
                Element element;
                if (targets.TryGetValue(target, out element))
                {
                    element.Paused = paused;
                }
            }
        }

        private void RemoveIfEmpty(Element element)
        {
            if (element.States.Count == 0 && !element.Removed)
            {
                element.Removed = true;
                targets.Remove(element.Target);
                order.Remove(element);
            }
        }

        private sealed class Element
        {
            internal Element(CCNode target, bool paused)
            {
                Target = target;
                Paused = paused;
                States = new List<CCActionState>();
            }

            internal CCNode Target { get; private set; }

            internal List<CCActionState> States { get; private set; }

            internal bool Paused { get; set; }

            internal bool Removed { get; set; }
        }
    }
}
