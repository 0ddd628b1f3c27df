/*
 * Checks sprite lookup by name in a texture atlas and the choice of a sprite's detail level from
 * the size it is drawn at, on atlases and sprites built in memory. Sprite gives each level a
 * square source rectangle half the side of the one before, so a 256-wide sprite with three levels
 * has sides of 256, 128 and 64.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Graphics;
using Xunit;

namespace Game.Tests
{
    public class TextureAtlasTests
    {
        /// <summary>
        /// Atlases, sprites and their levels are made by the content reader only, so the test sets
        /// them up the way it does.
        /// </summary>
        private static TextureAtlas Atlas(params TextureAtlasSprite[] sprites)
        {
            // The true argument lets Activator use a non-public parameterless constructor.
            var atlas = (TextureAtlas)Activator.CreateInstance(typeof(TextureAtlas), true);
            foreach (var sprite in sprites)
                atlas.Sprites.Add(sprite);
            return atlas;
        }

        private static TextureAtlasSprite Sprite(string name, int width, int levels)
        {
            var lods = new TextureAtlasLODLevel[levels];
            for (var i = 0; i < levels; i++)
            {
                lods[i] = new TextureAtlasLODLevel();
                // Level i has side width >> i: for width 256, level 0 is 256, level 1 is 128,
                // level 2 is 64.
                typeof(TextureAtlasLODLevel).GetProperty(nameof(TextureAtlasLODLevel.SourceRectangle))
                    .SetValue(lods[i], new Rectangle(0, 0, width >> i, width >> i));
            }

            var sprite = new TextureAtlasSprite { Name = name };
            typeof(TextureAtlasSprite).GetProperty(nameof(TextureAtlasSprite.LODLevels)).SetValue(sprite, lods);
            return sprite;
        }

        [Fact]
        public void SpriteIsFoundByName()
        {
            var grass = Sprite("grass", 64, 1);
            var atlas = Atlas(Sprite("stone", 64, 1), grass);

            // Same, not Equal: the lookup must hand back the very sprite that was added.
            Assert.Same(grass, atlas.Sprites["grass"]);
        }

        [Fact]
        public void MissingSpriteIsNotFound()
        {
            var atlas = Atlas(Sprite("grass", 64, 1));

            // TryGet reports a missing name by returning false, while the indexer throws for one.
            Assert.False(atlas.Sprites.TryGet("sand", out _));
            // The sprite component falls back to its placeholder on this exception.
            Assert.Throws<KeyNotFoundException>(() => atlas.Sprites["PLACEHOLDER"]);
        }

        [Fact]
        public void DetailLevelFollowsTheDrawnSize()
        {
            var sprite = Atlas(Sprite("tree", 256, 3)).Sprites["tree"];

            // A 40 by 40 area gets level 2, whose 64-pixel side is the smallest; a 300 by 200
            // area, wider than even level 0's 256, gets level 0.
            Assert.Same(sprite.LODLevels[2], sprite.GetOptimalLODLevel(new RectangleF(10, 10, 40, 40)));
            Assert.Same(sprite.LODLevels[0], sprite.GetOptimalLODLevel(new RectangleF(0, 0, 300, 200)));
        }
    }
}
