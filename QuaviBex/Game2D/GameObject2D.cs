/*
 * Gives 2D game objects lazy access to the animation service, content manager, 2D render manager
 * and ticker held in the environment's service container. Each property looks up its service on
 * first use and caches it in a private field. If the service is not registered, it throws
 * ServiceNotFoundException, so services must be registered before a derived object first touches
 * the property. Once a value is cached, later replacements in the container are not seen.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Collision;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;

namespace QuaviBex.Game2D
{
    public class GameObject2D : GameObject
    {
        #region Services
        private IAnimationService animationService;
        protected IAnimationService AnimationService
        {
            get
            {
                if (null == animationService)
                {
                    // A failed lookup leaves the field null, so the next access tries again
                    // instead of remembering the failure.
                    animationService = Environment.Services.GetService<IAnimationService>();
                    if (null == animationService)
                        throw new ServiceNotFoundException("IAnimationService");
                }

                return animationService;
            }
        }

        private ReferencedContentManager content;
        protected ReferencedContentManager Content
        {
            get
            {
                if (null == content)
                {
                    content = Environment.Services.GetService<ReferencedContentManager>();
                    if (null == content)
                        throw new ServiceNotFoundException("ReferencedContentManager");
                }

                return content;
            }
        }

        private RenderManager2D renderManager;
        protected RenderManager2D RenderManager
        {
            get
            {
                if(renderManager ==null)
                {
                    renderManager = Environment.Services.GetService<RenderManager2D>();
                    if (null == renderManager)
                        throw new ServiceNotFoundException("RenderManager");
                }
                return renderManager;
            }
        }

        private Ticker ticker;
        protected Ticker Ticker
        {
            get
            {
                if (ticker == null)
                {
                    ticker = Environment.Services.GetService<Ticker>();
                    if (null == ticker)
                        throw new ServiceNotFoundException("Ticker");
                }
                return ticker;
            }
        }
        #endregion
    }
}
