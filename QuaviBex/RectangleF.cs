using Microsoft.Xna.Framework;

namespace QuaviBex
{
    /// <summary>
    /// A rectangle with float coordinates; X and Y are the top-left corner.
    /// </summary>
    public struct RectangleF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float Top { get { return Y; } }

        public float Right { get { return X + Width; } }

        public Vector2 Location { get { return new Vector2(X, Y); } }

        public Vector2 Size { get { return new Vector2(Width, Height); } }

        /// <summary>
        /// The left and top edges are inside and the right and bottom edges are not, as with
        /// <see cref="Rectangle.Contains(float, float)"/>.
        /// </summary>
        public bool Contains(float x, float y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        /// <summary>
        /// Truncates each value to a whole number.
        /// </summary>
        public Rectangle ToRectangle()
        {
            return new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
        }
    }
}
