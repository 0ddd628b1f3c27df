using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace QuaviBex.Extensions
{
    /// <summary>Vector extensions.</summary>
    public static class VectorEx
    {
        /// <summary>Convert a vector3 to a vector2 with X and Y from the Vector3</summary>
        public static Vector2 ToVector2(this Vector3 source)
        {
            // Z is dropped, so the result lies in the XY plane.
            return new Vector2(source.X, source.Y);
        }

        /// <summary>Gets a vector perpendicular to the current.</summary>
        public static Vector2 Perpendicular(this Vector2 source)
        {
            // Rotates 90 degrees counterclockwise in standard axes, e.g. (1, 0) gives (0, 1);
            // length is kept.
            return new Vector2(-source.Y, source.X);
        }

        /// <summary>Gets a normalized version of the vector.</summary>
        public static Vector2 Normalized(this Vector2 source)
        {
            // A zero vector yields NaN components, so check with IsNaN when the input can be zero.
            return Vector2.Normalize(source);
        }

        /// <summary>Gets whether either property is a NaN value.</summary>
        public static bool IsNaN(this Vector2 source)
        {
            return float.IsNaN(source.X) || float.IsNaN(source.Y);
        }

        /// <summary>Scales a vector and rotates it by the given angle.</summary>
        public static Vector2 TransformNormal(this Vector2 source, Vector2 scale, float rotation)
        {
            var cos = Math.Cos((double)rotation);
            var sin = Math.Sin((double)rotation);
            // Scaling is applied per component before rotating, so non-uniform scale stretches
            // along the original axes.
            var scaled = source * scale;
            // Despite the name, the length is the scaled length, not one.
            return new Vector2(
                (float)((cos * scaled.X) - (sin * scaled.Y)),
                (float)((sin * scaled.X) + (cos * scaled.Y))
            );
        }

        /// <summary>Rotates the point.</summary>
        public static Vector2 Rotate(this Vector2 source, float rotation)
        {
            // Math works in double; results are cast back to float, so repeated rotations may
            // drift slightly.
            var cos = Math.Cos((double)rotation);
            var sin = Math.Sin((double)rotation);
            return new Vector2(
                (float)(cos * source.X - sin * source.Y),
                (float)(sin * source.X + cos * source.Y)
            );
        }

        /// <summary>Rotate a point by using the sin and cos of the angle. Useful when rotating many points by the same amount.</summary>
        public static Vector2 Rotate(this Vector2 source, float sinAngle, float cosAngle)
        {
            // The caller must pass Sin and Cos of the same angle, or the vector is also scaled or
            // skewed.
            return new Vector2(
                (float)(cosAngle * source.X - sinAngle * source.Y),
                (float)(sinAngle * source.X + cosAngle * source.Y)
            );
        }

        /// <summary>Rotates the point in the opposite direction.</summary>
        public static Vector2 InverseRotate(this Vector2 source, float rotation)
        {
            var cos = Math.Cos((double)rotation);
            var sin = Math.Sin((double)rotation);
            // Uses the transposed matrix, so InverseRotate(Rotate(v, a), a) returns v up to
            // rounding.
            return new Vector2(
                (float)(cos * source.X + sin * source.Y),
                (float)(-sin * source.X + cos * source.Y)
            );
        }

        /// <summary>Rotate a point in the opposite direction by using the sin and cos of the angle. Useful when rotating many points by the same amount.</summary>
        public static Vector2 InverseRotate(this Vector2 source, float sinAngle, float cosAngle)
        {
            return new Vector2(
                (float)(cosAngle * source.X + sinAngle * source.Y),
                (float)(-sinAngle * source.X + cosAngle * source.Y)
            );
        }
    }
}
