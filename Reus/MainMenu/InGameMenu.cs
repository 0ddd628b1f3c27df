/*
 * A game component that hosts the in-game menu UI on its own UIScreen. LoadContent builds the
 * renderer and screen, puts the submenus into four virtual-screen slots, and wires each submenu's
 * navigation events to switch pages or raise this component's events. Show and Hide fade the
 * screen's opacity, and an opacity handler turns visibility off at zero. showingEndGameMenu stops
 * Show from replacing the end-game page until that page is finished or continued. LoadContent must
 * run before Show, Hide or RequiresQuitWithoutSavingQuestion, because they use objects created
 * there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Controller;
using Reus.Localization;
using Reus.Model;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;

namespace Reus.MainMenu
{
    internal class InGameMenu : DrawableGameComponent
    {
        private readonly PlanetController controller;

        /// <summary>
        /// Null until LoadContent. Update, Draw and Dispose all use it.
        /// </summary>
        private UIScreen screen;

        private UIRenderer uiRenderer;

        private Theme theme;

        private IAnimationService animationService;

        /// <summary>
        /// Set by ShowEndGameMenu and cleared by the end-game Finish and Continue handlers.
        /// </summary>
        private bool showingEndGameMenu;

        /// <summary>
        /// Slot 0 holds the load, save and start-game pages, slot 1 the start menu, slot 2 options,
        /// language and unlocks, and slot 3 the end-game page.
        /// </summary>
        private VirtualScreenCollection virtualScreens;

        private OptionsCategoryMenu optionCategories;

        private InGameStartMenu startMenu;

        private LoadGameMenu loadGameMenu;

        private SaveGameMenu saveGameMenu;

        private UnlockMenu unlockMenu;

        private StartGameMenu startGameMenu;

        private LanguageMenu languageMenu;

        private EndGameMenu endGameMenu;

        public event EventHandler<EventArgs> StartClicked;

        public event EventHandler<EventArgs> ReturnClicked;

        public event EventHandler<LoadGameEventArgs> LoadGameClicked;

        public event EventHandler<SaveGameMenu.SaveGameEventArgs> SaveGameClicked;

        public event EventHandler<EventArgs> QuitToDesktopClicked;

        public event EventHandler<EventArgs> QuitToMenuClicked;

        public event EventHandler<EventArgs> ContinueFreeplayClicked;

        public event EventHandler<EventArgs> WikiClicked;

        /// <summary>
        /// Delegates to startMenu, which exists only after LoadContent.
        /// </summary>
        public Func<bool> RequiresQuitWithoutSavingQuestion
        {
            get { return this.startMenu.RequiresQuitWithoutSavingQuestion; }
            set { this.startMenu.RequiresQuitWithoutSavingQuestion = value; }
        }

        /// <summary>
        /// Casts the base Game to Application so that Content, InputManager, AudioManager and
        /// Services come from that type.
        /// </summary>
        public new Application Game
        {
            get { return (Application)base.Game; }
        }

        public UIScreen Screen
        {
            get { return this.screen; }
        }

        /// <summary>
        /// Read in LoadContent to choose the first page and in OnReturnClicked, so set it before
        /// content loads.
        /// </summary>
        public bool ShowStartMenu { get; set; }

        public InGameMenu(Microsoft.Xna.Framework.Game game, PlanetController controller)
            : base(game)
        {
            this.controller = controller;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // The theme is loaded before the renderer that uses it, and the renderer before the
            // screen; the screen is then assigned back to the renderer.
            this.theme = this.Game.Content.Load<Theme>("MainMenu/Theme");
            this.uiRenderer = new UIRenderer(this.GraphicsDevice, this.theme);
            this.screen = new UIScreen(this.uiRenderer, this.Game.Content, this.Game.InputManager, this.Game.AudioManager);
            this.animationService = this.screen.Environment.Services.GetService<IAnimationService>();
            this.uiRenderer.Screen = this.screen;

            // Opacity drives visibility: a fade down to 0 hides the screen, and any value above 0
            // shows it again.
            this.screen.Properties.Get(UIControl.OpacityPropertyMeta).Changed += (s, e) =>
            {
                this.screen.IsVisible = e.CoercedValue > 0.0f;
            };
            this.screen.Properties.Get(UIControl.IsVisiblePropertyMeta).Changed += (s, e) =>
            {
                this.screen.IsVisible = e.CoercedValue;
            };

            this.virtualScreens = new VirtualScreenCollection(4);
            this.screen.Children.Add(this.virtualScreens);

            // The load and save menus each get the ISaveGameDatabase from Game.Services.
            this.virtualScreens[0].Children.Add(this.loadGameMenu = new LoadGameMenu((ISaveGameDatabase)this.Game.Services.GetService(typeof(ISaveGameDatabase))));
            this.virtualScreens[0].Children.Add(this.saveGameMenu = new SaveGameMenu((ISaveGameDatabase)this.Game.Services.GetService(typeof(ISaveGameDatabase))));
            this.virtualScreens[0].Children.Add(this.startGameMenu = new StartGameMenu(this.controller));

            this.virtualScreens[1].Children.Add(this.startMenu = new InGameStartMenu(this.controller));

            this.virtualScreens[2].Children.Add(this.optionCategories = new OptionsCategoryMenu(true));
            this.virtualScreens[2].Children.Add(this.languageMenu = new LanguageMenu());
            this.virtualScreens[2].Children.Add(this.unlockMenu = new UnlockMenu());

            this.virtualScreens[3].Children.Add(this.endGameMenu = new EndGameMenu(this.controller));

            // The initial page is the start-game menu when ShowStartMenu is true, otherwise the
            // in-game start menu.
            this.virtualScreens.Prepare(this.ShowStartMenu ? (UIControl)this.startGameMenu : this.startMenu);

            this.optionCategories.LanguageClicked += this.OnLanguage;

            this.startMenu.ReturnClicked += this.OnReturnClicked;
            this.startMenu.OptionsClicked += (s, e) => { this.virtualScreens.Show(this.optionCategories); };
            this.startMenu.UnlocksClicked += (s, e) => { this.virtualScreens.Show(this.unlockMenu); };
            this.startMenu.LoadClicked += (s, e) => { this.virtualScreens.Show(this.loadGameMenu); };
            this.startMenu.SaveClicked += (s, e) => { this.virtualScreens.Show(this.saveGameMenu); };
            // These forward to this component's events with the submenu as sender; only
            // StartClicked and the end-game handlers pass this instead.
            this.startMenu.QuitToDesktopClicked += (s, e) => { this.QuitToDesktopClicked(s, e); };
            this.startMenu.QuitToMenuClicked += (s, e) => { this.QuitToMenuClicked(s, e); };
            this.startMenu.WikiClicked += (s, e) => { this.WikiClicked(s, e); };

            // Submenus return to the start menu, except the language page, which returns to the
            // option categories.
            this.loadGameMenu.ReturnClicked += (s, e) => this.virtualScreens.Show(this.startMenu);
            this.loadGameMenu.LoadGameClicked += (s, e) => this.LoadGameClicked(s, e);
            this.saveGameMenu.ReturnClicked += (s, e) => this.virtualScreens.Show(this.startMenu);
            this.saveGameMenu.SaveGameClicked += (s, e) => this.SaveGameClicked(s, e);

            this.unlockMenu.ReturnClicked += (s, e) => { this.virtualScreens.Show(this.startMenu); };

            this.optionCategories.ReturnClicked += (s, e) => { this.virtualScreens.Show(this.startMenu); };
            this.languageMenu.ReturnClicked += (s, e) => { this.virtualScreens.Show(this.optionCategories); };

            this.startGameMenu.ReturnClicked += (s, e) => this.virtualScreens.Show(this.startMenu);
            this.startGameMenu.StartClicked += (s, e) => this.StartClicked(this, e);

            this.endGameMenu.FinishClicked += (s, e) =>
            {
                // The flag is cleared before the event is raised, so a later Show switches back to
                // the start menu.
                this.showingEndGameMenu = false;
                this.QuitToMenuClicked(this, e);
            };
            this.endGameMenu.ContinueClicked += (s, e) =>
            {
                this.showingEndGameMenu = false;
                this.ContinueFreeplayClicked(this, e);
            };
        }

        private void OnLanguage(object sender, EventArgs e)
        {
            this.virtualScreens.Show(this.languageMenu);
        }

        public void ShowEndGameMenu(Planet model, int tutorialIndex)
        {
            // The end-game page is filled with the planet before it is shown. TimeSpan.Zero is
            // passed instead of the default duration used by the other page switches.
            this.endGameMenu.OnEndGame(model, tutorialIndex);
            this.virtualScreens.Show(this.endGameMenu, TimeSpan.Zero);
            this.showingEndGameMenu = true;
        }

        private void OnReturnClicked(object sender, EventArgs e)
        {
            // With ShowStartMenu set, Return goes to the start-game page instead of raising
            // ReturnClicked.
            if (this.ShowStartMenu)
            {
                this.virtualScreens.Show(this.startGameMenu);
            }
            else
            {
                this.ReturnClicked(this, EventArgs.Empty);
            }
        }

        public void Show(TimeSpan? duration = null, TimeSpan? delay = null)
        {
            // The page switch and the fade share the same duration argument.
            if (!this.showingEndGameMenu)
            {
                this.virtualScreens.Show(this.startMenu, duration);
            }

            // Fades to full opacity over the given duration, or 0.1 seconds when none is given.
            // For example, Show(TimeSpan.FromSeconds(0.5)) fades over 0.5 seconds, while Show()
            // uses 0.1 seconds with no delay.
            IAnimation<float> animation =
                new SingleTargetAnimation(1.0f, (float)(duration.HasValue ? duration.Value.TotalSeconds : 0.1f), new QuadraticEase());
            // A delay wraps the animation in an AnimationClip instead of changing its duration.
            if (delay.HasValue)
            {
                animation = new AnimationClip<float>(animation)
                {
                    Delay = delay.Value
                };
            }

            this.animationService.StartAnimation(
                animation,
                this.screen.Properties.Get(UIControl.OpacityPropertyMeta),
                new SnapshotAndReplace());
        }

        public void Hide()
        {
            // Fades to 0 over 0.1 seconds. Once finished, it resets to the start menu with zero
            // duration so that the next Show begins there.
            this.animationService
                .StartAnimation(
                    new SingleTargetAnimation(0.0f, 0.1f, new QuadraticEase()),
                    this.screen.Properties.Get(UIControl.OpacityPropertyMeta),
                    new SnapshotAndReplace()).AnimationFinished += (s, e) =>
            {
                this.virtualScreens.Show(this.startMenu, TimeSpan.Zero);
            };
        }

        public override void Update(GameTime gameTime)
        {
            // The screen is updated before the base component.
            this.screen.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            this.screen.Draw(gameTime);
            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            // The screen is destroyed before base disposal.
            this.screen.Destroy();

            base.Dispose(disposing);
        }
    }
}
