using System;
using System.Globalization;

namespace Reus.IO
{
	/// <summary>
	/// A leaf: a number, bool, string, Guid, Vector2 or a shared object.
	/// </summary>
	public class TokenValue : Token
	{
		public TokenValue(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }

		/// <summary>Numbers convert between their types (a stored float reads as an int).</summary>
		public override T GetValue<T>(T defaultValue)
		{
			if (Value is T value) return value;
			if (Value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
				return (T)Convert.ChangeType(Value, typeof(T), CultureInfo.InvariantCulture);
			return defaultValue;
		}

		/// <summary>
		/// A value has no keys: GetValue&lt;string&gt;(x) on it reads the value with x as default.
		/// </summary>
		public override T GetValue<T>(string key)
		{
			return GetValue(key is T defaultValue ? defaultValue : default(T));
		}
	}
}
