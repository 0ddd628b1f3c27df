using System;
using System.Collections.Generic;
using System.Linq;

namespace Reus.IO
{
	/// <summary>
	/// A node of the tree the game saves and loads its state through. The plain token is the empty
	/// node, <see cref="Null" />, which missing keys and indices read as, so reads chain safely.
	/// </summary>
	public class Token
	{
		public static readonly Token Null = new Token();

		protected Token()
		{
		}

		public virtual Token this[string key]
		{
			get { return Null; }
			set { throw new InvalidOperationException("Only a TokenDictionary has keys."); }
		}

		public virtual Token this[int index]
		{
			get { return Null; }
		}

		/// <summary>True for a dictionary or list with entries.</summary>
		public virtual bool HasValues
		{
			get { return false; }
		}

		protected virtual IEnumerable<Token> Children
		{
			get { return Enumerable.Empty<Token>(); }
		}

		public T GetValue<T>()
		{
			return GetValue(default(T));
		}

		/// <summary>A dictionary or list reads as itself.</summary>
		public virtual T GetValue<T>(T defaultValue)
		{
			return this is T self && this != Null ? self : defaultValue;
		}

		public virtual T GetValue<T>(string key)
		{
			return this[key].GetValue<T>();
		}

		public T GetValue<T>(string key, T defaultValue)
		{
			return this[key].GetValue(defaultValue);
		}

		/// <summary>The entries of a list, each as T: the token itself, or its value.</summary>
		public IEnumerable<T> GetValues<T>()
		{
			return Children.Select(c => c is T t ? t : c.GetValue<T>());
		}

		/// <summary>
		/// A token as is; a shared object by reference; an <see cref="ISerializable" /> as its
		/// serialized token; anything else as a value.
		/// </summary>
		internal static Token From(object value)
		{
			if (value == null) return Null;
			if (value is Token token) return token;
			if (value is ISharedSerializableObject) return new TokenValue(value);
			if (value is ISerializable serializable) return serializable.Serialize() ?? Null;
			return new TokenValue(value);
		}
	}
}
