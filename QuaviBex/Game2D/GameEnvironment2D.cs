/*
 * Builds a 2D game environment that owns a ticker, a render manager, a collision manager and an
 * animation manager. The constructor registers these in the environment's service container,
 * together with the graphics device, content manager and audio manager, so components can look
 * them up by type. It then loads render content. Each Update call ticks the ticker first and then
 * advances and applies animations, in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Animation;
using QuaviBex.Audio;
using QuaviBex.Collision;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;

namespace QuaviBex.Game2D
{
    public class GameEnvironment2D : GameEnvironment
    {
        private readonly Ticker ticker = new Ticker();

        public Ticker Ticker { get { return this.ticker; } }

        private readonly RenderManager2D renderManager = new RenderManager2D();

        public RenderManager2D RenderManager { get { return this.renderManager; } }

        private readonly ICollisionService collisionService = new CollisionManager();

        public ICollisionService CollisionService { get { return this.collisionService; } }

        private readonly AudioManager audioManager;

        private readonly IAnimationService animationService = new AnimationManager();

        public GameEnvironment2D(GraphicsDevice graphicsDevice, ReferencedContentManager contentManager, AudioManager audioManager)
        {

            this.audioManager = audioManager;

            Services.AddService<IAnimationService>(this.animationService);

            Services.AddService<IGraphicsDeviceService>( new GraphicsDeviceService(graphicsDevice));
            Services.AddService<Ticker>(this.Ticker);
            Services.AddService<RenderManager2D>(this.RenderManager);
            Services.AddService<ICollisionService>(this.CollisionService);
            Services.AddService<ContentManager>(contentManager);
            // The same content manager is registered under both its base type and its own type, so
            // a lookup by either type finds it.
            Services.AddService<ReferencedContentManager>(contentManager);
            Services.AddService<AudioManager>(this.audioManager);
            
            this.renderManager.LoadContent(graphicsDevice, contentManager);
        }

        public void Update(GameTime time)
        {
            this.ticker.TickAll(time);
            this.animationService.Update(time);
            this.animationService.Apply();
        }
    }
}
