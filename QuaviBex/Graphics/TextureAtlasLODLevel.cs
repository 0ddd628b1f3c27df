using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Graphics
{
    /// <summary>
    /// One detail level of an atlas sprite, holding its own texture, source rectangle and origin.
    /// </summary>
    public class TextureAtlasLODLevel
    {
         /// <summary>
        /// Gets the entry's source rectangle.
        /// </summary>
        public Rectangle SourceRectangle
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the origin of the entry.
        /// </summary>
        public Vector2 Origin
        {
            get; internal set;
        }

        public Texture2D Texture
        {
            get; internal set;
        }
    }
}
