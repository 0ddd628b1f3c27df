using Microsoft.Xna.Framework;

namespace Reus.View
{
	/// <summary>
	/// Sprite scales shared by several representations.
	/// </summary>
	public static class GameScale
	{
		public static readonly Vector2 CityBuildings = new Vector2(0.1f);
		public const float AspectParticle = 0.25f;
	}
}
