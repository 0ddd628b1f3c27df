using System;
using System.Collections;
using Microsoft.Xna.Framework;
using QuaviBex.Coroutines;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A coroutine step that keeps setting the worker's goal to a moving target until the stop
    /// condition holds.
    /// </summary>
    public class Follow : IYieldInstruction
    {
        private readonly Guy worker;
        private readonly Func<Vector2> target;
        private readonly Func<bool> stop;

        /// <summary>
        /// A follow that is over at once.
        /// </summary>
        protected Follow() : this(null, null, () => true)
        {
        }

        public Follow(Guy worker, Func<Vector2> target, Func<bool> stop)
        {
            this.worker = worker;
            this.target = target;
            this.stop = stop;
        }

        public bool MoveNext()
        {
            if (stop())
                return false;
            worker.GoalPosition = target();
            return true;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public object Current { get { return null; } }
    }
}
