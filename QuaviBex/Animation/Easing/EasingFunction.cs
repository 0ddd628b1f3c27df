/*
 * Maps normalized time through an easing curve that each subclass defines only as its ease-in
 * shape. Ease derives the ease-out, in-out and out-in variants from that single curve according to
 * Mode.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation.Easing
{
    public abstract class EasingFunction : IEasingFunction
    {
        protected abstract float EaseIn (float normalizedTime);

        public float Ease (float normalizedTime)
        {
            switch (Mode)
            {
                case EasingMode.EaseOut:
                    return EaseOut (normalizedTime);
                case EasingMode.EaseInOut:
                    // For the quadratic curve at 0.25, EaseIn(0.5)/2 gives 0.125; at 0.75, 0.5 +
                    // EaseOut(0.5)/2 gives 0.875.
                    if (normalizedTime < 0.5f)
                        return EaseIn (normalizedTime*2f)/2f;
                    return 0.5f + EaseOut ((normalizedTime - 0.5f)*2f)/2f;
                case EasingMode.EaseOutIn:
                    if (normalizedTime < 0.5f)
                        return EaseOut (normalizedTime*2f)/2f;
                    return 0.5f + EaseIn ((normalizedTime - 0.5f)*2f)/2f;
                // EaseIn and any other mode value fall through to the plain curve.
                default:
                    return EaseIn (normalizedTime);
            }
        }

        private float EaseOut (float normalizedTime)
        {
            // Mirrors the curve in both axes; for the quadratic curve, 0.5 gives 1 - 0.25 = 0.75.
            return 1.0f - EaseIn (1.0f - normalizedTime);
        }

        [ContentSerializer (Optional = true)]
        public EasingMode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Parameterless construction defaults Mode to EaseInOut, and CircleEase only has this
        /// constructor.
        /// </summary>
        public EasingFunction () : this (EasingMode.EaseInOut)
        {
        }

        protected EasingFunction (EasingMode mode)
        {
            Mode = mode;
        }
    }

    public class QuadraticEase : EasingFunction
    {
        protected override float EaseIn (float normalizedTime)
        {
            return normalizedTime*normalizedTime;
        }

        public QuadraticEase ()
        {
        }

        public QuadraticEase (EasingMode mode)
            : base (mode)
        {
        }
    }

    public class CircleEase : EasingFunction
    {

        protected override float EaseIn (float normalizedTime)
        {
            // Inputs above 1 make the square root argument negative, giving NaN.
            return 1.0f - (float) Math.Sqrt (1.0f - normalizedTime*normalizedTime);
        }
    }

}
