using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using QuaviBex;
using Video = StandIns.Media.Video;
using VideoPlayer = StandIns.Media.VideoPlayer;

namespace Reus.MainMenu
{
    /// <summary>
    /// Plays the end movie full screen; when it ends, or on Escape, the main menu it came from is
    /// put back and faded in, as the credits do.
    /// </summary>
    class EndMovieComponent : DrawableGameComponent
    {
        private readonly MainMenuComponent mainMenuComponent;
        private VideoPlayer player;
        private bool started;

        public EndMovieComponent(MainMenuComponent mainMenuComponent) : base(mainMenuComponent.Game)
        {
            this.mainMenuComponent = mainMenuComponent;
        }

        private new Application Game
        {
            get { return (Application)base.Game; }
        }

        protected override void LoadContent()
        {
            player = new VideoPlayer();
            player.Play(Game.Content.Load<Video>("MainMenu/EndMovie"));
            Game.InputManager.GetKeyboard().KeyPressed += OnKeyPressed;
        }

        private void OnKeyPressed(Keys key)
        {
            if (key == Keys.Escape)
                BackToMenu();
        }

        public override void Update(GameTime gameTime)
        {
            // The player reports Stopped until its first frame, so the end is only taken once it
            // has been seen playing.
            started |= player.State == MediaState.Playing;
            if (started && player.State == MediaState.Stopped)
                BackToMenu();
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (player.State == MediaState.Stopped)
                return;

            var spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;
            spriteBatch.Begin();
            spriteBatch.Draw(player.GetTexture(), GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }

        private void BackToMenu()
        {
            Game.InputManager.GetKeyboard().KeyPressed -= OnKeyPressed;
            player.Stop();
            Game.Components.Remove(this);
            Game.Components.Add(mainMenuComponent);
            mainMenuComponent.FadeIn();
            mainMenuComponent.Shown();
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (player != null)
            {
                player.Dispose();
                player = null;
            }
            base.Dispose(disposing);
        }
    }
}
