/*
 * A coroutine yield instruction that calls an action on each MoveNext step until the planet's game
 * time reaches a fixed deadline.
 */
namespace Reus.Model
{
    using System;
    using System.Collections;
    using QuaviBex.Coroutines;

    public sealed class RepeatActionForSeconds : IYieldInstruction, IEnumerator
    {
        private readonly Action action;
        private readonly Planet planet;
        private readonly TimeSpan endTime;

        public RepeatActionForSeconds(Planet planet, float duration, Action action)
        {
            this.action = action;
            this.planet = planet;
            // The deadline is fixed here: at game time 10 s with a duration of 2.5, it ends at
            // 12.5 s. A duration of zero or less makes the first MoveNext return false.
            this.endTime = this.planet.GameTime + TimeSpan.FromSeconds(duration);
        }

        public bool MoveNext()
        {
            if (this.planet.GameTime < this.endTime)
            {
                // The action runs before true is returned, so it runs once per step while time
                // remains.
                this.action();
                return true;
            }

            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public object Current
        {
            get
            {
                // Always null, so this instruction yields no value.
                return null;
            }
        }
    }
}
