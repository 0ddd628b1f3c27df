namespace Reus.View.Civilizations
{
    using System.Collections;
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Game;
    using QuaviBex.Game2D;

    /// <summary>
    /// Fades its owner out after a given duration and destroys it afterwards.
    /// </summary>
    internal class FadeAfterDuration : Behavior
    {
        private readonly float duration;

        private readonly float fadeDuration;

        private IAnimationService animationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FadeAfterDuration"/> class.
        /// </summary>
        /// <param name="duration">The seconds before fading starts.</param>
        /// <param name="fadeDuration">The seconds the fade takes.</param>
        public FadeAfterDuration(float duration, float fadeDuration)
        {
            this.duration = duration;
            this.fadeDuration = fadeDuration;
        }

        /// <summary>
        /// The countdown begins when the owner loads, not when this behaviour is created.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();
            this.animationService = this.Owner.Environment.Services.GetService<IAnimationService>();
            this.StartCoroutine(this.DestroyAfter(this.duration), null);
        }

        private IEnumerator DestroyAfter(float seconds)
        {
            yield return new WaitForSeconds(this.Owner.Environment, seconds);

            // Animates the owner's tint to transparent with an ease-in, so the fade speeds up near
            // its end.
            AnimationController controller = this.animationService.StartAnimation(
                new ColorTargetAnimation(Color.Transparent, this.fadeDuration, new QuadraticEase(EasingMode.EaseIn)),
                this.Owner.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta),
                null);
            controller.AnimationFinished += this.OnFadeFinished;
        }

        private void OnFadeFinished(object sender, AnimationFinishedEventArgs e)
        {
            // Owner is destroyed only after the fade completes; unloading earlier skips this.
            this.Owner.Destroy();
        }
    }
}
