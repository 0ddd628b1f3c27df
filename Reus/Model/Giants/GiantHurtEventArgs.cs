using System;

namespace Reus.Model.Giants
{
    /// <summary>
    /// Raised on every change of a giant's health, up as well as down.
    /// </summary>
    public class GiantHurtEventArgs : EventArgs
    {
        public GiantHurtEventArgs(float oldHealth, float newHealth)
        {
            OldHealth = oldHealth;
            NewHealth = newHealth;
        }

        public float OldHealth { get; private set; }
        public float NewHealth { get; private set; }
    }
}
