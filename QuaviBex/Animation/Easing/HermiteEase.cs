/*
 * Eases with the cubic (3t² − t³) / 2, which maps 0 to 0 and 1 to 1 and gives 0.3125 at t = 0.5.
 * The mode defaults to EaseInOut.
 */
namespace QuaviBex.Animation.Easing
{
    public class HermiteEase : EasingFunction
    {
        public HermiteEase(EasingMode mode = EasingMode.EaseInOut)
            : base(mode)
        {
        }

        protected override float EaseIn(float normalizedTime)
        {
            float t = normalizedTime * normalizedTime;
            float t2 = t * normalizedTime;

            return (3.0f * t - t2) / 2.0f;
        }
    }
}
