using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View
{
	/// <summary>
	/// Attaches particle effects (from Particles/Particles/) to view objects.
	/// </summary>
	internal static class GameObjectHelper
	{
		/// <summary>
		/// A child object placed by transform that runs the effect at the given scale until removed.
		/// </summary>
		public static GameObject AttachPfx(GameObject parent, TransformComponent transform, string effectName, float scale)
		{
			var effect = new GameObject(effectName);
			effect.Components.AddComponent(transform);
			effect.Components.AddComponent(new ParticleSystemComponent("Particles/Particles/" + effectName, RenderLayers.Units + 1));
			effect.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(scale));
			parent.Children.Add(effect);
			return effect;
		}

		/// <summary>
		/// Like AttachPfx, but the effect removes itself once its particles are gone.
		/// </summary>
		public static GameObject AttachTempPfx(GameObject parent, TransformComponent transform, string effectName, float scale)
		{
			var effect = AttachPfx(parent, transform, effectName, scale);
			effect.Components.FindComponent<ParticleSystemComponent>().DestroyOnEmpty = true;
			return effect;
		}
	}
}
