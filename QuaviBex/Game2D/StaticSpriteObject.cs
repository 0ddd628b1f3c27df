/*
 * Wraps a StaticSpriteComponent built from a file, layer and origin as a 2D game object; Visible
 * forwards to that component.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex.Game2D
{
	public class StaticSpriteObject : GameObject2D
	{
		public StaticSpriteComponent Sprite { get; private set; }

		public bool Visible
		{
			get { return Sprite.Visible; }
			set { Sprite.Visible = value; }
		}

		public StaticSpriteObject(string filename, Vector2? size, int layer, Vector2 origin)
		{
			Sprite = new StaticSpriteComponent(filename, layer, origin);
			// A null size leaves the component's own Size untouched.
			if (size.HasValue)
				Sprite.Size = size.Value;
			Components.AddComponent(Sprite);
		}

		public StaticSpriteObject(string filename, Vector2? size, int layer = 0)
			: this(filename, size, layer, Vector2.Zero)
		{ }
	}
}
