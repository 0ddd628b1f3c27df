/*
 * Drives UI controls on a screen that has no graphics device. Each test adds controls to the
 * screen and lays them out, then feeds made-up mouse and keyboard states to the input manager and
 * checks clicks, layout, scrolling, the theme state a control is drawn with, text entry and font
 * measurement. The constructor builds a small theme with one font file and two styles, plus a new
 * renderer and screen, and xUnit runs it again for every test, so no control carries over. Pointer
 * and Type each call InputManager.Update with new states, so each call is one input frame and the
 * order of calls is the order of events.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Collections;
using QuaviBex.Content;
using QuaviBex.Font;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    /// <summary>
    /// A screen of 800x600 (UI scale 0.8) driven through the input manager, with no graphics
    /// device: the screen is given its size, and fonts are only measured.
    /// </summary>
    public class UIToolkitTests
    {
        /// <summary>
        /// Fonts are read from this file on disk; the theme's default font and both font tests need
        /// it to be present.
        /// </summary>
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private readonly InputManager input = new InputManager(new GameServiceContainer(), IntPtr.Zero);
        private readonly UIRenderer renderer;
        private readonly UIScreen screen;

        public UIToolkitTests()
        {
            // Themes are made by the content reader only, so the test sets their parts the way it does.
            var theme = new Theme();
            Set(theme, "Textures", new NamedObjectCollection<ThemeTexture>());
            Set(theme, "Tags", new NamedObjectCollection<ThemeTextTag>());
            // The theme's only font, marked as default, at size 20.
            Set(theme, "Fonts", new NamedObjectCollection<ThemeFont> { Make<ThemeFont>("Name", "Default", "IsDefault", true, "PathOrName", DejaVuSans, "Size", 20f) });
            // Button has Default and MouseOver but no Pressed state, which the rendering test
            // relies on.
            Set(theme, "Styles", new NamedObjectCollection<ThemeStyle> { Style("Button", "Default", "MouseOver"), Style("TextBox", "Default") });

            renderer = new UIRenderer(null, theme);
            screen = new UIScreen(renderer, new ReferencedContentManager(new GameServiceContainer(), "", new string[0]), input, null) { Width = 800, Height = 600 };
            // The renderer and the screen refer to each other, so the screen is handed to the
            // renderer once both exist.
            renderer.Screen = screen;
        }

        [Fact]
        public void ButtonClicksOnlyWhenReleasedOverIt()
        {
            var button = Add(new Button { Width = 100, Height = 40 });
            var clicks = 0;
            button.Click += (s, e) => clicks++;

            // Hover, press and release, all at (50, 20) inside the 100 by 40 button, give one
            // click.
            Pointer(50, 20);
            Pointer(50, 20, pressed: true);
            Pointer(50, 20);
            Assert.Equal(1, clicks);

            // A press inside followed by a release at (300, 300), outside the button, adds no
            // click.
            Pointer(50, 20, pressed: true);
            Pointer(300, 300, pressed: true);
            Pointer(300, 300);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void StackPanelStacksChildrenInsideItsPadding()
        {
            var panel = new StackPanel { Padding = new Vector4(5) };
            panel.VisualChildren.Add(new UIControl { Width = 40, Height = 20 });
            panel.VisualChildren.Add(new UIControl { Width = 60, Height = 30 });
            Add(panel);

            // Width is the widest child plus both side paddings, 60+5+5 = 70; height is the
            // children's heights summed plus padding, 20+30+5+5 = 60.
            Assert.Equal(new Vector2(70, 60), new Vector2(panel.DesiredWidth, panel.DesiredHeight));
            // The first child starts at the top padding, 5, and the second right below it at 5+20
            // = 25.
            Assert.Equal(new[] { 5f, 25f }, panel.VisualChildren.Select(child => child.ActualY));
        }

        [Fact]
        public void ScrollViewerOffsetStaysWithinItsContent()
        {
            var viewer = Add(new ScrollViewer { Width = 100, Height = 200, Content = new UIControl { Height = 500 } });

            // A long turn of the wheel towards the user stops where the content's end shows.
            Pointer(50, 50, wheel: -120 * 1000);
            // Content 500 tall in a viewer 200 tall allows at most 500-200 = 300; the far larger
            // wheel turn is held to that.
            Assert.Equal(300, viewer.VerticalOffset);

            // A negative offset set directly is held at 0.
            viewer.VerticalOffset = -50;
            Assert.Equal(0, viewer.VerticalOffset);
        }

        [Fact]
        public void ButtonIsDrawnWithTheThemeStateOfItsVisualState()
        {
            var button = Add(new Button { Width = 100, Height = 40 });
            string drawnState = null;
            // Instead of drawing, the callback records the name of the theme state the button is
            // rendered with.
            renderer.RenderCallbacks["Button"] = context => drawnState = context.State.Name;
            // SpriteBatch.Begin needs a graphics device, so the renderer is told its batch is open.
            typeof(UIRenderer).GetField("batchActive", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(renderer, true);
            var renderContext = new RenderContext { Opacity = 1, RenderTransform = RenderTransform.Identity };

            // Hovering over the button gives its MouseOver state.
            Pointer(50, 20);
            button.Render(renderContext);
            Assert.Equal("MouseOver", drawnState);

            // The theme has no "Pressed" state, so its first state is used.
            Pointer(50, 20, pressed: true);
            button.Render(renderContext);
            Assert.Equal("Default", drawnState);
        }

        [Fact]
        public void FontMeasuresTextKernedAgainstThePreviousCharacter()
        {
            using (var font = new Font(null, DejaVuSans, 20))
            {
                // Kerning makes "AV" narrower than A and V measured apart; measuring V with 'A' as
                // the previous character gives exactly the pair's width.
                Assert.True(font.MeasureWidth("AV") < font.MeasureWidth("A") + font.MeasureWidth("V"));
                Assert.Equal(font.MeasureWidth("AV"), font.MeasureWidth("A") + font.MeasureWidth("V", 'A'));
            }
        }

        [Fact]
        public void FontWithoutItsFileFallsBackToDejaVuSans()
        {
            using (var missing = new Font(null, "Fonts/Missing.ttf", 20))
            using (var dejaVu = new Font(null, DejaVuSans, 20))
            {
                // Equal widths for the same text show that the missing file was replaced by
                // DejaVuSans.
                Assert.Equal(dejaVu.MeasureWidth("Hello"), missing.MeasureWidth("Hello"));
            }
        }

        [Fact]
        public void ClickedTextBoxTakesTypedCharactersUpToMaxLength()
        {
            var box = Add(new TextBox { Width = 200, Height = 30, MaxLength = 3 });

            // A press and release inside the box at (10, 10) focuses it before any key is typed.
            Pointer(10, 10);
            Pointer(10, 10, pressed: true);
            Pointer(10, 10);
            // D is dropped once three characters are held, and the letters arrive lower case
            // because no shift key is down.
            foreach (var key in new[] { Keys.A, Keys.B, Keys.C, Keys.D })
                Type(key);
            Assert.Equal("abc", box.Text);

            // Back removes the last character, leaving room under MaxLength again.
            Type(Keys.Back);
            Assert.Equal("ab", box.Text);
        }

        /// <summary>
        /// Layout runs right away, so desired sizes and actual positions can be read without
        /// waiting for an update frame.
        /// </summary>
        private T Add<T>(T control) where T : UIControl
        {
            screen.Children.Add(control);
            screen.UpdateLayout();
            return control;
        }

        private void Pointer(int x, int y, bool pressed = false, int wheel = 0)
        {
            // Only the left button changes. The wheel value is a running total rather than a step,
            // so one call with -120000 after states of 0 counts as one turn of that size.
            var left = pressed ? ButtonState.Pressed : ButtonState.Released;
            input.Update(new KeyboardState(), new MouseState(x, y, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        private void Type(Keys key)
        {
            // Key down, then every key up, keeping the mouse as it is, so each key is pressed and
            // released once and no mouse movement is seen.
            input.Update(new KeyboardState(key), input.GetState());
            input.Update(new KeyboardState(), input.GetState());
        }

        private static ThemeStyle Style(string name, params string[] states)
        {
            // States are added in the order given, so the first name passed becomes the style's
            // first state, the one used when a state is missing.
            var style = Make<ThemeStyle>("Name", name);
            foreach (var state in states)
                style.States.Add(Make<ThemeState>("Name", state));
            return style;
        }
    }
}
