/*
 * Holds one map location for a piece of junk, and saves or restores it as a single bare Vector2
 * token value.
 */
using Reus.IO;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations
{
	public class Junk : ISerializable
	{
		public Junk(Vector2 location)
		{
			this.Location = location;
		}

		internal Junk(Token token)
		{
			this.Location = token.GetValue<Vector2>(default(Vector2));
		}

		public Vector2 Location { get; set; }

		public Token Serialize()
		{
			return new TokenValue(this.Location);
		}
	}
}
