/*
 * Pairs a theme texture's name with its loaded Texture2D.
 */
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.UI.Rendering
{
	public class ThemeTexture : INamedObject
	{
		public string Name { get; internal set; }
		public Texture2D Texture { get; internal set; }
	}
}
