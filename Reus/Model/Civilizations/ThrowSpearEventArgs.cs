using System;
using Reus.Model.Giants;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// A spear leaving the thrower's hand: its flight time and the giant aimed at, if any.
    /// </summary>
    public class ThrowSpearEventArgs : EventArgs
    {
        public float Duration { get; set; }
        public Giant Giant { get; set; }
    }
}
