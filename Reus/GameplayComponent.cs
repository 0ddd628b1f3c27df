using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Controller;
using Reus.IO;
using Reus.MainMenu;
using Reus.Model;
using Reus.View;
using Steamworks;

namespace Reus
{
    /// <summary>
    /// One running session: the planet, its controller, its view and the in-game menu. The loading
    /// screen builds it with Initialize and hands over with Start; Escape opens the menu, which
    /// pauses the game, and the end of an era or of a tutorial shows the end-game menu.
    /// </summary>
    internal class GameplayComponent : DrawableGameComponent
    {
        private readonly int tutorialIndex;
        private readonly GameMode mode;
        private readonly TimeSpan? timeLimit;
        private readonly GameSettings settings;

        private Planet planet;
        private PlanetController controller;
        private ViewComponent view;
        private InGameMenu menu;
        private bool menuVisible;
        private bool escapeOpensMenu;
        private bool endGameShown;
        private TimeSpan savedGameTime;

        /// <summary>
        /// The save this session was loaded from or last saved to; null for a game never saved.
        /// </summary>
        public ISaveGameEntry LoadedSaveGame { get; private set; }

        public new Application Game
        {
            get { return (Application)base.Game; }
        }

        public GameplayComponent(Application game, ISaveGameEntry entry, int tutorialIndex, GameMode mode, TimeSpan? timeLimit, GameSettings settings)
            : base(game)
        {
            this.LoadedSaveGame = entry;
            this.tutorialIndex = tutorialIndex;
            this.mode = mode;
            this.timeLimit = timeLimit;
            this.settings = settings;
        }

        public override void Initialize()
        {
            // The loading screen initializes the session, and adding it to the game's components
            // afterwards initializes it again: the second time does nothing.
            if (this.menu != null) return;
            base.Initialize();

            // A save holds the planet, the controller state and the camera in one token tree, so
            // objects shared between them are read back as the same instances.
            var save = this.LoadedSaveGame != null ? this.LoadedSaveGame.Open() : Token.Null;
            this.planet = new Planet(save["Planet"], this.LoadedSaveGame != null, this.mode, this.settings);
            if (this.timeLimit.HasValue)
            {
                this.planet.TimeLimit = this.timeLimit.Value;
            }

            this.controller = new PlanetController(this.Game, this.planet, save["Controller"], this.tutorialIndex);
            this.controller.Deserialize(save["Controller"]);
            if (this.LoadedSaveGame == null)
            {
                this.controller.RandomGenerate();
            }
            this.savedGameTime = this.planet.GameTime;

            // The view sends to the controller's receiving pump and receives from its sending one.
            this.view = new ViewComponent(this.Game, this.planet, this.Game.Content, this.controller.ReceiveActionPump, this.controller.SendActionPump, this.Game.InputManager, this.Game.AudioManager);
            this.view.Initialize();
            if (this.LoadedSaveGame != null)
            {
                this.view.DeserializeCameraController(save["Camera"]);
            }

            // A new game outside the tutorials opens on the start-game menu with its goals.
            this.menu = new InGameMenu(this.Game, this.controller) { ShowStartMenu = this.LoadedSaveGame == null && this.tutorialIndex < 0 };
            this.menu.Initialize();
            this.menu.RequiresQuitWithoutSavingQuestion = () => this.planet.GameTime != this.savedGameTime;
            this.menu.StartClicked += (s, e) => { this.menu.ShowStartMenu = false; this.HideMenu(); };
            this.menu.ReturnClicked += (s, e) => this.HideMenu();
            this.menu.ContinueFreeplayClicked += (s, e) => { this.planet.GameMode = GameMode.Freeplay; this.HideMenu(); };
            this.menu.SaveGameClicked += this.OnSaveGame;
            this.menu.LoadGameClicked += this.OnLoadGame;
            this.menu.QuitToMenuClicked += (s, e) => this.Game.ReturnToMainMenu(MainMenuComponent.Menus.Start);
            this.menu.QuitToDesktopClicked += (s, e) => this.Game.Exit();
            this.menu.WikiClicked += (s, e) => Steam.ActivateWebPage("http://wiki.game.example/");

            UnlockManager.Instance.InitializeGame(this.controller);
            this.Game.InputManager.GetKeyboard().KeyPressed += this.OnKeyPressed;
        }

        /// <summary>
        /// Called once the session is in Game.Components and the loading screen is gone.
        /// </summary>
        public void Start()
        {
            this.Game.AudioManager.Music.GetPrompt("Game").Prompt();
            if (this.menu.ShowStartMenu)
            {
                this.ShowMenu();
            }
            else
            {
                this.HideMenu();
            }
        }

        private void ShowMenu()
        {
            this.menuVisible = true;
            // The start-game menu the menu prepared is already up; Show would put the pause menu over it.
            if (!this.menu.ShowStartMenu)
            {
                this.menu.Show();
            }
            this.view.UIScreen.EnableUserInput = false;
            this.controller.IsUserPaused = true;
            this.controller.SendActionPump.Queue(new PauseAction(true));
        }

        private void HideMenu()
        {
            this.menuVisible = false;
            this.menu.Hide();
            this.view.UIScreen.EnableUserInput = true;
            this.controller.IsUserPaused = false;
            this.controller.SendActionPump.Queue(new PauseAction(false));
        }

        private void OnKeyPressed(Keys key)
        {
            // While the menu is open its own screens take Escape, so only a press made while it
            // was closed at the start of the frame opens it.
            if (key == Keys.Escape && this.escapeOpensMenu && !this.menuVisible)
            {
                this.ShowMenu();
            }
        }

        private Token Serialize()
        {
            var root = new TokenDictionary();
            root.Add("Planet", this.planet.Serialize());
            root.Add("Controller", this.controller.Serialize());
            root.Add("Camera", this.view.GetSerializedCameraController());
            return root;
        }

        private void OnSaveGame(object sender, SaveGameMenu.SaveGameEventArgs e)
        {
            var unlocks = UnlockManager.Instance.EndGameUnlocks;
            var stats = new SaveGameStats
            {
                PlayTime = this.planet.GameTime,
                NumCities = this.planet.Civilizations.Count,
                UnlockedProgress = unlocks.Count(u => u.IsUnlocked) / (float)Math.Max(1, unlocks.Count),
                TimeLimit = this.planet.HasTimeLimit ? this.planet.TimeLimit : TimeSpan.Zero
            };
            var database = (ISaveGameDatabase)this.Game.Services.GetService(typeof(ISaveGameDatabase));
            this.LoadedSaveGame = database.Create(e.Name, stats, this.Serialize());
            this.savedGameTime = this.planet.GameTime;
            this.HideMenu();
        }

        private void OnLoadGame(object sender, LoadGameEventArgs e)
        {
            // The saved planet decides its own mode, so the mode passed here is not used.
            this.Game.Components.Remove(this);
            this.Dispose();
            this.Game.Components.Add(this.Game.Preload(GameMode.Freeplay, entry: e.Save));
        }

        public override void Update(GameTime gameTime)
        {
            this.escapeOpensMenu = !this.menuVisible;

            this.controller.Update(gameTime);

            // An era ends when the minute the interface counts down after its time limit is over;
            // a tutorial or a lost game when the gameplay says it is finished. Either shows the
            // end-game menu once.
            if (!this.endGameShown && (this.controller.Gameplay.TutorialFinished || (this.planet.HasTimeLimit && this.planet.GameTime >= this.planet.TimeLimit + TimeSpan.FromMinutes(1))))
            {
                this.endGameShown = true;
                this.menu.ShowEndGameMenu(this.planet, this.tutorialIndex);
                this.ShowMenu();
            }

            this.view.Update(gameTime);
            this.menu.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            this.view.Draw(gameTime);
            this.menu.Draw(gameTime);
            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.menu != null)
            {
                this.Game.InputManager.GetKeyboard().KeyPressed -= this.OnKeyPressed;
                UnlockManager.Instance.UninitializeGame();
                this.menu.Dispose();
                this.view.Dispose();
                this.menu = null;
            }

            base.Dispose(disposing);
        }
    }
}
