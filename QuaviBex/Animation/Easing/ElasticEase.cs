/*
 * Computes an elastic ease-in curve, where a sine wave's amplitude grows from zero toward one over
 * normalized time. The two setters clamp the number of waves and the growth rate at zero.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation.Easing
{
    public class ElasticEase : EasingFunction
    {
        int oscillations = 3;
        float springiness = 3;

        protected override float EaseIn(float normalizedTime)
        {
            float oscillationCount = Math.Max(0, Oscillations);
            float springiness = Springiness;
            // The extra quarter cycle makes the sine peak at time 1, since sin(2π·(n+0.25)) = 1.
            // With 3 oscillations, cycles is 3.25.
            float cycles = oscillationCount + 0.25f;
            float envelope;

            // A springiness of zero would divide by e^0 − 1 = 0, so the envelope becomes linear
            // instead. Otherwise it rises exponentially from 0 at t=0 to 1 at t=1.
            if (springiness == 0)
                envelope = normalizedTime;
            else
                envelope = (((float)Math.Exp((springiness * normalizedTime)) - 1) / (((float)Math.Exp(springiness) - 1)));

            return (float)(envelope * Math.Sin(((Math.PI * 2) * cycles) * normalizedTime));
        }

        /// <summary>
        /// Gets or sets the number of oscillations.
        /// </summary>
        public int Oscillations
        {
            get { return this.oscillations; }
            set { this.oscillations = Math.Max(0, value); }
        }

        /// <summary>
        /// Gets or sets the amount of decay of the elastic effect close to the end of the animation.
        /// </summary>
        public float Springiness
        {
            get { return this.springiness; }
            set { this.springiness = Math.Max(value, 0f); }
        }

        public ElasticEase()
            : base()
        {
        }

        /// <summary>
        /// By default this gives three oscillations, springiness 3 and ease-in-out mode, and the
        /// mode is handed to the base class.
        /// </summary>
        public ElasticEase(int oscillations, float springiness = 3f, EasingMode mode = EasingMode.EaseInOut)
            : base(mode)
        {
            this.oscillations = oscillations;
            this.springiness = springiness;
        }

    }
}
