/*
 * Keeps the game objects in an IndexedList and stores each object's node on the object itself, so
 * removal needs no search. IndexedList removal moves the last node into the gap, so enumeration
 * order changes after removals.
 */
using System.Collections;
using System.Collections.Generic;
using QuaviBex.Collections;

namespace QuaviBex.Game
{
	public class GameObjectCollection : IEnumerable<GameObject>
	{
        private readonly IndexedList<GameObject> items = new IndexedList<GameObject>();

        internal GameObjectCollection()
        {
        }

        internal void Add(GameObject item)
        {
            IndexedListNode<GameObject> node = items.Add(item);
            // The node is kept in environmentEntry so that Remove can reach its slot directly.
            item.environmentEntry = node;
        }

        internal void AddRange(IEnumerable<GameObject> source)
        {
            foreach(GameObject item in source)
            {
                Add(item);
            }
        }

        internal void Add(params GameObject[] more)
        {
            AddRange(more);
        }

        internal void Remove(GameObject item)
        {
            items.Remove(item.environmentEntry);
            // Clearing the entry marks the object as no longer held by this collection.
            item.environmentEntry = null;
        }

        #region IEnumerable<GameObject> Members

        public IEnumerator<GameObject> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
    
}
