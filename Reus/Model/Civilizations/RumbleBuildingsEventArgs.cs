/*
 * Event payload carrying a rumble duration as a public float field set by the constructor.
 */
using System;

namespace Reus.Model.Civilizations
{
    public class RumbleBuildingsEventArgs : EventArgs
    {
        public float duration;

        public RumbleBuildingsEventArgs(float duration)
        {
            this.duration = duration;
        }
    }
}
