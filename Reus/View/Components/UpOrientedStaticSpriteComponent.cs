using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Components
{
	/// <summary>
	/// A sprite that always stands upright on the screen, whatever the rotation of its owner.
	/// </summary>
	public class UpOrientedStaticSpriteComponent : StaticSpriteComponent
	{
		public UpOrientedStaticSpriteComponent(string filename, int layer, Vector2 origin)
			: base(filename, layer, origin)
		{
		}

		public override void Render(ISceneCamera2D camera)
		{
			if (Texture == null)
				return;
			Vector3 right = camera.View.Right;
			RenderManager.SpriteBatch.Draw(Texture, Transform.WorldPosition, SourceRectangle, Size * Transform.WorldScale,
				(float)Math.Atan2(right.Y, right.X), Shear, Origin, TintColor, Transform.WorldDepth,
				Microsoft.Xna.Framework.Graphics.SpriteEffects.None, Transform.ApplyParallax);
		}
	}
}
