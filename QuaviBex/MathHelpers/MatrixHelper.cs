using Microsoft.Xna.Framework;

namespace QuaviBex.MathHelpers
{
    /// <summary>
    /// Builds 2D transform matrices that scale, then rotate (radians), then translate.
    /// </summary>
    public static class MatrixHelper
    {
        public static Matrix CreateTransform(Vector2 position, Vector2 scale, float rotation)
        {
            return Matrix.CreateScale(scale.X, scale.Y, 1) *
                   Matrix.CreateRotationZ(rotation) *
                   Matrix.CreateTranslation(position.X, position.Y, 0);
        }

        /// <summary>
        /// Undoes <see cref="CreateTransform"/>; the scale must not be zero.
        /// </summary>
        public static Matrix CreateInverseTransform(Vector2 position, Vector2 scale, float rotation)
        {
            return Matrix.CreateTranslation(-position.X, -position.Y, 0) *
                   Matrix.CreateRotationZ(-rotation) *
                   Matrix.CreateScale(1f / scale.X, 1f / scale.Y, 1);
        }
    }
}
