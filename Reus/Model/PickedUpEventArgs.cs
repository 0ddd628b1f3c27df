using System;
using Reus.Model.Giants;

namespace Reus.Model
{
    /// <summary>
    /// Raised when a giant takes an item.
    /// </summary>
    public class PickedUpEventArgs : EventArgs
    {
        public Giant Giant { get; private set; }

        public PickedUpEventArgs(Giant giant)
        {
            Giant = giant;
        }
    }
}
