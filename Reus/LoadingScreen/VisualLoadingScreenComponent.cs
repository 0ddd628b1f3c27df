/*
 * Draws the loading screen on top of the base item queue and hands control to the gameplay
 * component once the player responds. Initialize picks a random background and a hint, switches
 * the music prompts and builds a one-pixel texture. Each Draw call first lets the base class load
 * one item. It then lays out the scaled background, a three-slice progress bar, a flashing prompt
 * once loading ends, and the word-wrapped hint. Update clears a black fade at start, waits for a
 * fresh key or mouse press after loading, fades back to black, then swaps in GameplayComponent and
 * disposes this component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Font;

namespace Reus.LoadingScreen
{
    internal class VisualLoadingScreenComponent: LoadingScreenComponent, IDrawable
    {
        /// <summary>
        /// A negative value picks a random hint; otherwise the value indexes the Hints array
        /// directly.
        /// </summary>
        private readonly int tutorialIndex;

        private SpriteBatch spriteBatch;
        private Texture2D white;

        private ContentManager contentManager;

        private Texture2D backgroundTexture;
        private Texture2D loadingBarBackground;
        private Texture2D loadingBar;
        private Texture2D hintBox;

        private Font font;
        private Font smallFont;
        private float fontScale = 0f;

        private string[] hint;
        /// <summary>
        /// Alpha of the black overlay drawn last in Draw: 1 hides the screen, and 0 or below shows
        /// it fully.
        /// </summary>
        private float fadeOpacity = 0f;

        private KeyboardState prevKeyboardState;
        private MouseState prevMouseState;
        /// <summary>
        /// Set once a new key or mouse press is seen after loading; it starts the closing fade, and
        /// nothing here clears it again.
        /// </summary>
        private bool buttonPressed;

        private Application Game { get; set; }

        public VisualLoadingScreenComponent(Application game, int tutorialIndex): base(game)
        {
            this.tutorialIndex = tutorialIndex;
            this.Game = game;
        }

        public override void Initialize()
        {
            base.Initialize();

            Application.Instance.AudioManager.Music.GetPrompt("Game").End();
            Application.Instance.AudioManager.Music.GetPrompt("Stop").Prompt();

            // A separate ContentManager rooted at "MainMenu" owns this screen's textures, so
            // disposing it in Dispose releases them together.
            this.contentManager = new ContentManager(this.Game.Services, "MainMenu");

            // Builds a name such as loadingscreen01: the random number plus one is padded to two
            // digits, so 0 gives "01".
            this.backgroundTexture = this.contentManager.Load<Texture2D>("loadingscreen" + (RandomHelper.NextInt32(0, 3) + 1).ToString().PadLeft(2, '0'));

            this.loadingBarBackground = this.contentManager.Load<Texture2D>("loadingscreen_bar_background");

            this.loadingBar = this.contentManager.Load<Texture2D>("loadingscreen_bar");

            this.hintBox = this.contentManager.Load<Texture2D>("loadingscreen_hintbox");

            string[] hints = this.contentManager.Load<string[]>("Hints");
            string hintUnparsed = string.Empty;
            if (this.tutorialIndex < 0)
            {
                // Skips the first three entries, so a random pick never returns them; they are
                // reached only through tutorialIndex.
                hintUnparsed = RandomHelper.RandomElement(hints.Skip(3));
            }
            else
            {
                hintUnparsed = hints[this.tutorialIndex];
            }

            LK lk;
            // Each hint entry names an LK key, and its localized text is split into words for
            // wrapping in Draw. A name that fails to parse yields a single empty word, so the box
            // shows no text.
            this.hint = Enum.TryParse(hintUnparsed, out lk) ? L.Get(lk).Split(' ') : "".Split(' ');

            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;

            white = new Texture2D(Game.GraphicsDevice, 1, 1);
            white.SetData(new Color[] { Color.White });

            Finished += OnLoadingFinished;

            // Start fully black so that Update fades the screen in.
            fadeOpacity = 1f;
        }

        /// <summary>
        /// One wrapped row of the hint: its words and their measured width, including the spaces
        /// between them.
        /// </summary>
        private class Line
        {
            public float Width;

            public List<string> Words;

            public Line()
            {
                this.Words = new List<string>();
                this.Width = 0f;
            }
        }

        private void OnLoadingFinished(object sender, EventArgs e)
        {
        }

        public void Draw(GameTime gameTime)
        {
            // The base Draw loads the next queued item, so loading advances one item per drawn
            // frame and may raise Finished here.
            base.Draw(gameTime);

            this.Game.GraphicsDevice.Clear(Color.Black);

            Viewport screen = this.Game.GraphicsDevice.Viewport;

            // Uniform scale that fits the background inside the viewport. For example, a 1920x1080
            // texture on a 1280x1024 screen gives min(0.667, 0.948) = 0.667, leaving bars at the
            // top and bottom.
            var scale = Math.Min((float)screen.Width / (float)this.backgroundTexture.Width, (float)screen.Height / (float)this.backgroundTexture.Height);

            // Fonts are rebuilt only on the first draw or when the scale drifts more than 0.1 from
            // the scale they were built at.
            if ((this.font == null) || (Math.Abs(this.fontScale - scale) > 0.1f))
            {
                this.font = new Font(this.Game.GraphicsDevice, "Fonts/Lib_Zh_Bd.ttf", (int)(18 * scale), FontStyle.Bold);
                this.smallFont = new Font(this.Game.GraphicsDevice, "Fonts/Lib_Zh_Bd.ttf", (int)(22 * scale), FontStyle.Bold);
                this.fontScale = scale;
            }

            float w = (float)this.backgroundTexture.Width * scale;
            float h = (float)this.backgroundTexture.Height * scale;

            // Centers the scaled background; the placements below are offsets from this corner, in
            // texture pixels times scale.
            float baseX = (screen.Width - w) / 2f;
            float baseY = (screen.Height - h) / 2f;

            float leftMarginLoadingBarBG = 752 * scale;
            float topMarginLoadingBarBG = 4 * scale;
            float wLoadingBarBG = 407 * scale;
            float hLoadingBarBG = 148 * scale;

            float leftMarginLoadingBar = 775 * scale + baseX;
            float topMarginLoadingBar = 75 * scale + baseY;
            float wLoadingBar = 364 * scale;
            float hLoadingBar = 32 * scale;

            float wHintBox = this.hintBox.Width * scale;
            float hHintBox = this.hintBox.Height * scale;
            float leftHintBox = (screen.Width - wHintBox) / 2f;
            float topHintBox = baseY + h - (45 * scale) - hHintBox;
            float hintMargin = 64f * scale;

            // The filled width follows progress but never drops below 25 scaled pixels, so the
            // 13-pixel left cap and the 10-pixel right cap still fit.
            float finLoadingBarWidth = Math.Max(FinishedPercentage * wLoadingBar, 25f * scale);

            this.spriteBatch.Begin();

            // background
            this.spriteBatch.Draw(this.backgroundTexture, new RectangleF(baseX, baseY, w, h).ToRectangle(), Color.White);

            // loading bar background
            this.spriteBatch.Draw(this.loadingBarBackground, new RectangleF(leftMarginLoadingBarBG + baseX, topMarginLoadingBarBG + baseY, wLoadingBarBG, hLoadingBarBG).ToRectangle(), Color.White);

            // loading bar
            float opacity = this.IsDone ? 0.5f : 1f;
            // The bar is drawn as three slices of the bar texture. Source x 0-13 forms the left
            // cap, x 15-25 the right cap ending at the filled width, and x 11-15 is stretched
            // between them. Floor keeps the slice edges on whole pixels.
            this.spriteBatch.Draw(this.loadingBar, new RectangleF((float)Math.Floor(leftMarginLoadingBar), topMarginLoadingBar, (float)Math.Floor(13 * scale), hLoadingBar).ToRectangle(), new Rectangle(0, 0, 13, 32), Color.White * opacity);
            this.spriteBatch.Draw(this.loadingBar, new RectangleF((float)Math.Floor(leftMarginLoadingBar + finLoadingBarWidth) - (float)Math.Floor(10 * scale), topMarginLoadingBar, (float)Math.Floor(10 * scale), hLoadingBar).ToRectangle(), new Rectangle(15, 0, 10, 32), Color.White * opacity);
            // The middle width is the gap between the end of the left cap and the start of the
            // right cap, so the three slices meet exactly.
            this.spriteBatch.Draw(this.loadingBar, new RectangleF((float)Math.Floor(leftMarginLoadingBar) + (int)(13 * scale), topMarginLoadingBar, (float)Math.Floor(leftMarginLoadingBar + finLoadingBarWidth) - (int)(10 * scale) - ((float)Math.Floor(leftMarginLoadingBar) + (int)(13 * scale)), hLoadingBar).ToRectangle(), new Rectangle(11, 0, 4, 32), Color.White * opacity);

            if (this.IsDone)
            {
                var clickText = L.Get(LK.ClickToTip);
                float flashHalfTiming = 0.7f;

                // A triangle wave with a 1.4-second period: time rises from 0 to 0.7 in even
                // half-periods, is mirrored in odd ones, and is then normalized to 0..1. At 1.0s,
                // 1.0 % 0.7 = 0.3; count 1 is odd, which gives 0.4, and 0.4/0.7 = 0.57.
                float time = (float)(gameTime.TotalGameTime.TotalSeconds % flashHalfTiming);
                int countsHalfTiming = (int)(gameTime.TotalGameTime.TotalSeconds / flashHalfTiming);
                if (countsHalfTiming % 2 == 1)
                {
                    time = flashHalfTiming - time;
                }

                time = time / flashHalfTiming;

                var loadingTextDim = smallFont.MeasureString(clickText);
                // Centers the prompt in a 391x61 area that starts 10 by 56 scaled pixels inside
                // the bar background; rounding snaps the text to whole pixels.
                var loadingTextPos = (new Vector2(391 * scale, 61 * scale) - loadingTextDim) / 2f + new Vector2(leftMarginLoadingBarBG + (10 * scale) + baseX, topMarginLoadingBarBG + (56 * scale) + baseY);
                loadingTextPos.X = (float)Math.Round(loadingTextPos.X);
                loadingTextPos.Y = (float)Math.Round(loadingTextPos.Y);
                this.spriteBatch.DrawString(this.smallFont, clickText, loadingTextPos, Color.White * time * 0.8f);
            }

            // hint
            this.spriteBatch.Draw(this.hintBox, new RectangleF(leftHintBox, topHintBox, wHintBox, hHintBox).ToRectangle(), Color.White);

            // Greedy wrap: each word is measured with a leading space unless it opens a line, and
            // the previous word's last character goes to MeasureWidth. A word that would reach
            // usableWidth starts a new line, measured without the space.
            float usableWidth = wHintBox - hintMargin - hintMargin;
            var lines = new List<Line>();

            var line = new Line();
            lines.Add(line);

            char lastChar = (char)0;

            for (int i = 0; i < this.hint.Length; i++)
            {
                string word = this.hint[i];

                float wordWidth = this.font.MeasureWidth(((line.Words.Count == 0) ? string.Empty : " ") + word, lastChar);

                if (line.Width + wordWidth >= usableWidth)
                {
                    line = new Line();
                    line.Width = this.font.MeasureWidth(word);
                    lines.Add(line);
                }
                else
                {
                    line.Width += wordWidth;
                }

                line.Words.Add(word);

                if (word.Any())
                {
                    lastChar = word.Last();
                }
            }

            for (int i = 0; i < lines.Count; i++)
            {
                line = lines[i];
                // Each line is centered horizontally by half its leftover width, and heightExc
                // centers the whole block vertically within the box margins.
                int indent = (int)((usableWidth - line.Width) / 2f);

                float heightExc = hHintBox - hintMargin * 2f - (lines.Count * this.font.LineHeight);

                this.spriteBatch.DrawString(this.font, string.Join(" ", line.Words), new Vector2((float)Math.Round(leftHintBox + hintMargin + indent), (float)Math.Round(topHintBox + heightExc / 2f + hintMargin + (i * font.LineHeight))), Color.White);
            }

            if (this.fadeOpacity > 0f)
            {
                this.spriteBatch.Draw(this.backgroundTexture, new RectangleF(baseX, baseY, w, h).ToRectangle(), Color.Black * this.fadeOpacity);
            }

            this.spriteBatch.End();
        }

        public int DrawOrder { get { return 0; } }

        public bool Visible { get { return true; } }

        public event EventHandler<EventArgs> DrawOrderChanged;

        public event EventHandler<EventArgs> VisibleChanged;

        public GameplayComponent GameplayComponent { get; set; }

        /// <summary>
        /// Releases the content manager with the textures it loaded, plus the fonts and one-pixel
        /// texture this class created; the shared sprite batch is left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.contentManager.Dispose();
            this.font.Dispose();
            this.smallFont.Dispose();
            this.white.Dispose();

            base.Dispose(disposing);
        }

        public override void Update(GameTime gameTime)
        {
            // After loading and a press, the screen fades to black at 3 per second, about a third
            // of a second, then is swapped for GameplayComponent.
            if (this.IsDone && this.buttonPressed)
            {
                if (this.fadeOpacity < 1f)
                {
                    this.fadeOpacity += (float)gameTime.ElapsedGameTime.TotalSeconds * 3f;
                }
                else
                {
                    // GameplayComponent must already be set by the caller; it is added and started
                    // before this component disposes itself, and the return skips input and
                    // base.Update.
                    Game.Components.Remove(this);
                    Game.Components.Add(this.GameplayComponent);
                    this.GameplayComponent.Start();
                    this.GameplayComponent = null;

                    this.Dispose();

                    return;
                }
            }
            else if (!this.buttonPressed && this.fadeOpacity > 0f)
            {
                // Before any press, the initial black clears at 10 per second, about a tenth of a
                // second. The value may dip below zero, which Draw treats as no overlay.
                this.fadeOpacity -= (float)(gameTime.ElapsedGameTime.TotalSeconds * 10);
            }

            var keyboardState = Keyboard.GetState();
            var mouseState = Mouse.GetState();

            if (this.Game.IsActive && this.IsDone && !this.buttonPressed)
            {
                // A press counts only on its first frame: a key that was not down last frame, or a
                // mouse button that went from released to pressed.
                this.buttonPressed = (keyboardState.GetPressedKeys().Except(this.prevKeyboardState.GetPressedKeys()).Any()) ||
                                ((mouseState.LeftButton == ButtonState.Pressed && this.prevMouseState.LeftButton != ButtonState.Pressed) ||
                                (mouseState.RightButton == ButtonState.Pressed && this.prevMouseState.RightButton != ButtonState.Pressed) ||
                                (mouseState.MiddleButton == ButtonState.Pressed && this.prevMouseState.MiddleButton != ButtonState.Pressed));
            }

            // The previous states are stored every frame, so a key held through loading is not
            // seen as a new press.
            this.prevKeyboardState = keyboardState;
            this.prevMouseState = mouseState;

            base.Update(gameTime);
        }
    }
}
