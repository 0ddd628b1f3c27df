/*
 * A generic list that adds nothing to List, created empty or filled from a sequence.
 */
using System.Collections.Generic;

namespace QuaviBex
{
    public class CategorizableCollection<T> : List<T>
    {
        public CategorizableCollection() : base() { }

        /// <summary>
        /// Copies the sequence's items in enumeration order.
        /// </summary>
        public CategorizableCollection(IEnumerable<T> items) : base(items) { }
    }
}
