using Microsoft.Xna.Framework;

namespace QuaviBex.Game2D
{
	/// <summary>
	/// An <see cref="AnimatedSpriteObject"/> manipulates an <see cref="AnimatedSpriteComponent"/> component to provide
	/// animated behaviors for a 2d object.
	/// </summary>
	public class AnimatedSpriteObject : GameObject2D
	{

		/// <summary>
		/// The attached <see cref="AnimatedSpriteComponent"/> that manages the animated effect for the object.
		/// </summary>
		public AnimatedSpriteComponent Sprite {get; private set; }

		/// <summary>
		/// Create an animated 2d game object.
		/// </summary>
		/// <param name="animation">The name of an <see cref="ReferencedAnimation"/> that describes the animated sprite.</param>
		public AnimatedSpriteObject(string animation)
		{
			// Sprite is assigned inside the call, so it is already set when AddComponent runs.
			Components.AddComponent(Sprite = new AnimatedSpriteComponent(animation));
		}
	}
}
