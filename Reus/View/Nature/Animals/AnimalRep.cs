/*
 * Shows one animal model as a scaled sprite that follows the model's position, faces its direction
 * of travel and switches between a walk and a hold animation. The constructor adds the sprite, an
 * optional shadow and a surface position component, and hooks the death flip. OnLoad builds both
 * clips, starts the hold clip, registers with the ticker and listens for position changes;
 * OnUnload undoes the last two. UpdateDirection restarts the animation when the direction of
 * travel changes. Tick copies position and facing to the position component on each tick, and
 * freezes the animation once the animal is dying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Animals;
using Reus.View.Components;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Nature.Animals
{
    public class AnimalRep : GameObject, IRepresentation<Animal>, ISynchronousTickable
    {
        /// <summary>
        /// Base scale for every instance; facing and death only flip the sign of its components,
        /// never their size.
        /// </summary>
        private static readonly Vector2 scale = new Vector2(1f/9f, 1f/ 9f);

        private readonly Animal animal;
        private readonly string animation;

        private AnimationController animationController;
        private readonly TextureAtlasSpriteComponent sprite;
        private AnimationClip<TextureAtlasSprite> walkAnimation;
        private AnimationClip<TextureAtlasSprite> holdAnimation;
        private SurfacePositionComponent positionComponent;

        private IndexedListNode<ISynchronousTickable> tickerEntry;

        /// <summary>
        /// Direction last used to pick a clip: -1 or 1 while moving, 0 at the goal. It starts at 0,
        /// which matches the hold clip that OnLoad starts.
        /// </summary>
        private int oldSign;

        public AnimalRep(Animal animal, string animation)
        {
            this.animal = animal;
            // On death the sprite is flipped vertically.
            this.animal.PropertyChanged[MoveableProperties.Dead] += TurnUpsideDown;
            this.animation = animation;
            this.Name = this.animal.SourceAsset.Definition.Name + ".Instance";
            float waterDepth = this.animal.SourceAsset.Definition.WaterDepth;

            // Animals with a water depth below 1 get a different render priority, and only those
            // at depth 1 or more get a shadow.
            int priority = waterDepth < 1f ? 1570 : 2500;
            this.Components.AddComponent(this.sprite = new TextureAtlasSpriteComponent("Textures/Assets/Animals/Animals", priority));
            if (waterDepth >= 1f)
            {
                this.Components.AddComponent(new ShadowComponent("GeneralPurpose/s_1", 1));
            }
            this.Components.AddComponent(this.positionComponent = new SurfacePositionComponent(this.animal.Position.X, this.animal.Position.Y, true, waterDepth));

            this.SetValue(Spatial2D.ScalePropertyMeta, scale);
        }

        private void TurnUpsideDown(object sender, EventArgs e)
        {
            // Replaces the whole scale, so any horizontal flip set by UpdateDirection is dropped
            // and the sprite faces the default side.
            this.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(scale.X, -scale.Y));
        }

        private void UpdateDirection(object sender, PropertyChangedEventArgs<MoveableProperties> e)
        {
            int sign = this.oldSign;
            if (!this.Model.OnGoal)
            {
                // A horizontal speed of zero leaves both facing and sign unchanged, so a stopped
                // animal keeps its last direction and animation.
                if (Math.Abs(this.animal.Speed.X) > float.Epsilon)
                {
                    // X scale follows only the sign of speed, e.g. speed 2 gives -1/9; Tick later
                    // sets the position component scale to ±1/9.
                    this.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(-Math.Sign(this.animal.Speed.X) * scale.X, scale.Y));
                    sign = Math.Sign(this.animal.Speed.X);
                }
            }
            else
            {
                // Reaching the goal forces sign 0, which selects the hold clip below.
                sign = 0;
            }

            // The clip restarts only when the sign changes. For example, turning from -1 to 1
            // restarts the walk clip, and reaching the goal from 1 switches to the hold clip.
            if (sign != this.oldSign)
            {
                IAnimationService animationService = this.Environment.Services.GetService<IAnimationService>();
                AnimationClip<TextureAtlasSprite> clip = sign == 0 ? this.holdAnimation : this.walkAnimation;
                this.animationController = animationService.StartAnimation(clip, this.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
                this.oldSign = sign;
            }
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            IAnimationService animationService = this.Environment.Services.GetService<IAnimationService>();

            TextureAtlasSpriteComponent sprite = this.Components.FindComponent<TextureAtlasSpriteComponent>();
            // Both clips fall back to the atlas "placeholder" animation when the atlas has no
            // "<animation>_Walk" or "<animation>_Hold" entry.
            if (sprite.Atlas.Animations.Contains(this.animation + "_Walk"))
            {
                this.walkAnimation = new AnimationClip<TextureAtlasSprite>(sprite.Atlas.Animations[this.animation + "_Walk"], LoopBehavior.Loop);
            }
            else
            {
                this.walkAnimation = new AnimationClip<TextureAtlasSprite>(sprite.Atlas.Animations["placeholder"], LoopBehavior.Loop);
            }
            if (sprite.Atlas.Animations.Contains(this.animation + "_Hold"))
            {
                this.holdAnimation = new AnimationClip<TextureAtlasSprite>(sprite.Atlas.Animations[this.animation + "_Hold"], LoopBehavior.Loop);
            }
            else
            {
                this.holdAnimation = new AnimationClip<TextureAtlasSprite>(sprite.Atlas.Animations["placeholder"], LoopBehavior.Loop);
            }
            // Starts in the hold clip, which is consistent with oldSign being 0.
            this.animationController = animationService.StartAnimation(this.holdAnimation, this.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));


            // The entry is kept so that OnUnload can take this object off the ticker.
            this.tickerEntry = this.Environment.Services.GetService<Ticker>().RegisterTickable(this);

            this.Model.PropertyChanged[MoveableProperties.Position] += UpdateDirection;
        }

        protected override void OnUnload()
        {
            this.tickerEntry.Remove();
            this.Model.PropertyChanged[MoveableProperties.Position] -= UpdateDirection;
            base.OnUnload();
        }

        #region Implementation of IRepresentation<out Animal>

        public Animal Model
        {
            get { return this.animal; }
        }

        #endregion

        #region Implementation of ISynchronousTickable

        public void Tick(GameTime gameTime)
        {
            if (!this.Model.Dying)
            {
                float speed = this.animal.Speed.X;
                if (Math.Abs(speed) > float.Epsilon)
                {
                    // Facing is the opposite of the speed's sign. For example, a speed of 3 gives
                    // an X scale of -1/9.
                    this.positionComponent.Scale = new Vector2(scale.X * -Math.Sign((double) speed), scale.Y);
                }
            }
            else
            {
                // While dying the facing is no longer updated and the animation stops, but the
                // position below is still copied.
                this.animationController.Speed = 0f;
            }
            this.positionComponent.HorizontalPosition = this.animal.Position.X;
            this.positionComponent.VerticalPosition = this.animal.Position.Y;
        }

        #endregion
    }
}
