/*
 * Rebuilds a texture atlas from compiled content by reading three sections in a fixed order. First
 * comes a table of external texture references, then sprites whose level-of-detail entries point
 * into that table by index, then animations that point into the sprite list by index. Every field
 * is read by position, so the order here must match the data exactly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Graphics;

namespace QuaviBex.Content
{
    public class TextureAtlasReader : ContentTypeReader<TextureAtlas>
    {
        protected override TextureAtlas Read(ContentReader input, TextureAtlas existingInstance)
        {
            // When an existing instance is passed in, sprites and animations are appended to its
            // collections rather than replacing them.
            var atlas = existingInstance ?? new TextureAtlas();
            // Holds sprites in file order so that animations can resolve sprite indices; for
            // example, an index of 2 means the third sprite read.
            var spriteList = new List<TextureAtlasSprite>();

            var numTexture2Ds = input.ReadInt32();
            var texture2Ds = new Texture2D[numTexture2Ds];
            int i;
            for (i = 0; i < numTexture2Ds; i++)
                texture2Ds[i] = input.ReadExternalReference<Texture2D>();

            int numSprites;
            for (numSprites = input.ReadInt32(), i = 0; i < numSprites; i++)
            {
                var sprite = new TextureAtlasSprite();
                sprite.Name = input.ReadString();
                sprite.LODLevels = new TextureAtlasLODLevel[input.ReadInt32()];
                for (var j = 0; j < sprite.LODLevels.Length; j++)
                {
                    var lodLevel = sprite.LODLevels[j] = new TextureAtlasLODLevel();
                    // The index refers to texture2Ds, so it must be below numTexture2Ds or the
                    // array lookup throws.
                    lodLevel.Texture = texture2Ds[input.ReadInt32()];
                    // C# evaluates arguments left to right, so the four integers are read as X, Y,
                    // width and height in that order.
                    lodLevel.SourceRectangle = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());
                    lodLevel.Origin = new Vector2(input.ReadSingle(), input.ReadSingle());
                }

                atlas.Sprites.Add(sprite);
                spriteList.Add(sprite);
            }

            int numAnimations;
            for (numAnimations = input.ReadInt32(), i = 0; i < numAnimations; i++)
            {
                var animation = new TextureAtlasAnimation();
                animation.Name = input.ReadString();
                animation.FramesPerSecond = input.ReadDouble();

                animation.Frames = new int[input.ReadInt32()];
                for (var j = 0; j < animation.Frames.Length; j++)
                    animation.Frames[j] = input.ReadInt32();

                animation.Sprites = new TextureAtlasSprite[input.ReadInt32()];
                for (var j = 0; j < animation.Sprites.Length; j++)
                    animation.Sprites[j] = spriteList[input.ReadInt32()];

                atlas.Animations.Add(animation);
            }

            return atlas;
        }
    }
}
