/*
 * Adapts an animation service to the ticker interface: the mind phase advances animations by the
 * game time, and the state phase applies their results.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Game2D;

namespace QuaviBex.Animation
{
    public class AnimationTicker : ITickable
    {
        public IAnimationService service;

        public AnimationTicker(IAnimationService animation)
        {
            this.service = animation;
        }

        public void UpdateMind(GameTime gameTime)
        {
            this.service.Update(gameTime);
        }

        public void UpdateState(GameTime gameTime)
        {
            this.service.Apply();
        }
    }
}
