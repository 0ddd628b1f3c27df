using System;
using System.Linq;

namespace QuaviBex.MathHelpers
{
    /// <summary>
    /// Normal distribution density in one or two dimensions.
    /// </summary>
    public class Gaussian
    {
        //Arguments
        //------------------------------------------------------------
        //x = distance from the origin on the x-axis
        //y = distance from the origin on the y-axis
        //sigma = standard deviation of the Gaussian distribution

        public static float Evaluate(float x, float sigma)
        {
            // s is the variance; a zero sigma divides by zero.
            float s = sigma * sigma;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * s)) * Math.Exp(-(x * x) / (2 * s)));
        }

        public static float Evaluate(float x, float y, float sigma)
        {
            float s = sigma * sigma;
            // Two-dimensional density uses 1/(2πσ²) without a square root.
            return (float)((1.0 / (2 * Math.PI * s)) * Math.Exp(-(x * x + y * y) / (2 * s)));
        }
    }
}
