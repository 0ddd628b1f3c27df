/*
 * Keeps items in a packed array addressed by stable uint ids. Entries and entryIds fill positions
 * 0 to Count-1. For an id in use, indices gives its position; for a free id, it gives the next
 * free id, forming a chain from firstFreeItem to lastFreeId. Add takes the head of that chain and
 * puts the item at the end, while Remove moves the last entry into the hole and appends the id to
 * the tail. Swap and Sort reorder positions and keep indices in step, so ids stay valid.
 */
using System;
using QuaviBex.Extensions;

namespace QuaviBex
{
    public class LookupCollection<T>
    {
        T[] entries;
        uint[] entryIds;
        uint[] indices;

        int numObjects;

        uint firstFreeItem;
        uint lastFreeId;

        public T[] Entries
        {
            get
            {
                return entries;
            }
        }

        public int Count { get { return numObjects; } }

        public LookupCollection(int initialSize)
        {
            numObjects = 0;

            entries = new T[initialSize];
            entryIds = new uint[initialSize];
            indices = new uint[initialSize];

            // Initially free ids are chained in order 0, 1, 2 and so on, and each position is
            // given the matching id.
            for (ushort i = 0; i < initialSize; ++i)
            {
                indices[i] = i + 1u;
            }

            for (ushort i = 0; i < initialSize; ++i)
            {
                entryIds[i] = i;
            }

            firstFreeItem = 0;
            lastFreeId = (uint)initialSize - 1;
        }

        public uint Add(T item)
        {
            //expand lists if we're not big enough
            if (numObjects >= entries.Length)
            {
                // The array fills only once every id is in use, so the free chain becomes exactly
                // the new ids: growing from 4 to 8 gives 4, 5, 6, 7.
                var newSize = numObjects * 2;
                System.Array.Resize(ref entries, newSize);
                System.Array.Resize(ref entryIds, newSize);
                System.Array.Resize(ref indices, newSize);

                //setup indices to next entry ids
                for (uint i = (uint)numObjects; i < newSize; ++i)
                {
                    indices[i] = i + 1;
                }

                firstFreeItem = (uint)numObjects;
                lastFreeId = (uint)newSize - 1;
            }

            uint newEntryId = firstFreeItem;
            uint entryIndex = (uint)numObjects++;
            firstFreeItem = indices[newEntryId];

            entryIds[entryIndex] = newEntryId;
            entries[entryIndex] = item;
            indices[newEntryId] = entryIndex;

            return newEntryId;
        }

        /// <summary>
        /// With size 4, after adding A (id 0) and B (id 1), Remove(0) moves B to position 0 and
        /// sets indices[1] to 0. Since the array is not full, id 3 is linked to id 0, leaving the
        /// free chain 2, 3, 0.
        /// </summary>
        public void Remove(uint id)
        {
            uint entryIndex = indices[id];

            int lastIndex = numObjects - 1;
            //if we're not removing the last entry, set the removed index equal to the last entry to create a non-sparse list
            if (entryIndex < lastIndex)
            {
                entries[entryIndex] = entries[lastIndex];
                entryIds[entryIndex] = entryIds[lastIndex];
                indices[entryIds[entryIndex]] = entryIndex;
            }

            //if our list is full, make this id the first free id, otherwise set the last free id to this id
            if (numObjects == entries.Length)
            {
                firstFreeItem = id;
            }
            else
            {
                indices[lastFreeId] = id;
            }
            lastFreeId = id;

            numObjects--;
        }

        /// <summary>
        /// Both arguments are positions, not ids.
        /// </summary>
        public void Swap(uint entryIndexFirst, uint entryIndexLast)
        {
            var entryFirst = entries[entryIndexFirst];
            entries[entryIndexFirst] = entries[entryIndexLast];
            entries[entryIndexLast] = entryFirst;

            var entryIdFirst = entryIds[entryIndexFirst];
            entryIds[entryIndexFirst] = entryIds[entryIndexLast];
            entryIds[entryIndexLast] = entryIdFirst;

            indices[entryIds[entryIndexLast]] = entryIndexLast;
            indices[entryIds[entryIndexFirst]] = entryIndexFirst;
        }

        /// <summary>
        /// Simple insertion sort algorithm.  Doesn't really stay in place, but whatever, insertion sort is useful for mostly sorted lists!
        /// </summary>
        public void Sort(Func<T, T, int> compare, int count)
        {
            for (int i = 1; i < count; ++i)
            {
                var cur = entries[i];
                var curId = entryIds[i];
                int j;
                for (j = i - 1; j >= 0 && compare(entries[j], cur) > 0; j--)
                {
                    var next = (uint)(j + 1);
                    entries[next] = entries[j];
                    entryIds[next] = entryIds[j];
                    // Every shift rewrites indices for the moved id, so lookups by id stay correct
                    // while the first count entries are sorted.
                    indices[entryIds[next]] = next;
                }

                var slot = (uint)(j + 1);
                entries[slot] = cur;
                entryIds[slot] = curId;
                indices[curId] = slot;
            }
        }
    }
}
