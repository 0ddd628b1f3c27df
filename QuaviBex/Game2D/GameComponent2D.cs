namespace QuaviBex.Game2D
{
    using Animation;
    using Content;
    using Game;
    using Graphics;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A game component that lazy-initializes often used services and provides
    /// access to commonly used services.
    /// </summary>
    /// <remarks>
    /// Services are initialized lazily, as it's often hard to determine
    /// the order in which game components are initialized. This class helps
    /// by initializing services on first use.
    /// </remarks>
    public class GameComponent2D : GameComponent
    {
        /// <summary>
        /// The animation service
        /// </summary>
        private IAnimationService animationService;

        /// <summary>
        /// The content manager
        /// </summary>
        private ReferencedContentManager content;

        /// <summary>
        /// The render manager
        /// </summary>
        private RenderManager2D renderManager;

        /// <summary>
        /// The ticker
        /// </summary>
        private Ticker ticker;

        /// <summary>
        /// The graphics device
        /// </summary>
        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// Gets the animation service.
        /// </summary>
        protected IAnimationService AnimationService
        {
            get
            {
                if (this.animationService == null)
                {
                    // The lookup happens on first access rather than at construction, so the
                    // service only has to be registered by then. Owner and its Environment must
                    // already be set.
                    this.animationService = this.Owner.Environment.Services.GetService<IAnimationService>();
                    if (this.animationService == null)
                    {
                        // The field stays null after a failed lookup, so each later access retries
                        // and throws again until the service is registered.
                        throw new ServiceNotFoundException("IAnimationService");
                    }
                }

                // Once found, the reference is cached, so a service registered later under the
                // same type is not picked up.
                return this.animationService;
            }
        }

        /// <summary>
        /// Gets the content manager.
        /// </summary>
        protected ReferencedContentManager Content
        {
            get
            {
                if (this.content == null)
                {
                    this.content = this.Owner.Environment.Services.GetService<ReferencedContentManager>();
                    if (this.content == null)
                    {
                        throw new ServiceNotFoundException("ReferencedContentManager");
                    }
                }

                return this.content;
            }
        }

        /// <summary>
        /// Gets the render manager.
        /// </summary>
        protected RenderManager2D RenderManager
        {
            get
            {
                if (this.renderManager == null)
                {
                    this.renderManager = this.Owner.Environment.Services.GetService<RenderManager2D>();
                    if (this.renderManager == null)
                    {
                        throw new ServiceNotFoundException("RenderManager");
                    }
                }

                return this.renderManager;
            }
        }

        /// <summary>
        /// Gets the ticker.
        /// </summary>
        protected Ticker Ticker
        {
            get
            {
                if (this.ticker == null)
                {
                    this.ticker = this.Owner.Environment.Services.GetService<Ticker>();
                    if (this.ticker == null)
                    {
                        throw new ServiceNotFoundException("Ticker");
                    }
                }

                return this.ticker;
            }
        }

        /// <summary>
        /// Gets the current device.
        /// </summary>
        protected GraphicsDevice GraphicsDevice
        {
            get
            {
                if (this.graphicsDevice == null)
                {
                    // Only the device service is required here; its GraphicsDevice is read once
                    // and cached.
                    var graphicsService = this.Owner.Environment.Services.GetService<IGraphicsDeviceService>();
                    if (graphicsService == null)
                    {
                        throw new ServiceNotFoundException("IGraphicsDeviceService");
                    }

                    // A null device is returned as is, not thrown. Because the field stays null,
                    // the next access looks it up again.
                    this.graphicsDevice = graphicsService.GraphicsDevice;
                }

                return this.graphicsDevice;
            }
        }
    }
}
