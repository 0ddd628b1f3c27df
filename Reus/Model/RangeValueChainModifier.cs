/*
 * Value-chain step that clamps values into a Min to Max range and raises Changed whenever a bound
 * or its priority changes, so chains that use it can recompute.
 */
using System;
using Microsoft.Xna.Framework;

namespace Reus.Model {
    public class RangeValueChainModifier : IValueChainModifier {
        float min;
        /// <summary>
        /// Defaults to positive infinity, so only the lower bound applies unless a maximum is
        /// given.
        /// </summary>
        float max = float.PositiveInfinity;
        ValueChainModifierPriority priority;

        public float Min {
            get { return min; }
            set {
                // Changes of 0.001 or less are ignored and raise no event; moving Min from 0 to
                // 0.0005 leaves it at 0.
                if (Math.Abs(min - value) > 0.001f) {
                    min = value;
                    Invalidate();
                }
            }
        }

        public float Max {
            get { return max; }
            set {
                if (Math.Abs(max - value) > 0.001f) {
                    max = value;
                    Invalidate();
                }
            }
        }

        public ValueChainModifierPriority Priority {
            get { return priority; }
            set {
                if (priority != value) {
                    priority = value;
                    Invalidate();
                }
            }
        }

        public RangeValueChainModifier(float min = 0, float max = float.PositiveInfinity, ValueChainModifierPriority priority = ValueChainModifierPriority.Validation) {
            this.min = min;
            this.max = max;
            this.priority = priority;
        }

        void Invalidate() {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// With Min 0 and Max 10, 12 becomes 10, -3 becomes 0, and 4 is unchanged.
        /// </summary>
        public float Modify(float value) {
            return MathHelper.Clamp(value, min, max);
        }

        public event EventHandler Changed;

        /// <summary>
        /// The copy gets the bounds and the priority but none of the Changed subscribers.
        /// </summary>
        public object Clone() {
            return new RangeValueChainModifier(min, max, priority);
        }
    }
}
