/*
 * Animates one animal walking horizontally across the credits screen during a time window.
 * Initialize loads the animals atlas, starts that animal's looping walk clip, applies one frame
 * and then pauses it. Each Draw inside the window resumes the clip, moves Location toward
 * Direction, advances the frame and draws it at the viewport's level of detail, mirrored when
 * walking left. Location keeps changing while the animal is off screen, so it can start outside
 * the view and walk in.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using QuaviBex.Animation;
using QuaviBex.Graphics;

#endregion

namespace Reus.Settings.Controller
{
    public class CreditsAnimalAnimation : ICreditAnimation, ICreditSidebarItem
    {
        /// <summary>
        /// Walking direction, also used by the villager animation.
        /// </summary>
        public enum CreditsDirection
        {
            Left,
            Right,
        }

        private AnimationClip<TextureAtlasSprite> walkAnimation;
        private AnimationProperty<TextureAtlasSprite> property;
        private TextureAtlas animalAtlas;
        public float speed;
        private AnimationController animationController;


        #region ICreditAnimation Members

        /// <summary>
        /// Key into the model's animal definitions and prefix of the clip name: the walk clip is
        /// Animal followed by _Walk.
        /// </summary>
        public string Animal { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan StopTime { get; set; }

        public Vector2 Location { get; set; }

        /// <summary>
        /// Horizontal speed in pixels per second; divided by 100 it also sets the clip's playback
        /// rate.
        /// </summary>
        public float SpeedFactor { get; set; }

        public Vector2 Scale { get; set; }

        public CreditsDirection Direction { get; set; }

        public void Initialize(ContentManager contentManager, IAnimationService animationManager)
        {
            animalAtlas = contentManager.Load<TextureAtlas>("Textures/Assets/Animals/Animals");
            speed = ModelSettings.Instance.AnimalDefinitions[Animal].Speed;
            walkAnimation = new AnimationClip<TextureAtlasSprite>(animalAtlas.Animations[Animal + "_Walk"],
                                                                  LoopBehavior.Loop);
            property = new AnimationProperty<TextureAtlasSprite>();
            animationController = animationManager.StartAnimation(walkAnimation, property, null);
            // Applying one frame before pausing gives the property a sprite, which GetWidth and
            // GetHeight read even before the first visible Draw.
            animationController.UpdateAndApply();
            animationController.Pause();
            // SpeedFactor 100 plays the walk at normal rate and 50 at half rate; the division is
            // in float.
            animationController.Speed = SpeedFactor/100;
        }

        /// <summary>
        /// Picks the level of detail for the given size and returns the height of that level's
        /// whole texture, not of the frame's source rectangle.
        /// </summary>
        public float GetHeight(float width, float height)
        {
            TextureAtlasLODLevel lodLevel = property.Value.GetOptimalLODLevel(width, height);
            return lodLevel.Texture.Height;
        }

        public float GetWidth(float width, float height)
        {
            TextureAtlasLODLevel lodLevel = property.Value.GetOptimalLODLevel(width, height);
            return lodLevel.Texture.Width;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Nothing is drawn before StartTime, after StopTime, or at all while StopTime is zero;
            // both compare against total game time.
            if (gameTime.TotalGameTime < StartTime || gameTime.TotalGameTime > StopTime || StopTime == TimeSpan.Zero)
            {
                return;
            }

            animationController.Resume();

            int x = Direction == CreditsDirection.Right ? 1 : -1;

            // For example, SpeedFactor 120 with 0.5 s elapsed moves a left-walking animal 60
            // pixels left.
            Location = new Vector2(Location.X + (x*SpeedFactor*(float) gameTime.ElapsedGameTime.TotalSeconds), Location.Y);

            animationController.UpdateAndApply();
            // Skips drawing once the texture's right edge is at or left of 0, or its left edge is
            // at or past the viewport's right side; the move and frame advance above still happen.
            if ((Location.X + GetWidth(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height) <= 0)
                || (Location.X >= spriteBatch.GraphicsDevice.Viewport.Width))
            {
                return;
            }

            TextureAtlasLODLevel lodLevel = property.Value.GetOptimalLODLevel(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);

            // Size is the frame's source size times Scale: a 64 by 48 frame at Scale (2, 2) fills
            // 128 by 96 pixels.
            var destRect = new Rectangle((int)Location.X, (int)Location.Y, (int)(lodLevel.SourceRectangle.Width * Scale.X), (int)(lodLevel.SourceRectangle.Height * Scale.Y));
            var spriteEffect = SpriteEffects.None;
            if (Direction == CreditsDirection.Left)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
            }

            spriteBatch.Draw(lodLevel.Texture, destRect,
                             lodLevel.SourceRectangle, Color.White,
                             0f, new Vector2(0, 0),
                             spriteEffect, 0f);
        }

        #endregion
    }
}
