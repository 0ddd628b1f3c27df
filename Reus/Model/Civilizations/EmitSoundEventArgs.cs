/*
 * Event payload carrying the name of a sound event to emit, fixed at construction.
 */
using System;

namespace Reus.Model.Civilizations
{
    public class EmitSoundEventArgs : EventArgs
    {
        public EmitSoundEventArgs(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; private set; }
    }
}
