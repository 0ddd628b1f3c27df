/*
 * Extension methods that map local 2D coordinates into world space through an ITransformProvider.
 * Each one multiplies by WorldScale, then rotates by WorldRotation using one cos/sin pair. Points
 * also get WorldPosition added, while vectors such as velocities and forces do not. The array
 * versions fill a new array and leave the input untouched, and the ref versions overwrite the
 * caller's variable.
 */
namespace QuaviBex.Game2D
{
    using System;
    using Microsoft.Xna.Framework;

    public static class ITransformProviderEx
    {
        /// <summary>
        /// Applies the world scale and then the rotation, with no translation. At rotation 0, cos =
        /// 1 and sin = 0, so (2, 3) at scale 1 stays (2, 3). At π/2, (1, 0) becomes (0, 1).
        /// </summary>
        public static Vector2 TransformVector(this ITransformProvider transform, Vector2 vector)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var s = vector*transform.WorldScale;
            return new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y);
        }

        /// <summary>
        /// This is TransformVector plus translation. At rotation 0, scale 1 and position (10, 5),
        /// the point (2, 3) becomes (12, 8).
        /// </summary>
        public static Vector2 TransformPoint(this ITransformProvider transform, Vector2 point)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var s = point*transform.WorldScale;
            return new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y) + transform.WorldPosition;
        }

        /// <summary>
        /// cos and sin are computed once for the whole array. An empty input yields an empty array.
        /// </summary>
        public static Vector2[] TransformPoints(this ITransformProvider transform, Vector2[] points)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var result = new Vector2[points.Length];
            for (var i = 0; i < result.Length; i++)
            {
                var s = points[i]*transform.WorldScale;
                result[i] = new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y) + transform.WorldPosition;
            }
            return result;
        }

        /// <summary>
        /// Writes the result back in place. EmitterContext.Emit uses this on the positions of newly
        /// spawned particles.
        /// </summary>
        public static void TransformPoint(this ITransformProvider transform, ref Vector2 point)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var s = point*transform.WorldScale;
            point = new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y) + transform.WorldPosition;
        }

        /// <summary>
        /// In-place vector form with no translation, applied to the velocities of new particles in
        /// Emit.
        /// </summary>
        public static void TransformVector(this ITransformProvider transform, ref Vector2 vector)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var s = vector*transform.WorldScale;
            vector = new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y);
        }

        /// <summary>
        /// The same loop as TransformPoints but without adding WorldPosition.
        /// </summary>
        public static Vector2[] TransformVectors(this ITransformProvider transform, Vector2[] vectors)
        {
            var cos = (float) Math.Cos(transform.WorldRotation);
            var sin = (float) Math.Sin(transform.WorldRotation);
            var result = new Vector2[vectors.Length];
            for (var i = 0; i < result.Length; i++)
            {
                var s = vectors[i]*transform.WorldScale;
                result[i] = new Vector2(cos*s.X - sin*s.Y, sin*s.X + cos*s.Y);
            }
            return result;
        }
    }
}
