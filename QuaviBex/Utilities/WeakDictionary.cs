using System.Runtime.CompilerServices;

namespace QuaviBex.Utilities
{
	/// <summary>
	/// A dictionary that does not keep its keys alive: an entry goes when its key is collected.
	/// </summary>
	public class WeakDictionary<TKey, TValue> where TKey : class where TValue : class
	{
		private readonly ConditionalWeakTable<TKey, TValue> table = new ConditionalWeakTable<TKey, TValue>();

		/// <summary>
		/// Adding a key again replaces its value.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			this.table.AddOrUpdate(key, value);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return this.table.TryGetValue(key, out value);
		}
	}
}
