using System;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Graphics
{
    /// <summary>
    /// A named flip-book animation of atlas sprites: Frames lists, in play order, indices into
    /// Sprites, each shown for 1 / FramesPerSecond seconds.
    /// </summary>
    public class TextureAtlasAnimation : Animation<TextureAtlasSprite>, INamedObject
    {
        public string Name { get; set; }

        public double FramesPerSecond { get; internal set; }

        public int[] Frames { get; internal set; }

        public TextureAtlasSprite[] Sprites { get; internal set; }

        public override TimeSpan TotalDuration
        {
            get { return TimeSpan.FromSeconds(Frames.Length / FramesPerSecond); }
        }

        /// <summary>
        /// Times before the start show the first frame; times at or past the end hold the last.
        /// Example: 4 frames at 8 per second show frame 2 at 0.3 s.
        /// </summary>
        public override void GetValue(TimeSpan time, ref TextureAtlasSprite defaultSource,
                                      ref TextureAtlasSprite defaultTarget, ref TextureAtlasSprite result)
        {
            int frame = MathHelper.Clamp((int)(time.TotalSeconds * FramesPerSecond), 0, Frames.Length - 1);
            result = Sprites[Frames[frame]];
        }

        public override IAnimationValueTraits<TextureAtlasSprite> Traits
        {
            get { return Singleton<TextureAtlasSpriteAnimationTraits>.Instance; }
        }
    }
}
