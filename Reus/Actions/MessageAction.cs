/*
 * Holds a letterbox toggle with an optional duration and GameplayActionBit flags, and a text
 * message formatted once at construction.
 */
using System;

namespace Reus.Actions
{
    public class LetterBoxAction : IUserAction
    {
        public LetterBoxAction(bool show, TimeSpan? duration, GameplayActionBit actionBit)
        {
            ActionBit = actionBit;
            Duration = duration;
            Show = show;
        }

        public TimeSpan? Duration { get; private set; }
        public bool Show { get; private set; }
        public GameplayActionBit ActionBit { get; private set; }
    }

    public class Message : IUserAction
    {
        public string Text
        {
            get;
            set;
        }

        public Message(string format, params object[] args)
        {
            // Formatting runs immediately, so a bad format string throws here, and later changes
            // to args do not affect Text.
            Text = string.Format(format, args);
        }
    }
}
