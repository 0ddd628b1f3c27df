/*
 * Event data that carries the animation instance that finished; the constructor sets it once.
 */
using System;
using QuaviBex.Diagnostics;
using QuaviBex.Extensions;

namespace QuaviBex.Animation
{
    public class AnimationFinishedEventArgs : EventArgs
    {
        public AnimationInstance Instance { get; private set; }

        public AnimationFinishedEventArgs(AnimationInstance instance)
        {
            Instance = instance;
        }
    }
}
