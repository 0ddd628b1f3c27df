/*
 * A named texture-atlas entry holding an array of level-of-detail images. Level 0 supplies the
 * source rectangle, origin and texture the sprite exposes directly, and GetOptimalLODLevel picks a
 * level from a draw size.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace QuaviBex.Graphics
{
    public class TextureAtlasSprite : INamedObject
    {
        public String Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the atlas entry's source rectangle.
        /// </summary>
        public Rectangle SourceRectangle
        {
            get { return LODLevels[0].SourceRectangle; }
        }

        /// <summary>
        /// Gets the origin of the sprite.
        /// </summary>
        public Vector2 Origin
        {
            get { return LODLevels[0].Origin; }
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D Texture
        {
            get { return LODLevels[0].Texture; }
        }

        public TextureAtlasLODLevel[] LODLevels
        {
            get;
            internal set;
        }

        /// <summary>
        /// The larger ratio of source size to drawn size chooses the level: its base-2 log is
        /// truncated toward zero and clamped to the available levels. Example: 256×128 drawn at
        /// 64×64 gives ratios 4 and 2; log2 4 = 2, so level 2 is used if three levels exist.
        /// Drawing larger than the source gives a negative log, which is clamped to 0.
        /// </summary>
        public TextureAtlasLODLevel GetOptimalLODLevel(Vector2 screenSize)
        {                          
            var relSize = new Vector2(SourceRectangle.Width, SourceRectangle.Height) / screenSize;
            var largestSize = Math.Max(Math.Abs(relSize.X), Math.Abs(relSize.Y));
            int lodIndex = (int)Math.Log(largestSize, 2);
            if (lodIndex >= LODLevels.Length)
                lodIndex = LODLevels.Length - 1;
            if (lodIndex < 0)
                lodIndex = 0;
            return LODLevels[lodIndex];
        }

        public TextureAtlasLODLevel GetOptimalLODLevel(float width, float height)
        {
            return GetOptimalLODLevel(new Vector2(width, height));
        }

        public TextureAtlasLODLevel GetOptimalLODLevel(Rectangle destRect)
        {
            return GetOptimalLODLevel(new Vector2(destRect.Width, destRect.Height));
        }

        public TextureAtlasLODLevel GetOptimalLODLevel(RectangleF destRect)
        {
            return GetOptimalLODLevel(new Vector2(destRect.Width, destRect.Height));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
