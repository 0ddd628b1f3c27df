/*
 * An item that raises an event when it is picked up.
 */
using System;

namespace Reus.Model
{
    public interface IPickupableItem : IItem
    {
        event EventHandler<PickedUpEventArgs> PickedUp;
    }
}
