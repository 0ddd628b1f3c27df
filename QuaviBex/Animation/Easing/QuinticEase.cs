/*
 * Eases in with time raised to the fifth power, so 0.5 maps to 0.03125.
 */
using System;

namespace QuaviBex.Animation.Easing
{
	public class QuinticEase : EasingFunction
	{
		protected override float EaseIn(float normalizedTime)
		{
			return (float) Math.Pow(normalizedTime, 5);
		}
	}
}
