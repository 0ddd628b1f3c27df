/*
 * Runs an enumerator one step per Tick, treating any yielded IEnumerator as a nested routine. The
 * outer enumerator is pushed on a stack while the nested one runs, and it resumes when the nested
 * one ends, until every level is exhausted.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuaviBex.Coroutines
{
    public class Coroutine : ICoroutine, INamedObject
    {
        private readonly Stack<IEnumerator> enumerators = new Stack<IEnumerator> ();
        private IEnumerator currentEnumerator;
        private bool isDone;

        public Coroutine (IEnumerator enumerator)
        {
            currentEnumerator = enumerator;
        }

        public string Name
        {
            get; 
            private set;
        }

        public bool IsDone
        {
            get { return isDone; }
        }

        public void Tick ()
        {
            // When the current level ends, its parent resumes in the same Tick, so finishing a
            // nested routine costs no extra frame.
            if (!currentEnumerator.MoveNext ())
            {
                if (enumerators.Count != 0)
                {
                    currentEnumerator = enumerators.Pop ();
                    Tick (); // Directly tick the next one to avoid more than one-tick-per-tick.
                }
                else
                {
                    isDone = true;
                }
            }
            else
            {
                object current = currentEnumerator.Current;
                var enumerator = current as IEnumerator;
                // Values that are not enumerators only pause the routine until the next Tick.
                if (enumerator != null)
                {
                    // The parent is saved before switching, and the child's first step runs
                    // immediately.
                    enumerators.Push (currentEnumerator);
                    currentEnumerator = enumerator;
                    Tick (); // Directly tick the next one to avoid more than one-tick-per-tick.
                }
            }
        }
    }
}
