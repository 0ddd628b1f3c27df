/*
 * When fired, grows the asset's representation from zero scale back to its current scale through
 * an elastic-eased animation.
 */
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature.Events.Actions
{
    internal class PopAction : IEventAction
    {
        public void Fire(Asset asset, GameObject assetRep)
        {
            IAnimationService aService = assetRep.Environment.Services.GetService<IAnimationService>();
            // The target is the scale at the moment of firing. The object initializer runs after
            // the constructor, so the ease runs in EaseIn mode, not the EaseOut passed in.
            aService.StartAnimation(new Vector2FromToAnimation(Vector2.Zero,
                                                                assetRep.GetValue<Vector2>(Spatial2D.ScalePropertyMeta),
                                                                1.0f,
                                                             new ElasticEase(2, 3, EasingMode.EaseOut) { Mode = EasingMode.EaseIn })
                                            , assetRep.Properties.Get<Vector2>(Spatial2D.ScalePropertyMeta));
        }
    }
}
