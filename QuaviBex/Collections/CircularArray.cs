/*
 * Keeps the most recent items up to a fixed capacity, overwriting the oldest once full, and
 * enumerates them from oldest to newest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaviBex.Collections
{
    public class CircularArray<T> : IEnumerable<T>
    {
        private readonly T [] data;
        /// <summary>
        /// Index of the oldest stored item; items follow it, wrapping past the array end.
        /// </summary>
        private int position;
        private int count;

        /// <summary>
        /// Size of the buffer.
        /// </summary>
        public int Size
        {
            get { return data.Length; }
        }

        /// <summary>
        /// Amount of items stored in the buffer.
        /// </summary>
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// A size of zero makes the modulo in Add throw DivideByZeroException.
        /// </summary>
        public CircularArray (int size)
        {
            data = new T [size];
            position = 0;
        }

        public void Add (T item)
        {
            // With size 3 and three items, a fourth Add writes slot 0, then advances position to
            // 1, so enumeration yields slots 1, 2, 0.
            data [(position + count) % Size] = item;
            count++;

            if (count > Size)
            {
                position = (position + 1) % Size;
                count = Size;
            }
        }

        public IEnumerator<T> GetEnumerator ()
        {
            // The first loop covers slots from position to the array end; the second loop covers
            // the part that wrapped to the array start.
            int count1 = Math.Min (Size - position, count);
            for (int max = count1 + position, i = position; i < max; ++i)
            {
                yield return data [i];
            }

            if (count1 < count)
            {
                for (int i = 0; i < (count - count1); ++i)
                {
                    yield return data [i];
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }
    }
}
