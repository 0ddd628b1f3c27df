/*
 * LINQ-style helpers for shuffling, parallel quicksort, argmin/argmax search and random picks. All
 * Shuffle overloads funnel into one Fisher-Yates swap loop, driven by a Func<int, int> that
 * returns an index below its argument. ParallelSort and InPlaceParallelSort share a quicksort that
 * hands large ranges to Parallel.Invoke and sorts small ones sequentially, both around the same
 * Partition step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviBex.Linq;

namespace QuaviBex.Extensions
{
    public static class LinqEx
    {
        // Shuffling
        // ============================================================

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, Func<int, int> randomizer)
        {
            // The source is copied to an array at once, so the shuffle is eager and the input is
            // left unchanged.
            var arr = enumerable.ToArray();

            for (int i = arr.Length; i > 1; i--)
            {
                // randomizer(i) must return a value in [0, i), which Random.Next(i) does; i counts
                // down to 2, so empty and one-element inputs come back untouched.
                int next = randomizer(i);

                var temp = arr[next];
                arr[next] = arr[i - 1];
                arr[i - 1] = temp;
            }

            return arr;
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, Random random)
        {
            return Shuffle(enumerable, random.Next);
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable)
        {
            return Shuffle(enumerable, RandomHelper.Random);
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> enumerable, int seed)
        {
            // The same seed and input order give the same permutation.
            return Shuffle(enumerable, new Random(seed));
        }

        // Extra functionality
        // ============================================================

        public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static T[] ParallelSort<T>(this IEnumerable<T> source, Func<T, T, int> compare, int threshold = 256)
        {
            var arr = source.ToArray();

            QuicksortParallel(arr, 0, arr.Length - 1, threshold, compare);

            return arr;
        }

        public static void InPlaceParallelSort<T>(this IList<T> source, Func<T, T, int> compare, int threshold = 256)
        {
            QuicksortParallel(source, 0, source.Count - 1, threshold, compare);
        }

        private static void QuicksortSequential<T>(IList<T> arr, int left, int right, Func<T, T, int> compare)
        {
            if (right <= left)
                return;

            int pivot = Partition(arr, left, right, compare);

            QuicksortSequential(arr, left, pivot - 1, compare);
            QuicksortSequential(arr, pivot + 1, right, compare);
        }

        private static void QuicksortParallel<T>(IList<T> arr, int left, int right, int threshold, Func<T, T, int> compare)
        {
            if (right <= left)
                return;

            // Ranges of at most threshold elements are sorted on the calling thread.
            if (right - left < threshold)
            {
                QuicksortSequential(arr, left, right, compare);
                return;
            }


            int pivot = Partition(arr, left, right, compare);
            // The two calls work on disjoint index ranges on either side of the placed pivot, so
            // they never write the same element.
            Parallel.Invoke(
                () => QuicksortParallel(arr, left, pivot - 1, threshold, compare),
                () => QuicksortParallel(arr, pivot + 1, right, threshold, compare));
        }

        private static void Swap<T>(IList<T> arr, int i, int j)
        {
            var temp = arr[i];
            arr[i] = arr[j];
            arr[j] = temp;
        }

        /// <summary>
        /// Lomuto-style partition around the middle element: items that compare less than the pivot
        /// move to the front, and the pivot ends at its final index, which is returned. Example:
        /// [5,2,8,1,9] picks 8, parks it at index 0, gathers 2, 5 and 1 behind it, then swaps it to
        /// index 3, giving [1,2,5,8,9]. Equal items stay to the right of the pivot, and the sort is
        /// not stable.
        /// </summary>
        private static int Partition<T>(IList<T> arr, int low, int high, Func<T, T, int> compare)
        {
            int middle = (high + low)/2;
            T pivot = arr[middle];

            // move the mid point value to the front.
            Swap(arr, low, middle);

            int lastLow = low;
            for (int i = low + 1; i <= high; i++)
            {
                if (compare(arr[i], pivot) < 0)
                {
                    lastLow++;
                    Swap(arr, i, lastLow);
                }
            }

            // move the mid point value back.
            Swap(arr, low, lastLow);

            return lastLow;
        }

        public static IEnumerable<T> Memoize<T>(this IEnumerable<T> source)
        {
            return LazyChain<T>.Create(source);
        }

        public static T ArgMax<T, TValue>(this IEnumerable<T> collection, Func<T, TValue> function)
            where TValue : IComparable<TValue>
        {
            return ArgComp(collection, function, GreaterThan);
        }

        private static bool GreaterThan<T>(T first, T second)
            where T : IComparable<T>
        {
            return first.CompareTo(second) > 0;
        }

        public static T ArgMin<T, TValue>(this IEnumerable<T> collection, Func<T, TValue> function)
            where TValue : IComparable<TValue>
        {
            return ArgComp(collection, function, LessThan);
        }

        private static bool LessThan<T>(T first, T second)
            where T : IComparable<T>
        {
            return first.CompareTo(second) < 0;
        }

        /// <summary>
        /// Keeps the first item whose value the accept test prefers over the best so far; because
        /// the test is strict, ties keep the earliest item. An empty collection returns default(T).
        /// </summary>
        private static T ArgComp<T, TValue>(IEnumerable<T> collection, Func<T, TValue> function, Func<TValue, TValue, bool> accept)
            where TValue : IComparable<TValue>
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            if (function == null)
                throw new ArgumentNullException("function");

            bool found = false;
            T maxPoint = default(T);
            TValue maxValue = default(TValue);

            foreach (var item in collection)
            {
                TValue value = function(item);

                // The found flag lets the first item win without being compared against the
                // default(TValue) placeholder.
                if (!found || accept(value, maxValue))
                {
                    maxPoint = item;
                    maxValue = value;
                    found = true;
                }
            }

            return maxPoint;
        }

        public static T RandomEntry<T>(this T[] source, Random random)
        {
            // An empty array makes Next return 0, and indexing then throws
            // IndexOutOfRangeException.
            return source[random.Next(source.Length)];
        }

        public static T RandomEntry<T>(this T[] source)
        {
            return source[RandomHelper.NextInt32(0, source.Length)];
        }

        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(t => t != null);
        }

        /// <summary>
        /// Yields an endless stream of picks with replacement, so callers must bound it, for
        /// example with Take. The source is read when enumeration starts, and an empty source ends
        /// the stream at once.
        /// </summary>
        public static IEnumerable<T> SelectRandom<T>(this IEnumerable<T> source, Random rnd)
        {
            T[] values = source.ToArray();

            if (values.Length == 0) yield break;

            while (true)
            {
                yield return values[rnd.Next(values.Length)];
            }
        }

        public static IEnumerable<T> SelectRandom<T>(this IEnumerable<T> source)
        {
            T[] values = source.ToArray();

            if (values.Length == 0) yield break;

            while (true)
            {
                yield return values[RandomHelper.NextInt32(0, values.Length)];
            }
        }
    }
}
