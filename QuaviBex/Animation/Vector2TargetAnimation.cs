/*
 * Specializes the generic target animation for Vector2, supplying Vector2Traits as its value
 * operations and passing target, duration and optional easing to the base.
 */
using QuaviBex.Animation.Easing;
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
	public class Vector2TargetAnimation : TargetAnimation<Vector2>
	{
		public override IAnimationValueTraits<Vector2> Traits
		{
			get { return Vector2Traits.Instance; }
		}

		public Vector2TargetAnimation()
		{
		}

		public Vector2TargetAnimation(Vector2 target, float duration, IEasingFunction ease = null)
			: base(target, duration, ease)
		{
		}
	}
}
