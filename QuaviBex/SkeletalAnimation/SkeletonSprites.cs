using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.SkeletalAnimation
{
    public class SkeletonSprites
    {
        /// <summary>
        /// Maps a sprite name to its position in sprites; an unknown name makes GetIndex throw
        /// KeyNotFoundException.
        /// </summary>
        internal Dictionary<string, int> name2Int;
        /// <summary>
        /// Every index accessor reads this array directly, so an index out of range throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal Sprite[] sprites;

        internal struct Sprite
        {
            public string name;
            public int index;
            public int joint;
            public Rectangle sourceRect;
            public Vector2 origin;
            public Texture2D image;
            public bool isVisible;
            public int renderOrder;
        }

        /// <summary>
        /// Internal so that only this assembly can create and fill the lookup tables.
        /// </summary>
        internal SkeletonSprites()
        {
        }

        /// <summary>
        ///  Returns the number of sprites in the skeleton.
        /// </summary>
        public int GetNumberOfSprites() { return sprites.Length; }

        /// <summary>
        ///  Returns the sprite's index based on the sprite's name.
        /// </summary>
        public int GetIndex(string name) { return name2Int[name]; }

        /// <summary>
        ///  Given a sprite index returns the sprite's name.
        /// To reference sprites in your code use GetIndex.
        /// </summary>
        public string GetName(int spriteIndex) { return sprites[spriteIndex].name; }

        /// <summary>
        ///  Given a sprite index returns the joint this sprite is attached to.
        /// </summary>
        public int GetJoint(int spriteIndex) { return sprites[spriteIndex].joint; }

        /// <summary>
        ///  Given a sprite index returns true if the sprite is in the bind
        /// pose. If false the sprite is hidden in the bind pose.
        /// </summary>
        public bool IsBindPoseVisible(int spriteIndex) { return sprites[spriteIndex].isVisible; }

        /// <summary>
        ///  Given a sprite index returns the image and source rectangle associated with this sprite.
        /// </summary>
        public void GetSpriteImage(int spriteIndex, out Texture2D texture, out Rectangle sourceRect)
        {
            texture = sprites[spriteIndex].image;
            sourceRect = sprites[spriteIndex].sourceRect;
        }

        /// <summary>
        /// Returns the stored origin for the sprite at this index.
        /// </summary>
        public Vector2 GetOrigin(int spriteIndex)
        {
            return sprites[spriteIndex].origin;
        }

        /// <summary>
        ///  Given a sprite index returns value indicating where in the back to
        /// front ordering it should be placed.
        /// </summary>
        public int GetRenderOrder(int spriteIndex) { return sprites[spriteIndex].renderOrder; }
    }
}
