/*
 * Runs a list of child states in sequence through SubTask. Each child is entered, then gets each
 * Process until it stops returning itself. It is then exited and the next child is entered.
 * Subclasses fill stateMachine in MakeList, which this class never calls, so the list must be
 * built before the first Enter or Process. Only the index is saved, so after loading the list must
 * be rebuilt in the same order.
 */
using System;
using System.Collections.Generic;
using Reus.IO;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Runs the states MakeList puts in stateMachine one after another; the state ends after the
    /// last. Saves which of them is running.
    /// </summary>
    public abstract class HierarchyState : IStackedState, ISerializable
    {
        protected readonly List<IState> stateMachine = new List<IState>();
        /// <summary>
        /// Index of the running child; it equals stateMachine.Count once every child is done.
        /// </summary>
        private int current;

        protected HierarchyState()
        {
            IsOverridable = true;
        }

        public virtual string Name { get { return GetType().Name; } }

        public bool IsOverridable { get; protected set; }

        /// <summary>
        /// Null past the end or for an empty list, which makes Process return null at once.
        /// </summary>
        public IState SubTask { get { return current < stateMachine.Count ? stateMachine[current] : null; } }

        public abstract void MakeList();

        public virtual void Enter(Giant giant, TimeSpan totalGameTime)
        {
            if (SubTask != null)
                SubTask.Enter(giant, totalGameTime);
        }

        public virtual void Exit(Giant giant, TimeSpan totalGameTime, IState newState)
        {
            if (SubTask != null)
                SubTask.Exit(giant, totalGameTime, newState);
        }

        public IState Process(Giant giant, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            var state = SubTask;
            if (state == null)
                return null;
            // Any result other than the child itself, null or another state, counts as that child
            // finishing.
            if (state.Process(giant, totalGameTime, elapsedGameTime) == state)
                return this;
            state.Exit(giant, totalGameTime, this);
            current++;
            if (SubTask == null)
                return null;
            // The next child is entered on the same call that ended the previous one, but first
            // processed on the following call.
            SubTask.Enter(giant, totalGameTime);
            return this;
        }

        public virtual Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Current", current);
            return token;
        }

        public virtual void Deserialize(Token token, Giant giant, Planet planet)
        {
            // A missing key restarts from the first child.
            current = token.GetValue<int>("Current", 0);
        }
    }
}
