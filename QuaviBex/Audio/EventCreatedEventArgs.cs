/*
 * Carries the sound event instance just made by AudioManager.CreateEvent to EventCreated
 * subscribers.
 */
using System;

namespace QuaviBex.Audio
{
    public class EventCreatedEventArgs : EventArgs
    {
        public EventCreatedEventArgs(SoundEventInstance instance)
        {
            this.Instance = instance;
        }

        public SoundEventInstance Instance { get; private set; }
    }
}
