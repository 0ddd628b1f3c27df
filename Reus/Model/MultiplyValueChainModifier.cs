/*
 * Scales a value by a stored factor. It raises Changed whenever the factor or the priority really
 * changes, so listeners know that chains using this modifier need recomputing. Clone gives an
 * independent copy without those listeners.
 */
using System;

namespace Reus.Model
{
    /// <summary>
    /// A value chain modifier that multiplies numerical values.
    /// </summary>
    public class MultiplyValueChainModifier : IValueChainModifier, ICloneable
    {
        public MultiplyValueChainModifier(float value, ValueChainModifierPriority priority)
        {
            this.value = value;

            this.priority = priority;
        }

        public float Value
        {
            get { return value; }

            set
            {
                // Changes of 0.001 or less are ignored entirely. Setting 1.0005 on a factor of 1.0
                // keeps 1.0 and raises no Changed.
                if (Math.Abs(value - this.value) > 0.001f)
                {
                    this.value = value;

                    Invalidate();
                }
            }
        }

        private ValueChainModifierPriority priority;

        private float value;

        #region IValueChainModifier Members

        /// <summary>
        /// For example, a factor of 1.5 turns 10 into 15.
        /// </summary>
        public float Modify(float value)
        {
            return value * this.value;
        }

        /// <seealso cref="IValueChainModifier.Changed"/>
        public event EventHandler Changed;

        public ValueChainModifierPriority Priority
        {
            get { return priority; }

            set
            {
                if (priority != value)
                {
                    priority = value;

                    Invalidate();
                }
            }
        }

        #endregion

        /// <summary>
        /// The null check covers the case where nothing has subscribed yet.
        /// </summary>
        private void Invalidate()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #region ICloneable Members

        /// <summary>
        /// The copy has the same factor and priority but none of this instance's Changed
        /// subscribers.
        /// </summary>
        public object Clone()
        {
            return new MultiplyValueChainModifier(value, priority);
        }

        #endregion
    }
}
