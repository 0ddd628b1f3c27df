/*
 * Builds and runs the game's main menu: a scrolling set of virtual screens holding the start,
 * game-mode, load, options, language and unlock menus over a two-layer parallax background with a
 * pulsing lantern glow. Initialize loads content, places each menu on one of three virtual screens
 * and wires their events to handlers that either scroll to another menu or leave the menu. Every
 * exit (new game, loaded game, credits, end movie) follows one pattern: disable input, animate the
 * black overlay to 1 and darken the background, then swap game components when the overlay
 * animation finishes. Update smooths the mouse position that Draw uses to offset the background
 * layers, and Draw paints background, UI, then the fade overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Model;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Input;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;
using Steamworks;
using System;

namespace Reus.MainMenu
{
    /// <summary>
    /// Game component that owns the menu UI screen; it removes itself from Game.Components when
    /// handing over to gameplay, credits or the end movie.
    /// </summary>
    class MainMenuComponent : DrawableGameComponent
    {
        /// <summary>
        /// Selects which menu the virtual screens open on; anything other than Options or LoadGame
        /// opens the start menu.
        /// </summary>
        public enum Menus
        {
            Start,
            Options,
            LoadGame,
        }

        private readonly Menus startingMenu;
        private UIScreen screen;
        private IDeltaTimeSmoother updateSmoother = new DeltaTimeSmoother();
        private IDeltaTimeSmoother drawSmoother = new DeltaTimeSmoother();
        private UIRenderer uiRenderer;
        private Theme theme;
        private ReferencedContentManager contentManager;

        private VirtualScreenCollection virtualScreens;

        private Texture2D[] backgroundLayers;
        /// <summary>
        /// Opacity of the black overlay drawn after the UI: 0 draws nothing, 1 hides everything;
        /// exits animate it to 1 and wait for that to finish.
        /// </summary>
        private AnimationProperty<float> fadeAnimationValue = new AnimationProperty<float>(0);
        /// <summary>
        /// Tint of the background layers, lerped from white (0) to black (1); exits take it to 0.7.
        /// </summary>
        private AnimationProperty<float> backgroundFadeAnimationValue = new AnimationProperty<float>(0);
        private IAnimationService animationService;
        private Texture2D lanternglow;

        private SpriteBatch spriteBatch;
        
        private StartMenu startMenu;
        private OptionsCategoryMenu optionCategories;
        private LanguageMenu languageMenu;
        private LoadGameMenu loadMenu;
        private UnlockMenu unlockMenu;
        private AdvancedGameOptionsMenu advancedModeMenu;

        /// <summary>
        /// Smoothed horizontal mouse position in the range -1 to 1, shifting the background
        /// slightly in Draw.
        /// </summary>
        private float relativeMouseX = 0;

        new public Application Game
        {
            get { return (Application)base.Game; }
        }

        private GameModeSelectionMenu gameModeMenu;
        private MusicCue audioPrompt;
        private bool initialized = false;
        private Credits.CreditsComponent creditsComponent;
        private TimeSpan totalGameTime;

        public MainMenuComponent(Microsoft.Xna.Framework.Game game, Menus startingMenu = Menus.Start) : base(game)
        {
            this.startingMenu = startingMenu;
        }

        public override void Initialize()
        {
            // Guards against a second call, which would load content and subscribe every handler
            // twice.
            if (initialized) return;
            initialized = true;
            base.Initialize();
            creditsComponent = new Credits.CreditsComponent(this);
            creditsComponent.Initialize();
            contentManager = Game.Content;
            backgroundLayers = new Texture2D[2];
            backgroundLayers[0] = contentManager.Load<Texture2D>("MainMenu/MainMenu_Layer1");
            backgroundLayers[1] = contentManager.Load<Texture2D>("MainMenu/MainMenu_Layer2");
            lanternglow = contentManager.Load<Texture2D>("MainMenu/lanternglow");

            theme = contentManager.Load<Theme>("MainMenu/Theme");
            uiRenderer = new UIRenderer(GraphicsDevice, theme);
            screen = new UIScreen(uiRenderer, contentManager, Game.InputManager, Game.AudioManager);
            animationService = screen.Environment.Services.GetService<IAnimationService>();
            uiRenderer.Screen = screen;

            // Three screens side by side: 0 holds the load menu, 1 the start and game-mode menus,
            // 2 the options, advanced, language and unlock menus, so moving between them scrolls
            // the view.
            virtualScreens = new VirtualScreenCollection(3);
            screen.Children.Add(virtualScreens);
            virtualScreens[1].Children.Add(startMenu = new StartMenu());
            virtualScreens[2].Children.Add(advancedModeMenu = new AdvancedGameOptionsMenu());
            virtualScreens[1].Children.Add(gameModeMenu = new GameModeSelectionMenu(advancedModeMenu));
            virtualScreens[2].Children.Add(optionCategories = new OptionsCategoryMenu(false));
            virtualScreens[2].Children.Add(languageMenu = new LanguageMenu());
            virtualScreens[2].Children.Add(unlockMenu = new UnlockMenu());
            ISaveGameDatabase saveGameDatabase = (ISaveGameDatabase)Game.Services.GetService(typeof(ISaveGameDatabase));
            virtualScreens[0].Children.Add(loadMenu = new LoadGameMenu(saveGameDatabase));
            // Must follow adding all menus, since GetOpeningMenu returns one of the fields set
            // above.
            virtualScreens.Prepare(GetOpeningMenu());

            startMenu.NewClicked += OnNewGame;
            startMenu.OptionsClicked += OnOptions;
            startMenu.LoadGameClicked += OnLoadGame;
            startMenu.QuitClicked += OnQuit;
            startMenu.UnlocksClicked += OnUnlocksClicked;
            startMenu.WikiClicked += OnWikiClicked;

            optionCategories.ReturnClicked += OnOptionCategoriesBackClicked;
            optionCategories.CreditsClicked += OnCreditsClicked;
            optionCategories.EndMovieClicked += OnEndMovieClicked;
            optionCategories.LanguageClicked += OnLanguage;

            languageMenu.ReturnClicked += OnLanguageMenuBackClicked;

            loadMenu.ReturnClicked += OnLoadBackClicked;
            loadMenu.LoadGameClicked += OnLoadGameClicked;

            unlockMenu.ReturnClicked += OnReturnClicked;

            gameModeMenu.BackClicked += OnReturnClicked;
            gameModeMenu.StartClicked += OnStartGameClicked;

            // FadeIn enables input, so it is switched off again right after; input stays off until
            // Shown is called.
            FadeIn();
            screen.EnableUserInput = false;
        }

        private void OnWikiClicked(object sender, EventArgs e)
        {
            Steam.ActivateWebPage("http://wiki.game.example/");
        }

        private void OnEndMovieClicked(object sender, EventArgs e)
        {
            screen.EnableUserInput = false;
            // The overlay controller is kept so the component swap waits for the screen to be
            // fully black; disabling input first stops a second click from queuing another swap.
            var fadeSequenceController = animationService.StartAnimation(new SingleTargetAnimation(1, 1, new QuadraticEase(EasingMode.EaseOut)), fadeAnimationValue, new SnapshotAndReplace());
            animationService.StartAnimation(new SingleTargetAnimation(1, 0.7f, new QuadraticEase(EasingMode.EaseOut)), backgroundFadeAnimationValue, new SnapshotAndReplace());
            fadeSequenceController.AnimationFinished += (s, _) =>
            {
                Game.Components.Remove(this);
                Game.Components.Add(new EndMovieComponent(this));
            };
        }

        /// <summary>
        /// Animates both fade values from 1 down to 0 and applies the starting value at once, so
        /// the first frame drawn is already dark rather than flashing bright.
        /// </summary>
        public void FadeIn()
        {
            animationService.StartAnimation(new SingleFromToAnimation(1, 0, 2, new QuadraticEase(EasingMode.EaseOut)), fadeAnimationValue, new SnapshotAndReplace()).UpdateAndApply();
            animationService.StartAnimation(new SingleFromToAnimation(1, 0, 1.5f, new QuadraticEase(EasingMode.EaseOut)), backgroundFadeAnimationValue, new SnapshotAndReplace()).UpdateAndApply();
            screen.EnableUserInput = true;
        }

        private void OnCreditsClicked(object sender, EventArgs e)
        {
            screen.EnableUserInput = false;
            var fadeSequenceController = animationService.StartAnimation(new SingleTargetAnimation(1, 1, new QuadraticEase(EasingMode.EaseOut)), fadeAnimationValue, new SnapshotAndReplace());
            animationService.StartAnimation(new SingleTargetAnimation(1, 0.7f, new QuadraticEase(EasingMode.EaseOut)), backgroundFadeAnimationValue, new SnapshotAndReplace());
            // The credits component is reused rather than disposed, so it is added before this
            // component is removed and started with the game time last recorded in Update.
            fadeSequenceController.AnimationFinished += (s, _) =>
            {
                Game.Components.Add(creditsComponent);
                Game.Components.Remove(this);
                creditsComponent.Start(totalGameTime);
            };
        }

        /// <summary>
        /// Plays the "Menu" music prompt and restores input that Initialize left disabled.
        /// </summary>
        public void Shown()
        {
            Game.AudioManager.Music.GetPrompt("Menu").Prompt();
            screen.EnableUserInput = true;
            startMenu.Shown();
        }

        private void OnStartGameClicked(object sender, GameModeSelectionMenu.StartGameEventArgs e)
        {
            OnStartGame(e.Mode, e.TutorialIndex, e.TimeLimit, settings: e.Settings);
        }

        private UIControl GetOpeningMenu()
        {
            switch (startingMenu)
            {
                case Menus.Options:
                    return optionCategories;
                case Menus.LoadGame:
                    return loadMenu;
                default:
                    return startMenu;
            }
        }

        private void OnReturnClicked(object sender, EventArgs e)
        {
            virtualScreens.Show(startMenu);
        }

        private void OnTutorialClicked(object sender, TutorialsMenu.TutorialClickedEventArgs e)
        {
            OnStartGame(GameMode.Tutorial, e.TutorialIndex);
        }

        private void OnLoadBackClicked(object sender, EventArgs e)
        {
            virtualScreens.Show(startMenu);
        }

        private void OnLoadGameClicked(object sender, LoadGameEventArgs e)
        {
            // Loading a save always starts in Freeplay mode and passes -1 as the tutorial index,
            // with the chosen save entry.
            OnStartGame(GameMode.Freeplay, -1, entry: e.Save);
        }

        private void OnOptionCategoriesBackClicked(object sender, EventArgs e)
        {
            virtualScreens.Show(startMenu);
        }

        private void OnLanguageMenuBackClicked(object sender, EventArgs e)
        {
            virtualScreens.Show(startMenu);
        }

        private void OnUnlocksClicked(object sender, EventArgs e)
        {
            virtualScreens.Show(unlockMenu);
        }

        private void OnNewGame(object sender, EventArgs e)
        {
            virtualScreens.Show(gameModeMenu);
        }

        /// <summary>
        /// Shared exit into gameplay: the arguments are captured by the AnimationFinished delegate
        /// and forwarded once the overlay reaches full black.
        /// </summary>
        private void OnStartGame(GameMode mode, int tutorialIndex, TimeSpan? timeLimit = null, ISaveGameEntry entry = null, GameSettings settings = null)
        {
            screen.EnableUserInput = false;
            var fadeSequenceController = animationService.StartAnimation(new SingleTargetAnimation(1, 1, new QuadraticEase(EasingMode.EaseOut)), fadeAnimationValue, new SnapshotAndReplace());
            animationService.StartAnimation(new SingleTargetAnimation(1, 0.7f, new QuadraticEase(EasingMode.EaseOut)), backgroundFadeAnimationValue, new SnapshotAndReplace());
            fadeSequenceController.AnimationFinished += delegate(object s, AnimationFinishedEventArgs e) { OnFadeToLoadingBarDone(mode, tutorialIndex, timeLimit, entry, settings); };
        }

        private void OnFadeToLoadingBarDone(GameMode mode, int tutorialIndex, TimeSpan? timeLimit = null, ISaveGameEntry entry = null, GameSettings settings = null)
        {
            // The preload component is added before this one is removed and disposed, which also
            // destroys the UI screen and the credits component.
            Game.Components.Add(Game.Preload(mode, tutorialIndex, timeLimit, entry, settings));
            Game.Components.Remove(this);
            Dispose();
        }

        private void OnOptions(object sender, EventArgs e)
        {
            virtualScreens.Show(optionCategories);
        }

        private void OnLanguage(object sender, EventArgs e)
        {
            virtualScreens.Show(languageMenu);
        }

        private void OnLoadGame(object sender, EventArgs e)
        {
            virtualScreens.Show(loadMenu);
        }

        private void OnQuit(object sender, EventArgs e)
        {
            Game.Exit();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;
        }

        protected override void UnloadContent()
        {
            // Null check because Dispose may already have destroyed the screen and cleared the
            // field.
            if (screen != null)
            {
                screen.Destroy();
                screen = null;
            }

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Recorded here so the credits handler, which has no GameTime, can start the credits
            // in step with the game clock.
            totalGameTime = gameTime.TotalGameTime;
            Microsoft.Xna.Framework.Input.MouseState state = Mouse.GetState();
            // Maps the cursor X from the viewport onto -1..1; a cursor at three quarters of the
            // width gives 0.5.
            float targetRelativeMouseX = MathHelper.Clamp((float)state.X / GraphicsDevice.Viewport.Width * 2 - 1, -1, 1);
            // Raising the magnitude to the power 1.2 keeps the sign and damps values near the
            // centre, e.g. 0.5 becomes about 0.435.
            targetRelativeMouseX = (float)Math.Pow(Math.Abs(targetRelativeMouseX), 1.2) * Math.Sign(targetRelativeMouseX);

            // Each update moves 5% of the way toward the target, so the background drifts after
            // the mouse rather than jumping.
            relativeMouseX = (targetRelativeMouseX * 0.05f + relativeMouseX * 0.95f);
            virtualScreens.RenderTranslation = new Vector2(-relativeMouseX * GraphicsDevice.Viewport.Width * 0, 0);
            virtualScreens.RenderScale = new Vector2(1);
            virtualScreens.RenderTransformOrigin = new Vector2(0.5f);

            screen.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Layout is refreshed first so ActualWidth and ActualHeight below reflect the current
            // viewport.
            screen.UpdateLayout();

            var defaultRectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

            var textureWidth = backgroundLayers[1].Width;
            var textureHeight = backgroundLayers[1].Height;
            float uiHeight = screen.ActualHeight;
            // Converts UI units to texture pixels so the source rectangle matches the screen
            // aspect ratio; e.g. a 2000x1000 texture and a 1600x900 UI give heightScale 1.11 and
            // scaledUIWidth about 1778.
            float heightScale = textureHeight / uiHeight;
            float scaledUIWidth = screen.ActualWidth * heightScale;
            // Fraction of the texture width left over for scrolling; with the numbers above it is
            // about 0.111.
            float uiToTextureScale = 1.0f - scaledUIWidth / textureWidth;

            // Adds a small mouse-driven offset to the scroll position, measured in virtual
            // screens.
            float virtualScreen = virtualScreens.ScrollPosition + relativeMouseX / (virtualScreens.Count * 8);
            // Pulls the position 5% toward the middle screen; with 3 screens the middle is 1, so
            // scroll position 0 becomes 0.05 and 2 becomes 1.95.
            virtualScreen = (virtualScreen - (virtualScreens.Count - 1) * 0.5f) * (0.95f) + (virtualScreens.Count - 1) * 0.5f;
            // Read in pairs per layer: the even entry is subtracted from the scroll position and
            // the odd entry scales the offset, so layers moving at different rates give parallax.
            float[] parallaxScales = { 0.0f, 0.9f, 0.0f, 1.0f, 0.0f, 1.1f };

            spriteBatch.Begin();
            for (int i = 0; i < 2; ++i)
            {
                // Source rectangle X runs from 0 at the first screen to the spare texture width at
                // the last, times the layer's factor; its width is scaledUIWidth and it spans the
                // full texture height.
                var layerRectangle = new Rectangle((int)(uiToTextureScale / (virtualScreens.Count - 1) * (virtualScreen - parallaxScales[i * 2]) * textureWidth * parallaxScales[i * 2 + 1]), 0, (int)scaledUIWidth, textureHeight);
                spriteBatch.Draw(backgroundLayers[i], defaultRectangle, layerRectangle, Color.Lerp(Color.White, Color.Black, backgroundFadeAnimationValue.Value));

                if (i == 1)
                {
                    // Two waves at different frequencies keep the glow pulse irregular; the sum
                    // stays between -2 and 2, so glowScale stays between 0.65 and 1.05.
                    float glowScale = (float)((Math.Sin(gameTime.TotalGameTime.TotalSeconds * 2) + Math.Cos(gameTime.TotalGameTime.TotalSeconds * 3.1f) + 1) * 0.1f) + 0.75f;
                    // Texture-to-screen pixel scale, matching how the source rectangle above is
                    // stretched over the viewport, so the glow tracks the scrolled layer.
                    float scaleX = (float)defaultRectangle.Width / scaledUIWidth;
                    float scaleY = (float)defaultRectangle.Height / textureHeight;
                    var newRect = new Rectangle((int)((2783 - layerRectangle.X - 320) * scaleX), (int)((313 - layerRectangle.Y - 320) * scaleY), (int)(lanternglow.Width * scaleX) * 2, (int)(lanternglow.Height * scaleY) * 2);
                    spriteBatch.Draw(lanternglow, newRect, Color.Lerp(Color.White, Color.Black, backgroundFadeAnimationValue.Value) * glowScale);
                }
            }
            spriteBatch.End();

            screen.Draw(gameTime);

            // The overlay is drawn after the UI so fades cover the menus as well as the
            // background.
            if (fadeAnimationValue.Value > 0)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(backgroundLayers[0], defaultRectangle, new Color(0, 0, 0, fadeAnimationValue.Value));
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Releases the screen and the credits component; both fields are cleared so a later
        /// UnloadContent or Dispose skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (screen != null)
            {
                screen.Destroy();
                screen = null;
            }

            if (creditsComponent != null)
            {
                creditsComponent.Dispose();
                creditsComponent = null;
            }

            base.Dispose(disposing);
        }
    }
}
