using System;

namespace QuaviBex.Animation.Easing
{
    /// <summary>
    /// Represents the type of bounce used for animation.
    /// </summary>
    public class BounceEase : EasingFunction
    {
        /// <summary>
        /// When overridden in a derived class, returns normalized (0 to 1) time
        /// that is the result of the normalized time argument passed into the ease function.
        /// </summary>
        /// <param name="normalizedTime">Normalized time (0 to 1)</param>
        /// <returns>Normalized time.</returns>
        protected override float EaseIn(float normalizedTime)
        {
            // Bounce k spans (1-b^k)/(1-b) to (1-b^(k+1))/(1-b), and div is the total length with
            // the last span halved. With the defaults (b=2, 3 bounces) s=8 and div=11, so time
            // runs 0 to 11.
            float s = (float)Math.Pow(bounciness, bounces);
            float diff = 1.0f - bounciness;
            float div = diff == 0 ? bounces + 0.5f : (1.0f - s) / diff + s * 0.5f;

            float time = normalizedTime * div;

            // Inverts the geometric sum to find the span that time falls in: time 5 gives
            // floor(log2 6)=2, the span 3 to 7.
            float bounce = diff == 0 ? (float)Math.Floor(time) : (float)Math.Floor(Math.Log(-time * (1.0f - bounciness) + 1, bounciness));

            float start = diff == 0 ? bounce : (1.0f - (float)Math.Pow(bounciness, bounce)) / diff;
            float stop = diff == 0 ? bounce + 1.0f : (1.0f - (float)Math.Pow(bounciness, bounce + 1.0f)) / diff;
            float wave = (start + stop) / 2.0f;

            float p = time - wave;
            float q = p / (stop - wave);

            // q runs -1 to 1 across a span, so each bounce is a parabola, shrunk by 1/b per bounce
            // left. t=0 gives 0, and t=1 gives bounce 3, q=0, result 1.
            float result = (float)Math.Pow(1 / bounciness, bounces - bounce) * (1f - q * q);
            return result;
        }

        int bounces = 3;
        /// <summary>
        /// Gets or sets the number of bounces.
        /// </summary>
        public int Bounces
        {
            get { return bounces; }
            set { bounces = Math.Max(0, value); }
        }

        float bounciness = 2.0f;
        /// <summary>
        /// Gets or sets the bounciness.
        /// </summary>
        public float Bounciness
        {
            get { return bounciness; }
            set { bounciness = Math.Max(1, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BounceEase"/> class.
        /// </summary>
        public BounceEase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BounceEase"/> class.
        /// </summary>
        /// <param name="bounces">bounces count.</param>
        /// <param name="bounciness">bounciness.</param> 
        public BounceEase(int bounces, float bounciness = 2.0f)
        {
            Bounces = bounces;
            Bounciness = bounciness;
        }
    }
}
