/*
 * Joins several pickers into one that returns all their hits at a world position, in the order the
 * pickers were added. The collection members pass straight through to the inner list, so pickers
 * can be added or removed at any time.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Extensions;

namespace Reus.View.Pickers
{
	internal class CompositePicker<T>: IPicker<T>, ICollection<IPicker<T>>
	{
		private readonly List<IPicker<T>> selectionStates = new List<IPicker<T>>();

		public IEnumerable<T> GetObjectsAt(Vector2 worldPosition)
		{
			// SelectMany is lazy, so the children are queried only when the result is enumerated,
			// using the list as it is then.
			return selectionStates.SelectMany(state => state.GetObjectsAt(worldPosition));
		}

		public CompositePicker()
		{
		}

		public CompositePicker(params IPicker<T>[] pickers): this()
		{
			// Each given picker is added in array order, which sets the order of results.
			pickers.Foreach(Add);
		}

		public IEnumerator<IPicker<T>> GetEnumerator()
		{
			return selectionStates.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(IPicker<T> item)
		{
			selectionStates.Add(item);
		}

		public void Clear()
		{
			selectionStates.Clear();
		}

		public bool Contains(IPicker<T> item)
		{
			return selectionStates.Contains(item);
		}

		public void CopyTo(IPicker<T>[] array, int arrayIndex)
		{
			selectionStates.CopyTo(array, arrayIndex);
		}

		public bool Remove(IPicker<T> item)
		{
			return selectionStates.Remove(item);
		}

		public int Count
		{
			get { return selectionStates.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}
	}
}
