namespace Reus.Model
{
    using System;

    /// <summary>
    /// A value modifier that multiplies the value in the chain
    /// </summary>
    public class MultiplierValueChainModifier : IValueChainModifier, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiplierValueChainModifier" /> class.
        /// </summary>
        /// <param name="multiplier">The multiplier.</param>
        /// <param name="priority">The priority.</param>
        public MultiplierValueChainModifier(float multiplier, ValueChainModifierPriority priority)
        {
            this.Multiplier = multiplier;
            this.Priority = priority;
        }

        /// <summary>
        /// Gets the multiplier.
        /// </summary>
        public float Multiplier { get; private set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public ValueChainModifierPriority Priority { get; set; }

        /// <summary>
        /// Modifies the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The modified value</returns>
        public float Modify(float value)
        {
            // Modifiers have no ordering of their own; the value chain applies them in the order
            // set by Priority. A multiplier of 1.5 turns 10 into 15.
            return value * this.Multiplier;
        }

        /// <summary>
        /// Occurs when the modification changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The copy keeps the multiplier and priority but no Changed subscribers.
        /// </summary>
        public object Clone()
        {
            return new MultiplierValueChainModifier(this.Multiplier, this.Priority);
        }
    }
}
