using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Content;

namespace QuaviBex.Graphics
{
    /// <summary>
    /// One frame of an AnimationData: its place in the sequence and its part of the sprite sheet.
    /// A value type, so frames are copied, and an unset frame is empty.
    /// </summary>
    public struct AnimationFrame
    {
        public AnimationFrame(int index, Rectangle sourceRectangle, Vector2 origin, AssetHandle<Texture2D> texture)
            : this()
        {
            Index = index;
            SourceRectangle = sourceRectangle;
            Origin = origin;
            Texture = texture;
        }

        public int Index { get; set; }

        public Rectangle SourceRectangle { get; set; }

        public Vector2 Origin { get; set; }

        /// <summary>
        /// A swappable handle, so the sheet can be reloaded under the frames.
        /// </summary>
        public AssetHandle<Texture2D> Texture { get; set; }
    }
}
