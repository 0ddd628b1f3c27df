/*
 * Supplies random values for the program from one lazily created Random per thread, exposed
 * through the Random property that every overload without a Random argument draws from. The
 * overloads that take a Random use the caller's generator instead, so results can be reproduced
 * from a known seed. Helpers cover weighted picks, numbers in ranges, unit vectors, booleans, enum
 * values and random elements of arrays, collections and sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace QuaviBex
{
    public static class RandomHelper
    {
        /// <summary>
        /// ThreadStatic gives each thread its own field, and an inline initializer would run for
        /// only one thread, so the getter creates the instance on first use.
        /// </summary>
        [ThreadStatic] private static Random rnd;
        public static Random Random
        {
            get
            {
                if (rnd == null)
                    rnd = new Random((int)DateTime.Now.Ticks + System.Threading.Thread.CurrentThread.ManagedThreadId);

                return rnd;
            }
        }

        /// <summary>
        /// Returns a randomly selected item from the list, where individual items are given probability weights by a provided delegate
        /// </summary>
        /// <typeparam name="T">Type of the items the delegate uses to assign weights</typeparam>
        /// <param name="items">List of items to select from</param>
        /// <param name="weightFunc">Function used to assign weights to each item</param>
        public static T NextWeighted<T>(T[] items, Func<T, float> weightFunc)
        {
            // Hands the pick to the Random extension with this thread's generator; the overload
            // below does the same with the caller's.
            return Random.NextWeighted(items, weightFunc);
        }

        public static T NextWeighted<T>(T[] items, Random random, Func<T, float> weightFunc)
        {
            return random.NextWeighted(items, weightFunc);
        }


        /// <summary>
        /// Returns a new random value based on an initial value with a random variation
        /// </summary>
        /// <param name="value">The value to be modified</param>
        /// <param name="variation">The maximum amount it can be modified by (can be positive or negative)</param>
        public static float Variation(float value, float variation)
        {
            return value + (((float)Random.NextDouble() * variation * 2f) - variation);
        }

        /// <summary>
        /// max is exclusive, as in Random.Next.
        /// </summary>
        public static int NextInt32(int min, int max)
        {
            return Random.Next(min, max);
        }

        public static float NextFloat(Random random)
        {
            return (float)random.NextDouble();
        }
        public static float NextFloat()
        {
            return (float)Random.NextDouble();
        }
        public static float NextFloat(float max)
        {
            return max * NextFloat();
        }
        public static float NextFloat(float max, Random random)
        {
            return max * NextFloat(random);
        }
        /// <summary>
        /// Scales a [0, 1) draw onto [min, max); for min 2, max 6 and a draw of 0.5, 4 * 0.5 + 2 =
        /// 4.
        /// </summary>
        public static float NextFloat(float min, float max)
        {
            return ((max - min) * NextFloat()) + min;
        }
        public static float NextFloat(float min, float max, Random random)
        {
            return ((max - min) * NextFloat(random)) + min;
        }
        public static Vector2 NextUnitVector()
        {
            // A uniform angle over a full turn, turned into cosine and sine, gives a vector of
            // length 1 pointing in any direction with equal chance.
            float angle = NextFloat(-MathHelper.Pi, MathHelper.Pi);

            return new Vector2 { X = (float)Math.Cos(angle), Y = (float)Math.Sin(angle) };
        }

        public static bool NextBool()
        {
            return (Random.Next(2) == 0);
        }
        
        public static double NextDouble(double min, double max)
        {
            return min + (max - min) * Random.NextDouble();
        }

        public static T NextEnum<T>()
        {
            // The cast holds only when T is the enum type itself; for a type that is not an enum,
            // Enum.GetValues throws.
            var values = (T[])Enum.GetValues(typeof(T));
            return values[NextInt32(0, (values).Length)];
        }

        /// <summary>
        /// Public overloads use this thread's generator; the private ones check for null arguments
        /// and throw on an empty input.
        /// </summary>
        public static T RandomElement<T>(T[] elements)
        {
            return RandomElement<T>(elements, Random);
        }
        private static T RandomElement<T>(T[] elements, Random random)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            if (random == null) throw new ArgumentNullException("random");

            if (elements.Length == 0)
                throw new InvalidOperationException("Sequence contains no elements");

            return elements[random.Next(elements.Length)];
        }

        public static T RandomElement<T>(ICollection<T> elements)
        {
            return RandomElement<T>(elements, Random);
        }
        private static T RandomElement<T>(ICollection<T> elements, Random random)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            if (random == null) throw new ArgumentNullException("random");

            if (elements.Count == 0)
                throw new InvalidOperationException("Sequence contains no elements");

            // ElementAt walks the collection up to the drawn index unless it is also a list.
            return elements.ElementAt(random.Next(elements.Count));
        }
        public static T RandomElement<T>(IEnumerable<T> elements)
        {
            return RandomElement<T>(elements, Random);
        }
        private static T RandomElement<T>(IEnumerable<T> elements, Random random)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            if (random == null) throw new ArgumentNullException("random");

            // The sequence is enumerated twice, once to count and once to fetch, so it must yield
            // the same items both times.
            var elementsCount = elements.Count();
            if (elementsCount == 0)
                throw new InvalidOperationException("Sequence contains no elements");

            return elements.ElementAt(random.Next(elementsCount));
        }
        public static T RandomElement<T>(IEnumerable<T> elements, int count)
        {
            return RandomElement<T>(elements, count, Random);
        }
        private static T RandomElement<T>(IEnumerable<T> elements, int count, Random random)
        {
            if (elements == null) throw new ArgumentNullException("elements");
            if (random == null) throw new ArgumentNullException("random");
            
            // The given count replaces counting the sequence; it must not exceed the sequence
            // length or ElementAt throws, and a negative count makes Random.Next throw.
            if (count == 0)
                throw new InvalidOperationException("Sequence contains no elements");

            return elements.ElementAt(random.Next(count));
        }
    }
}
