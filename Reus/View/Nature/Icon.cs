using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.View.Nature
{
	/// <summary>
	/// A picture for the interface: a region of a texture.
	/// </summary>
	public struct Icon
	{
		public Texture2D Texture { get; set; }

		public Rectangle SourceRectangle { get; set; }
	}
}
