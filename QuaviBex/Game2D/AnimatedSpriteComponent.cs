/*
 * Drives a static sprite from an animation. The animation service writes frames into an animatable
 * property, and each change copies the frame's source rectangle, texture and origin into the
 * inherited sprite properties. An animation can be given as a name or as a loaded handle. On load
 * the handle wins over the name. Starting playback replaces the stored handle, name and
 * controller.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;

namespace QuaviBex.Game2D
{
    public class AnimatedSpriteComponent : StaticSpriteComponent
    {
        /// <summary>
        /// Target of the running animation; its ValueChanged event is what pushes each new frame
        /// into the sprite.
        /// </summary>
        private readonly AnimationProperty<AnimationFrame> currentFrame;
        private AnimationController animationController;
        private string animationName;
        private AssetHandle<AnimationData> animation;

        protected string AnimationName
        {
            get { return animationName; }
            set
            {
                animationName = value;
                if (IsLoaded)
                {
                    Content.LoadSwapable<AnimationData>(animationName);
                }
            }
        }

        protected AssetHandle<AnimationData> Animation
        {
            get { return animation; }
            // Setting the handle starts it at once, looping, and also updates the stored name.
            set { animation = value; animationName = animation.Name; PlayAnimation(animation, true, true); }
        }

        #region Constructors
        public AnimatedSpriteComponent()
        {
            this.currentFrame = new AnimationProperty<AnimationFrame>();
            this.currentFrame.ValueChanged += CurrentFrameChanged;
        }

        public AnimatedSpriteComponent(string animationName) : this()
        {
            this.animationName = animationName;
        }


        public AnimatedSpriteComponent(AssetHandle<AnimationData> animation) : this()
        {
            this.animation = animation;
        }
        #endregion

        public AnimationFrame CurrentFrame { 
            get { return currentFrame.AnimationValue; }
            set { currentFrame.AnimationValue = value; }
        }

        public AnimationController CurrentAnimation
        {
            get { return animationController; }
        }

        public IAnimatableProperty<AnimationFrame> CurrentFrameAnimatable
        {
            get { return currentFrame; }
        }

        public AnimationController PlayAnimation(string name, bool resetFrame = false, bool loop = true)
        {
            return PlayAnimation(Content.LoadSwapable<AnimationData>(name), resetFrame, loop);
        }

        /// <summary>
        /// When loop is true the asset is wrapped in a clip with the maximum duration that cycles,
        /// so it keeps repeating; otherwise the raw asset plays. The returned controller is also
        /// kept as CurrentAnimation.
        /// </summary>
        public AnimationController PlayAnimation(AssetHandle<AnimationData> animation, bool resetFrame = false, bool loop = true)
        {
            this.animation = animation;
            animationName = animation.Name;

            IAnimation<AnimationFrame> toPlay = animation.Asset;
            if (loop)
            {
                toPlay = new AnimationClip<AnimationFrame>(toPlay) 
                { 
                    Duration = TimeSpan.MaxValue, 
                    LoopBehavior = LoopBehavior.Cycle
                };
            }

            // Start animation
            return animationController = AnimationService.StartAnimation(toPlay, currentFrame, null);
        }

        /// <summary>
        /// Only one source is started: a handle from the constructor takes precedence over a name,
        /// and with neither nothing plays.
        /// </summary>
        protected override void OnLoad()
        {
            if (animation != null)
            {
                PlayAnimation(animation, true, true);
                return;
            }
            if (!String.IsNullOrEmpty(animationName))
            {
                PlayAnimation(animationName, true, true);
                return;
            }
        }

        /// <summary>
        /// Setting Texture goes through the inherited setter, which also rebuilds the alpha cache
        /// when alpha hit testing is on and the sprite is loaded.
        /// </summary>
        private void CurrentFrameChanged(object sender, EventArgs e)
        {
            AnimationFrame frame = currentFrame.AnimationValue;
            this.SourceRectangle = frame.SourceRectangle;
            this.Texture = frame.Texture;
            this.Origin = frame.Origin;
        }
    }
}
