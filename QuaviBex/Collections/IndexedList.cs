/*
 * Stores values in nodes that remember their own slot, so a node can be removed in constant time
 * by moving the last node into the gap. Add hands the node back to the caller, who later passes it
 * to Remove or calls IndexedListNode.Remove. Every operation that moves nodes, both sorts
 * included, rewrites the moved nodes' index fields so that each node's index matches its slot. Add
 * and Remove lock on the backing list; the sorts take no lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuaviBex.Collections
{
    public class IndexedListNode<T>
    {
        /// <summary>
        /// Slot of this node in the owning list's backing list; IndexedList updates it whenever
        /// nodes move.
        /// </summary>
        internal int index;
        private T value;
        private IndexedList<T> list;

        public T Value
        {
            get 
            { 
                return this.value; 
            }
        }

        public IndexedListNode(IndexedList<T> list, T value)
        {
            this.list = list;
            this.value = value;
        }

        /// <summary>
        /// After removal the node drops its list and value, so IsValid turns false.
        /// </summary>
        public void Remove()
        {
            list.Remove(this);

            list = null;
            value = default(T);
        }

        public bool IsValid { get { return list != null; } }
    }

    public class IndexedList<T> : ICollection, IEnumerable<T>
    {
        private readonly List<IndexedListNode<T>> items = new List<IndexedListNode<T>>();

        public virtual IndexedListNode<T> Add(T item)
        {
            lock (SyncRoot)
            {
                // The new node's index is the count before adding, which is the slot it is about
                // to fill.
                var node = new IndexedListNode<T>(this, item) { index = this.Count };
                items.Add(node);
                return node;
            }
        }

        public virtual void Remove(IndexedListNode<T> node)
        {
            lock (SyncRoot)
            {
                // Removal swaps instead of shifting, so order is not preserved. Example: removing
                // B from [A, B, C, D] moves D to slot 1, giving [A, D, C]. Removing the last node
                // skips the move.
                if (node.index < items.Count - 1)
                {
                    items[node.index] = items[this.Count - 1];
                    items[node.index].index = node.index;                   
                }
                items.RemoveAt(items.Count - 1);
            }
        }

        /// <summary>
        /// Insertion sort that shifts only while the earlier element compares greater, so equal
        /// elements keep their relative order.
        /// </summary>
        public void InsertSortSequential(Func<T, T, int> compare)
        {
            for (int i = 1; i < this.Count; i++)
            {
                int j;
                var current = items[i];

                for (j = i - 1;
                     j >= 0 && compare(items[j].Value, current.Value) > 0;
                     j--)
                {
                    // Each shifted node's index is updated as it moves.
                    items[j + 1] = items[j];
                    items[j + 1].index = j + 1;
                }
                items[j + 1] = current;
                current.index = j + 1;
            }
        }

        public void QuicksortSequential(Func<T, T, int> compare)
        {
            QuicksortSequential(0, items.Count - 1, compare);
        }
        private void QuicksortSequential(int left, int right, Func<T, T, int> compare)
        {
            // Ranges of zero or one element are already sorted.
            if (right > left)
            {
                int pivotNewIndex = Partition(left, right, compare);
                QuicksortSequential(left, pivotNewIndex - 1, compare);
                QuicksortSequential(pivotNewIndex + 1, right, compare);
            }
        }

        private void Swap(int i, int j)
        {
            var tmp = items[i];
            items[i] = items[j];
            items[j] = tmp;
            items[i].index = i;
            items[j].index = j;
        }

        private int Partition(int low, int high, Func<T, T, int> compare)
        {
            // The middle element is the pivot. It is parked at low, every smaller element is
            // swapped into the growing prefix after it, and the pivot is finally swapped to
            // storeIndex, its final slot. Equal elements end up after the pivot, and their
            // relative order is not kept.
            int mid = (high + low) / 2;
            var pivotValue = items[mid];
            Swap(low, mid);
            int storeIndex = low;
            for(int i = low + 1; i <= high; i++)
            {
                if(compare(items[i].Value, pivotValue.Value) < 0)
                {
                    storeIndex++;
                    Swap(i, storeIndex);
                }
            }
            Swap(low, storeIndex);
            return storeIndex;
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            // Yields values in current slot order, which removals and sorts change.
            return items.Select(node => node.Value).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Writes values starting at array[index], so the array needs room for Count elements from
        /// that position.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            for(var i = 0; i < this.items.Count; i++)
            {
                array.SetValue(items[i].Value, i + index);
            }
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public object SyncRoot
        {
            // The backing list doubles as the lock object used by Add and Remove.
            get { return this.items; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        #endregion
    
    }
}
