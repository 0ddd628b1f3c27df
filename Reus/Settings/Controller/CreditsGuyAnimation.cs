/*
 * Animates a villager on the credits screen, built from stacked sprite layers that walk across
 * together. Initialize picks a random sex and a body and head number from that sex's lists. It
 * then starts one controller for each animation component that the chosen GuyAnimation contains,
 * and each controller writes its own sprite property. All controllers get the same speed and the
 * same random start offset, so the layers stay in step. Draw uses the animal animation's time
 * window and movement, then advances every controller and draws each layer at Location.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Settings.View;
using Reus.View.Civilizations;
using static Reus.View.Civilizations.GuyRep;
using Reus.Model;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Graphics;

#endregion

namespace Reus.Settings.Controller
{
    public class CreditsGuyAnimation : ICreditAnimation, ICreditSidebarItem
    {
        /// <summary>
        /// Body and head numbers allowed for each sex; head 7 appears in both head lists.
        /// </summary>
        private static int[] MaleBodies = new[] {1, 2, 3, 4, 5, 12, };
        private static int[] FemaleBodies = new[] {7, 9, 11, 13, 14, };
        private static int[] MaleHeads = new[] { 1, 2, 3, 4, 7 };
        private static int[] FemaleHeads = new[] { 5, 6, 7};


        private AnimationClip<TextureAtlasSprite> animationClip;
        private TextureAtlas guyAtlas;
        private List<AnimationController> currentControllers;
        private List<AnimationProperty<TextureAtlasSprite>> properties;

        bool male = true;

        /// <summary>
        /// One layer per GuyAnimationComponent value. Initialize fills these before StartAnimation
        /// reads them.
        /// </summary>
        private Dictionary<GuyAnimationComponent, AnimationLayer> AnimationLayers;

        private int body;
        private int head;


        #region ICreditAnimation Members

        public string Animation { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan StopTime { get; set; }

        public Vector2 Location { get; set; }

        public Vector2 Scale { get; set; }

        public CreditsAnimalAnimation.CreditsDirection Direction { get; set; }

        public float SpeedFactor { get; set; }

        public Dictionary<string, GuyAnimation> GuyAnimations { get; set; }

        public void Initialize(ContentManager contentManager, IAnimationService animationManager)
        {
            currentControllers = new List<AnimationController>();
            guyAtlas = contentManager.Load<TextureAtlas>("Textures/Villagers/Villagers");
            properties = new List<AnimationProperty<TextureAtlasSprite>>();

            AnimationLayers = new Dictionary<GuyAnimationComponent, AnimationLayer>();
            
            male = RandomHelper.NextBool();

            int[] bodies = male ? MaleBodies : FemaleBodies;
            int[] heads = male ? MaleHeads : FemaleHeads;

            int randomBody = bodies[RandomHelper.NextInt32(0, bodies.Length)];
            int randomHead = heads[RandomHelper.NextInt32(0, heads.Length)];

            // Each number becomes its index in the sorted, duplicate-free union of both lists. The
            // bodies give 1, 2, 3, 4, 5, 7, 9, 11, 12, 13, 14, so body 12 becomes index 8; the
            // heads give 1 to 7, so head 7 becomes index 6.
            body = MaleBodies.Concat(FemaleBodies).Distinct().OrderBy(i => i).ToList().IndexOf(randomBody);
            head = MaleHeads.Concat(FemaleHeads).Distinct().OrderBy(i => i).ToList().IndexOf(randomHead);

            foreach (GuyAnimationComponent component in Enum.GetValues(typeof (GuyAnimationComponent)))
            {
                AnimationLayers.Add(component, new AnimationLayer());
            }

            // The service must be an AnimationManager or the cast throws, and GuyAnimations must
            // hold the Animation key.
            StartAnimation(Animation, (AnimationManager) animationManager, GuyAnimations[Animation]);

            // One offset of 0 to 3 seconds is shared by all controllers, so every layer shows the
            // matching frame.
            var startTime = TimeSpan.FromSeconds(RandomHelper.NextDouble(0, 3));
            currentControllers.ForEach(c =>
                                           {
                                               // SpeedFactor 50 gives playback speed 0.5, the same
                                               // rate the animal uses.
                                               c.Speed = SpeedFactor/100f;
                                               c.Time = startTime;
                                           });
        }

        /// <summary>
        /// Starts the index-0 entry of each component that guyAnimation contains. Components it
        /// lacks get no controller and no property, so they are never drawn.
        /// </summary>
        private void StartAnimation(string animation, AnimationManager animationManager, GuyAnimation guyAnimation)
        {
            currentControllers.Clear();

            foreach (GuyAnimationComponent component in Enum.GetValues(typeof (GuyAnimationComponent)))
            {
                AnimationLayer controller = AnimationLayers[component];
                if (guyAnimation.Contains(component))
                {
                    var property = new AnimationProperty<TextureAtlasSprite>();
                    controller.Controller = animationManager.StartAnimation(guyAnimation[component, 0], property, null);
                    currentControllers.Add(controller.Controller);
                    properties.Add(property);
                }
            }
        }

        public float GetWidth(float width, float height)
        {
            // Reports 0 while any layer still has no sprite. Otherwise it returns the widest layer
            // texture at the level of detail chosen for the given size.
            if (properties.Any(p => p.Value == null))
            {
                return 0;
            }
            return properties.Max(p => p.Value.GetOptimalLODLevel(width, height).Texture.Width);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (gameTime.TotalGameTime < StartTime || gameTime.TotalGameTime > StopTime || StopTime == TimeSpan.Zero)
            {
                return;
            }

            int x = Direction == CreditsAnimalAnimation.CreditsDirection.Right ? 1 : -1;

            Location = new Vector2(Location.X + (x * SpeedFactor * (float)gameTime.ElapsedGameTime.TotalSeconds), Location.Y);

            // While the figure is off screen the controllers are not updated, so its animation
            // time does not advance.
            if ((Location.X + GetWidth(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height) <= 0)
                || ( Location.X >= spriteBatch.GraphicsDevice.Viewport.Width ))
            {
                return;
            }

            currentControllers.ForEach(c => c.UpdateAndApply());

            properties.ForEach(p =>
            {
                TextureAtlasLODLevel lodLevel = p.Value.GetOptimalLODLevel(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);

                // The size comes from the layer's current sprite source rectangle times Scale;
                // every layer is placed at the same Location.
                var destRect = new Rectangle((int)Location.X, (int)Location.Y, (int)(p.Value.SourceRectangle.Width * Scale.X), (int)(p.Value.SourceRectangle.Height * Scale.Y));
                var spriteEffect = SpriteEffects.None;
                if (Direction == CreditsAnimalAnimation.CreditsDirection.Left)
                {
                    spriteEffect = SpriteEffects.FlipHorizontally;
                }
                // The level of detail's Origin is the draw origin, so Location marks that anchor
                // point rather than the top-left corner; the animal uses a zero origin.
                spriteBatch.Draw(lodLevel.Texture, destRect,
                                 lodLevel.SourceRectangle, Color.White,
                                 0f, new Vector2(lodLevel.Origin.X, lodLevel.Origin.Y),
                                 spriteEffect, 0f);
            });
            
        }

        #endregion
    }
}
