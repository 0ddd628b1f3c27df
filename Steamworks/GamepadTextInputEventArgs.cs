/*
 * Event data carrying a text string and a flag saying whether that input was submitted.
 */
using System;

namespace Steamworks
{
    public class GamepadTextInputEventArgs : EventArgs
    {
        public string text;
        public bool submitted;

        /// <summary>
        /// The input argument is stored in text unchanged, with no null check.
        /// </summary>
        public GamepadTextInputEventArgs(string input, bool submitted)
        {
            this.text = input;
            this.submitted = submitted;
        }
    }
}
