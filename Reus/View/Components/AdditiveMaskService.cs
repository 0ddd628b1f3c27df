using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.View.Components
{
	/// <summary>
	/// Holds the mask layers of the backdrop and background strips, drawn with the additive mask
	/// sprite effect just in front of their strip.
	/// </summary>
	public class AdditiveMaskService : IAdditiveMaskService
	{
		public AdditiveMaskService(GraphicsDevice graphicsDevice, ContentManager content)
		{
			var effect = content.Load<Effect>("Effects/AdditiveMaskSprite");
			this.BackdropMasks = new AdditiveMaskLayer(effect, 21);
			this.BackgroundMasks = new AdditiveMaskLayer(effect, 11);
		}

		public AdditiveMaskLayer BackdropMasks { get; private set; }

		public AdditiveMaskLayer BackgroundMasks { get; private set; }
	}
}
