using System;

namespace QuaviBex.Animation.Easing
{
    /// <summary>
    /// Represents a sinusoid shaped easing function.
    /// </summary>
    public class SineEase : EasingFunction
    {
        protected override float EaseIn(float normalizedTime)
        {
            // Equals 0 at t=0 and 1 at t=1, and starts slowly. At t=0.5 it gives 1 - sin(π/4) ≈
            // 0.293.
            return 1 - (float) Math.Sin((1 - normalizedTime) * (Math.PI / 2));
        }
    }
}
