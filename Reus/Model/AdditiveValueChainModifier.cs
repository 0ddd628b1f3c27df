using System;

namespace Reus.Model
{
    /// <summary>
    /// A value chain modifier that adds a fixed amount to the value in the chain.
    /// </summary>
    public class AdditiveValueChainModifier : IValueChainModifier
    {
        private float value;
        private ValueChainModifierPriority priority;

        public AdditiveValueChainModifier(float value, ValueChainModifierPriority priority)
        {
            this.value = value;
            this.priority = priority;
        }

        public float Value
        {
            get { return value; }
            set
            {
                // Like the other modifiers, changes of 0.001 or less are ignored.
                if (Math.Abs(value - this.value) > 0.001f)
                {
                    this.value = value;
                    Invalidate();
                }
            }
        }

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

        /// <summary>
        /// Example: with an amount of 5, an input of 10 becomes 15.
        /// </summary>
        public float Modify(float value)
        {
            return value + this.value;
        }

        public event EventHandler Changed;

        private void Invalidate()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public object Clone()
        {
            return new AdditiveValueChainModifier(value, priority);
        }
    }
}
