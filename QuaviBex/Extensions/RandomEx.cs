using System;
using System.Linq;

namespace QuaviBex.Extensions
{
    public static class RandomEx
    {
        /// <summary>
        /// Picks an item with a chance proportional to its weight. Weights of zero or less are
        /// never picked, unless all weights are, in which case the last item is returned.
        /// </summary>
        public static T NextWeighted<T>(this Random random, T[] items, Func<T, float> weightFunc)
        {
            var remaining = (float)random.NextDouble() * items.Sum(weightFunc);
            var picked = items[items.Length - 1];
            foreach (var item in items)
            {
                var weight = weightFunc(item);
                if (weight <= 0)
                    continue;

                // Rounding can leave a little over; the last positive weight then takes it.
                picked = item;
                if ((remaining -= weight) < 0)
                    break;
            }

            return picked;
        }
    }
}
