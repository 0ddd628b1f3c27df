/*
 * Animates a Vector4 toward a target over a duration with optional easing, passing these to the
 * generic base and supplying the shared Vector4Traits singleton.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
	public class Vector4TargetAnimation : TargetAnimation<Vector4>
	{
		public override IAnimationValueTraits<Vector4> Traits
		{
			get { return Singleton<Vector4Traits>.Instance; }
		}

		public Vector4TargetAnimation()
		{
		}

		public Vector4TargetAnimation(Vector4 target, float duration, IEasingFunction ease = null)
			: base(target, duration, ease)
		{
		}
	}
}
