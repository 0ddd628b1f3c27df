/*
 * Stores items keyed by their Name, so KeyedCollection lookup, Contains and removal all work by
 * name. An optional string comparer controls how keys match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using QuaviBex.Extensions;

namespace QuaviBex.Collections
{
    public class NamedObjectCollection<T> : KeyedCollection<string, T>
        where T : INamedObject
    {

        public NamedObjectCollection(IEqualityComparer<string> comparer)
            : base(comparer)
        {
        }

        protected override string GetKeyForItem(T item)
        {
            return item.Name;
        }

        /// <summary>
        /// Contains is checked first, so a missing key returns false with a default value instead
        /// of throwing.
        /// </summary>
        public bool TryGet(string key, out T value)
        {
            if (this.Contains(key))
            {
                value = this[key];
                return true;
            }

            value = default(T);
            return false;
        }

        public NamedObjectCollection()
        {

        }

        public NamedObjectCollection(IEnumerable<T> elems)
        {
            this.AddRange(elems);
        }

        public NamedObjectCollection(IEnumerable<T> elems, StringComparer keyComparer)
            : base(keyComparer)
        {
            this.AddRange(elems);
        }

        /// <summary>
        /// Items are added in order. A duplicate name makes Add throw partway through, and the
        /// items added before it stay in the collection.
        /// </summary>
        public void AddRange(IEnumerable<T> representations)
        {
            representations.Foreach(Add);
        }
    }

}
