/*
 * Keyed node of a token tree. String keys map to child tokens, and a missing or null key reads as
 * Null instead of throwing. A null value is stored as Null. TokenSerializer writes its Count and
 * then each pair in enumeration order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Reus.IO
{
	public class TokenDictionary : Token, IEnumerable<KeyValuePair<string, Token>>
	{
		private readonly Dictionary<string, Token> entries = new Dictionary<string, Token>();

		public TokenDictionary()
		{
		}

		public override Token this[string key]
		{
			// The null key is checked first because Dictionary.TryGetValue throws on a null key.
			get { return key != null && entries.TryGetValue(key, out var token) ? token : Null; }
			// A null key throws here, as Dictionary's indexer does, and an existing key is
			// overwritten.
			set { entries[key] = value ?? Null; }
		}

		public override bool HasValues
		{
			get { return entries.Count > 0; }
		}

		public int Count
		{
			get { return entries.Count; }
		}

		public void Add<T>(string key, T value)
		{
			// Dictionary.Add throws on a duplicate key, unlike the indexer setter, which
			// overwrites.
			entries.Add(key, From(value));
		}

		/// <summary>Leaves out a value equal to its default, which the reader then falls back to.</summary>
		public void Add<T>(string key, T value, T defaultValue)
		{
			// Example: Add("Patch", 0, 0) stores nothing, while Add("Patch", 3, 0) stores 3.
			if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
				Add(key, value);
		}

		public IEnumerator<KeyValuePair<string, Token>> GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
