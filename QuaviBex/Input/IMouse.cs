using System;
using Microsoft.Xna.Framework.Input;

namespace QuaviBex.Input
{
    public interface IMouse
    {
        /// <summary>
        /// Raised with the buttons pressed and whether the press completes a double click.
        /// </summary>
        event Action<MouseButtons, bool> MouseButtonPressed;

        event Action<MouseButtons> MouseButtonReleased;

        /// <summary>
        /// Raised with the new position in window pixels.
        /// </summary>
        event Action<float, float> MouseMoved;

        /// <summary>
        /// Raised with the wheel turn in notches; positive is away from the user.
        /// </summary>
        event Action<float> MouseWheelRotated;

        MouseState GetState();
    }
}
