/*
 * A modifier whose amount is another chain's current value. Modify reads source.Value at each
 * call. Any PropertyChanged on the source, and any change of priority, raises Changed.
 */
using System;

namespace Reus.Model
{
    /// <summary>
    /// Adds the current value of another value chain, so the receiving chain follows the source's
    /// changes.
    /// </summary>
    public class AdditiveValueChainValueChainModifier : IValueChainModifier
    {
        private readonly ValueChain source;
        private ValueChainModifierPriority priority;

        public AdditiveValueChainValueChainModifier(ValueChain source, ValueChainModifierPriority priority)
        {
            this.source = source;
            this.priority = priority;
            // Any property change on the source raises Changed, whatever property it names.
            this.source.PropertyChanged += (s, e) => Invalidate();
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

        public float Modify(float value)
        {
            // Example: with the source at 3, an input of 10 gives 13; nothing is cached.
            return value + source.Value;
        }

        public event EventHandler Changed;

        private void Invalidate()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public object Clone()
        {
            // The clone uses the same source chain and subscribes to it separately.
            return new AdditiveValueChainValueChainModifier(source, priority);
        }
    }
}
