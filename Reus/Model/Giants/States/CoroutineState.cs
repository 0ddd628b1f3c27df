/*
 * Drives a giant state from an iterator. Process keeps a stack of running iterators. The first
 * call pushes OnProcess. A yielded IEnumerator is pushed and runs before its parent resumes. A
 * yielded IState becomes SubTask, and Process forwards to it until it returns something other than
 * itself. Returning this tells the caller to keep the state, and null means every iterator has
 * finished. The base saves only IsOverridable, so the iterator stack and SubTask start over after
 * loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Reus.IO;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// A state written as a coroutine: OnProcess runs one step per Process. Yielding an
    /// IEnumerator runs it to its end first; yielding an IState runs that state as the sub-task
    /// until it finishes; anything else waits for the next step. The state ends with OnProcess.
    /// Progress is not saved.
    /// </summary>
    public abstract class CoroutineState : IStackedState, ISerializable
    {
        /// <summary>
        /// Holds the innermost running iterator on top. Each iterator is popped when it finishes.
        /// </summary>
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private bool started;

        protected CoroutineState()
        {
            IsOverridable = true;
        }

        public abstract string Name { get; }

        public bool IsOverridable { get; protected set; }

        public IState SubTask { get; private set; }

        public abstract IEnumerator OnProcess(Giant giant);

        public virtual void Enter(Giant giant, TimeSpan totalGameTime)
        {
        }

        public void Exit(Giant giant, TimeSpan totalGameTime, IState newState)
        {
            if (SubTask != null)
                SubTask.Exit(giant, totalGameTime, newState);
            SubTask = null;
            OnExit(giant, totalGameTime);
        }

        public virtual void OnExit(Giant giant, TimeSpan totalGameTime)
        {
        }

        public IState Process(Giant giant, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            // OnProcess is only called on the first Process, so its iterator is created once per
            // state object.
            if (!started)
            {
                started = true;
                routines.Push(OnProcess(giant));
            }
            if (SubTask != null)
            {
                var next = SubTask.Process(giant, totalGameTime, elapsedGameTime);
                // The sub-task still wants to run, so this state keeps the turn without advancing
                // its iterators. Any other return, a different state or null, counts as the
                // sub-task finishing.
                if (next == SubTask)
                    return this;
                SubTask.Exit(giant, totalGameTime, this);
                SubTask = null;
            }
            while (routines.Count > 0)
            {
                var routine = routines.Peek();
                if (!routine.MoveNext())
                {
                    routines.Pop();
                    continue;
                }
                // Example: yield return new MoveState(patch) lands here. Enter starts the walk,
                // and the iterator resumes after the move on a later Process.
                var state = routine.Current as IState;
                if (state != null)
                {
                    SubTask = state;
                    state.Enter(giant, totalGameTime);
                    return this;
                }
                var nested = routine.Current as IEnumerator;
                // Any other yielded value, such as null, pauses until the next Process.
                if (nested == null)
                    return this;
                routines.Push(nested);
            }
            // The stack is empty, so the null tells the caller this state is finished.
            return null;
        }

        public virtual Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("IsOverridable", IsOverridable);
            return token;
        }

        public virtual void Deserialize(Token token, Giant giant, Planet planet)
        {
            // A missing key falls back to true, as the constructor sets it.
            IsOverridable = token.GetValue<bool>("IsOverridable", true);
        }
    }
}
