using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace QuaviBex.Input
{
    /// <summary>
    /// Polls MonoGame's keyboard and mouse once a frame and raises the changes as events: key and
    /// button presses and releases, typed characters, moves and wheel turns.
    /// </summary>
    public class InputManager : IInputService, IKeyboard, IMouse
    {
        // The usual desktop double-click time and the distance the second press may drift.
        private static readonly TimeSpan DoubleClickTime = TimeSpan.FromMilliseconds(500);
        private const int DoubleClickDistance = 4;
        // MonoGame counts 120 wheel units per notch.
        private const float WheelUnitsPerNotch = 120f;

        private readonly Stopwatch clock = Stopwatch.StartNew();
        private KeyboardState lastKeyboard;
        private MouseState lastMouse;
        private MouseButtons lastPressButtons;
        private TimeSpan lastPressTime;
        private Point lastPressPosition;

        public event Action<Keys> KeyPressed;
        public event Action<Keys> KeyReleased;
        public event Action<char> CharacterEntered;
        public event Action<MouseButtons, bool> MouseButtonPressed;
        public event Action<MouseButtons> MouseButtonReleased;
        public event Action<float, float> MouseMoved;
        public event Action<float> MouseWheelRotated;

        /// <summary>
        /// Registers itself as the IInputService of the given services and reads the mouse of the
        /// given window.
        /// </summary>
        public InputManager(GameServiceContainer services, IntPtr windowHandle)
        {
            services.AddService(typeof(IInputService), this);
            Mouse.WindowHandle = windowHandle;
        }

        public IKeyboard GetKeyboard()
        {
            return this;
        }

        public IMouse GetMouse()
        {
            return this;
        }

        public MouseState GetState()
        {
            return lastMouse;
        }

        public void Update()
        {
            Update(Keyboard.GetState(), Mouse.GetState());
        }

        /// <summary>
        /// Compares the given states with the previous ones and raises an event for each change.
        /// </summary>
        public void Update(KeyboardState keyboard, MouseState mouse)
        {
            var previousKeyboard = lastKeyboard;
            var previousMouse = lastMouse;
            lastKeyboard = keyboard;
            lastMouse = mouse;

            foreach (var key in previousKeyboard.GetPressedKeys())
            {
                if (keyboard.IsKeyUp(key))
                    KeyReleased?.Invoke(key);
            }

            var shift = keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift);
            foreach (var key in keyboard.GetPressedKeys())
            {
                if (previousKeyboard.IsKeyDown(key))
                    continue;

                KeyPressed?.Invoke(key);
                var character = ToCharacter(key, shift, keyboard.CapsLock);
                if (character != '\0')
                    CharacterEntered?.Invoke(character);
            }

            if (mouse.X != previousMouse.X || mouse.Y != previousMouse.Y)
                MouseMoved?.Invoke(mouse.X, mouse.Y);

            var pressed = GetButtons(mouse) & ~GetButtons(previousMouse);
            var released = GetButtons(previousMouse) & ~GetButtons(mouse);

            if (released != MouseButtons.None)
                MouseButtonReleased?.Invoke(released);

            if (pressed != MouseButtons.None)
            {
                // A press counts as a double click when the same buttons were pressed a moment
                // before at about the same place; the one after it starts a new pair.
                var now = clock.Elapsed;
                var isDoubleClick = pressed == lastPressButtons && now - lastPressTime <= DoubleClickTime
                    && Math.Abs(mouse.X - lastPressPosition.X) <= DoubleClickDistance
                    && Math.Abs(mouse.Y - lastPressPosition.Y) <= DoubleClickDistance;
                lastPressButtons = isDoubleClick ? MouseButtons.None : pressed;
                lastPressTime = now;
                lastPressPosition = mouse.Position;
                MouseButtonPressed?.Invoke(pressed, isDoubleClick);
            }

            if (mouse.ScrollWheelValue != previousMouse.ScrollWheelValue)
                MouseWheelRotated?.Invoke((mouse.ScrollWheelValue - previousMouse.ScrollWheelValue) / WheelUnitsPerNotch);
        }

        private static MouseButtons GetButtons(MouseState mouse)
        {
            return (mouse.LeftButton == ButtonState.Pressed ? MouseButtons.Left : MouseButtons.None)
                | (mouse.RightButton == ButtonState.Pressed ? MouseButtons.Right : MouseButtons.None)
                | (mouse.MiddleButton == ButtonState.Pressed ? MouseButtons.Middle : MouseButtons.None);
        }

        /// <summary>
        /// The character a key types on a plain US layout: letters, digits, space and the signs;
        /// '\0' for keys that type none.
        /// </summary>
        private static char ToCharacter(Keys key, bool shift, bool capsLock)
        {
            if (key >= Keys.A && key <= Keys.Z)
                return shift != capsLock ? (char)key : char.ToLowerInvariant((char)key);
            if (key >= Keys.D0 && key <= Keys.D9)
                return shift ? ")!@#$%^&*("[key - Keys.D0] : (char)('0' + (key - Keys.D0));
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                return (char)('0' + (key - Keys.NumPad0));

            switch (key)
            {
                case Keys.Space: return ' ';
                case Keys.OemMinus: return shift ? '_' : '-';
                case Keys.OemPeriod: return shift ? '>' : '.';
                case Keys.OemComma: return shift ? '<' : ',';
                case Keys.OemQuestion: return shift ? '?' : '/';
                case Keys.OemSemicolon: return shift ? ':' : ';';
                case Keys.OemQuotes: return shift ? '"' : '\'';
                case Keys.OemPlus: return shift ? '+' : '=';
                case Keys.OemOpenBrackets: return shift ? '{' : '[';
                case Keys.OemCloseBrackets: return shift ? '}' : ']';
                case Keys.OemPipe: return shift ? '|' : '\\';
                case Keys.OemTilde: return shift ? '~' : '`';
                default: return '\0';
            }
        }
    }
}
