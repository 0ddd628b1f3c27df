using Microsoft.Xna.Framework;

namespace Reus.View.Contours
{
    public static class QuadraticCurve
    {
        #region evaluate
        /// <summary>
        /// Evaluate a quadratic curve defined by two points anchors (<paramref name="from"/>, <paramref name="end"/>) 
        /// and one control point (<paramref name="control"/>) at the position <paramref name="t"/>. 
        /// </summary>
        /// <param name="from">The start point of the curve.</param>
        /// <param name="control">The control point of the curve.</param>
        /// <param name="end">The end point of the curve.</param>
        /// <param name="t">The position.</param>
        /// <returns>The location on the curve at position <paramref name="t"/> </returns>
        /// <remarks>
        /// Evaluates a quadratic Bézier Curve: http://en.wikipedia.org/wiki/B%C3%A9zier_curve
        /// </remarks>
        public static Vector2 Evaluate(Vector2 from, Vector2 control, Vector2 end, float t)
        {
            // Quadratic Bézier form (1-t)^2*P0 + 2(1-t)t*P1 + t^2*P2; at t = 0.5 the weights are
            // 0.25, 0.5, 0.25.
            float tInverted = 1 - t;
            return tInverted * tInverted * from + 2 * tInverted * t * control + t * t * end;
        }
        #endregion

        #region evaluateTangent
        /// <summary>
        /// Evaluate the tangent of a quadratic curve defined by two points anchors (<paramref name="start"/>, <paramref name="end"/>) 
        /// and one control point (<paramref name="control"/>) at the position <paramref name="t"/>. 
        /// </summary>
        /// <param name="start">The start point of the curve.</param>
        /// <param name="control">The control point of the curve.</param>
        /// <param name="end">The end point of the curve.</param>
        /// <param name="t">The position.</param>
        /// <returns>The direction of the curve at position <paramref name="t"/> </returns>
        /// <remarks>
        /// Evaluates a quadratic Bézier Curve: http://en.wikipedia.org/wiki/B%C3%A9zier_curve
        /// </remarks>
        public static Vector2 EvaluateTangent(Vector2 start, Vector2 control, Vector2 end, float t)
        {
            float tInverted = 1 - t;
            // Derivative of the curve; its length is not normalised and it equals
            // 2*(control-start) at t = 0.
            return 2 * tInverted * (control - start) + 2 * t * (end - control);
        }
        #endregion
    }    
}
