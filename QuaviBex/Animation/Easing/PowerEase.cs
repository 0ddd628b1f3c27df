namespace QuaviBex.Animation.Easing
{
    /// <summary>
    /// AnimationEasingFunction that raises the normalized time to a specified power.
    /// </summary>
    public class PowerEase : EasingFunction
    {
        /// <summary>
        /// Raises the input value by the specified power. 
        /// </summary>
        protected override float EaseIn(float normalizedTime)
        {
            // E.g. Power 2 at time 0.5 gives 0.25. Power left at 0 gives 1 at every time.
            return (float) System.Math.Pow(normalizedTime, Power);
        }

        /// <summary>
        /// Gets/Sets the power to raise the normalized time value to.
        /// </summary>
        public float Power { get; set; }
    }
}
