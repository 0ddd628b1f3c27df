using System;

namespace QuaviBex.Animation.Easing
{
    /// <summary>
    /// Back easing: t³ − t·A·sin(πt). It dips below 0 before reaching 1. For example, with A = 1 at
    /// t = 0.5 the value is 0.125 − 0.5 = −0.375.
    /// </summary>
    public class BackEase : EasingFunction
    {
        protected override float EaseIn(float normalizedTime)
        {
            return (float)(Math.Pow(normalizedTime, 3) - normalizedTime * Amplitude * Math.Sin(normalizedTime * Math.PI));
        }

        /// <summary>
        /// Gets or sets the amplitude to use when overshooting. Increase this to overshoot more (which is backwards, so
        /// this will shoot backwards more). Must be positive.
        /// </summary>
        public float Amplitude { get { return amplitude; } set { amplitude = Math.Max(0, value); } }
        float amplitude = 1.0f;
    }
}
