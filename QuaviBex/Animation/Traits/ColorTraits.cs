/*
 * Supplies the animation system's operations for Color values: channel-wise addition, blending
 * through Color.Lerp, copying, and writing a value into an animatable property. Because Color is a
 * value type, creating, recycling and resetting keep no pooled state, and the identity is
 * Color.Transparent.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex.Animation.Traits
{
	public class ColorTraits : Singleton<ColorTraits>, IAnimationValueTraits<Color>
	{
		private static readonly ColorTraits singleton = new ColorTraits();

		public void Add(ref Color a, ref Color b, ref Color result)
		{
			result = new Color(a.R + b.R, a.G + b.G, a.B + b.B, a.A + b.A);
		}

		public void Interpolate(ref Color @from, ref Color to, float time, ref Color result)
		{
			result = Color.Lerp(@from, to, time);
		}

		public void Create(ref Color reference, out Color value)
		{
			value = new Color();
		}

		public void Copy(ref Color source, ref Color target)
		{
			target = source;
		}

		public void SetIdentity(ref Color identity)
		{
			identity = Color.Transparent;
		}

		public void Recycle(ref Color value)
		{
		}

		public void Set(ref Color value, IAnimatableProperty<Color> property)
		{
			property.AnimationValue = value;
		}

		public void Reset(IAnimatableProperty<Color> property)
		{
		}

		/// <summary>
		/// This overload assigns the object reference held in source.
		/// </summary>
		public void Copy(ref object source, ref object target)
		{
			target = source;
		}
	}
}
