/*
 * A coroutine yield instruction that keeps the coroutine waiting until the given view item's Done
 * flag is set.
 */
using System;
using System.Collections;
using QuaviBex.Coroutines;

namespace Reus.Model
{
	public sealed class WaitForViewItem : IYieldInstruction
	{
		private readonly ViewItem viewItem;

		public WaitForViewItem(ViewItem item)
		{
			this.viewItem = item;
		}

		#region IEnumerator

		/// <summary>
		/// Returning true means the wait continues; it stops on the first check after Done becomes
		/// true.
		/// </summary>
		public bool MoveNext()
		{
			if (this.viewItem.Done)
				return false;

			return true;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		public object Current
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
