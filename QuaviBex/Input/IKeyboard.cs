using System;
using Microsoft.Xna.Framework.Input;

namespace QuaviBex.Input
{
    public interface IKeyboard
    {
        event Action<Keys> KeyPressed;

        event Action<Keys> KeyReleased;

        /// <summary>
        /// Raised with the character a key press types.
        /// </summary>
        event Action<char> CharacterEntered;
    }
}
