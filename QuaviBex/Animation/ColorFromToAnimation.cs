/*
 * Animates an XNA Color from one value to another, passing start, end, duration, easing and end
 * behavior to the generic base and supplying the shared ColorTraits singleton.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;
using QuaviBex.Animation.Easing;

namespace QuaviBex.Animation
{
	public class ColorFromToAnimation : FromToAnimation<Color>
	{
		public override IAnimationValueTraits<Color> Traits
		{
			get { return Singleton<ColorTraits>.Instance; }
		}

		public ColorFromToAnimation()
		{
		}

		public ColorFromToAnimation(Color from, Color to, float duration, IEasingFunction easingFunction = null, EndBehavior endBehavior = EndBehavior.Remove)
			: base(from, to, duration, easingFunction, endBehavior)
		{
		}
	}
}
