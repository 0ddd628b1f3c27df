/*
 * Ordered node of a token tree. Items keep insertion order, a read out of range returns Null
 * rather than throwing, and a null token is stored as Null. There is no setter or removal, so the
 * list only grows.
 */
using System.Collections;
using System.Collections.Generic;

namespace Reus.IO
{
	public class TokenList : Token, IEnumerable<Token>
	{
		private readonly List<Token> items = new List<Token>();

		public TokenList()
		{
		}

		/// <summary>Each item is stored as <see cref="TokenDictionary.Add{T}(string, T)" /> stores a value.</summary>
		public TokenList(IEnumerable values)
		{
			foreach (var value in values)
				items.Add(From(value));
		}

		public override Token this[int index]
		{
			// Example: with 2 items, index 2 or -1 gives Null.
			get { return index >= 0 && index < items.Count ? items[index] : Null; }
		}

		public override bool HasValues
		{
			get { return items.Count > 0; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		protected override IEnumerable<Token> Children
		{
			get { return items; }
		}

		public void Add(Token token)
		{
			items.Add(token ?? Null);
		}

		public IEnumerator<Token> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
