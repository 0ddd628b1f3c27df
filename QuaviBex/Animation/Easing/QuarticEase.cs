/*
 * Eases in as the fourth power of normalized time, so t = 0.5 yields 0.0625. The constructor sets
 * Mode after the base constructor has run.
 */
using System;
namespace QuaviBex.Animation.Easing
{
    public class QuarticEase : EasingFunction
    {
        public QuarticEase(EasingMode mode)
        {
            Mode = mode;
        }

        protected override float EaseIn(float normalizedTime)
        {
            return (float) Math.Pow(normalizedTime, 4);
        }
    }
}
