using Microsoft.Xna.Framework;
using Reus.MainMenu;

namespace Reus
{
    /// <summary>
    /// The first screen after start-up: on its first update it replaces itself with the main menu,
    /// which fades in from black.
    /// </summary>
    internal class IntroScreen : GameComponent
    {
        public IntroScreen(Application game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            var mainMenu = new MainMenuComponent(this.Game);
            this.Game.Components.Remove(this);
            this.Game.Components.Add(mainMenu);
            mainMenu.Shown();
            this.Dispose();
        }
    }
}
