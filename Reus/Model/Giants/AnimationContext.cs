/*
 * Tracks one played animation so coroutines and callbacks can react to its end and to named events
 * raised during it. OnAnimationEnded and OnNamedEvent record what already happened in a counter
 * and a name set, so waits started late can finish at once unless fromThisPointInTime asks to
 * count only future events. The Wait methods are iterator coroutines that yield null each frame
 * until done and unhook their handlers in finally blocks; Reset clears the record when the context
 * is reused.
 */
using QuaviBex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.Giants
{
    public class AnimationContext : QuaviBex.INamedObject
    {
        public string Name { get; private set; }
        private int numAnimationEndsCaught = 0;
        public bool IsValid { get; set; }

        private HashSet<string> triggeredNamedEvents = new HashSet<string>();

        internal AnimationContext(string name)
        {
            this.Name = name;
            this.IsValid = true;
        }

        public System.Collections.IEnumerator WaitForEnd(int numLoops = 1, bool fromThisPointInTime = false)
        {
            // An invalid context yields one frame and stops, so a caller waiting on it never
            // hangs.
            if (!this.IsValid)
            {
                yield return null;
                yield break;
            }
            EventHandler<AnimationEndEventArgs> handler = null;
            if (!fromThisPointInTime)
            {
                // Past ends count toward the target: with numLoops 2 and one end already caught,
                // only one more end is awaited; with two caught it returns at once.
                numLoops -= numAnimationEndsCaught;
                if (numLoops <= 0)
                    yield break;
            }
            handler = (s, e) =>
            {
                numLoops--;
            };
            try
            {
                this.AnimationEnded += handler;
                while (numLoops > 0)
                {
                    yield return null;
                }
            }
            finally
            {
                this.AnimationEnded -= handler;
            }
        }
        public System.Collections.IEnumerator WaitForNamedEvent(string name, bool fromThisPointInTime = false)
        {
            if (!this.IsValid)
            {
                yield return null;
                yield break;
            }
            EventHandler<NamedEventArgs> handler;
            EventHandler<AnimationEndEventArgs> handlerEnd;
            bool triggered = false;
            // Returns at once if the name was already seen or the animation has already ended at
            // least once.
            if (!fromThisPointInTime && (triggeredNamedEvents.Contains(name) || numAnimationEndsCaught > 0))
                yield break;
            else
            {
                handler = (s, e) =>
                {
                    // Matching here ignores case, while FireOnNamedEvent compares names exactly.
                    triggered = triggered || e.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase);
                };
                handlerEnd = (s, e) =>
                {
                    // An animation end also releases the wait, so it cannot outlive the animation.
                    triggered = true;
                };
                try
                {
                    NamedEvent += handler;
                    AnimationEnded += handlerEnd;
                    while (!triggered)
                    {
                        yield return null;
                    }
                }
                finally
                {
                    NamedEvent -= handler;
                    AnimationEnded -= handlerEnd;
                }
            }
        }

        public void FireOnNamedEvent(string name, Action action)
        {
            // An already seen name runs the action right away; otherwise a one-shot handler runs
            // it on the next matching event and then unhooks itself.
            if (this.triggeredNamedEvents.Contains(name))
            {
                action();
            }
            else
            {
                EventHandler<NamedEventArgs> handler = null;
                handler = (s, e) =>
                {
                    if (e.Name != name)
                        return;
                    
                    action();
                    this.NamedEvent -= handler;
                };
                this.NamedEvent += handler;
            }
        }
        public void FireOnEnd(Action action)
        {
                // Unlike FireOnNamedEvent, past ends are ignored: the action runs once, on the
                // next end raised after this call.
                EventHandler<AnimationEndEventArgs> handler = null;
                handler = (s, e) =>
                {
                    action();
                    this.AnimationEnded -= handler;
                };
                this.AnimationEnded += handler;
        }

        public event EventHandler<NamedEventArgs> NamedEvent;
        public event EventHandler<AnimationEndEventArgs> AnimationEnded;

        public void OnAnimationEnded(AnimationEndEventArgs e)
        {
            // The count rises before handlers run, so a wait started from inside a handler already
            // sees this end.
            this.numAnimationEndsCaught++;
            if (this.AnimationEnded != null)
                this.AnimationEnded(this, e);
        }
        public void OnNamedEvent(NamedEventArgs e)
        {

            if (this.NamedEvent != null)
                this.NamedEvent(this, e);
            if (!this.triggeredNamedEvents.Contains(e.Name))
                this.triggeredNamedEvents.Add(e.Name);
        }

        public void Reset()
        {
            this.numAnimationEndsCaught = 0;
            this.triggeredNamedEvents.Clear();
        }
    }
}
