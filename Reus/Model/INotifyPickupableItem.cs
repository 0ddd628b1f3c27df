namespace Reus.Model
{
    /// <summary>
    /// This interface is used for Items that want to notify Giants when they are picked up.  It's
    /// redundant to have it here, because it could become IPickupableItem.PickedUp.  However, it
    /// requires that the IPickupableItem operates with a backing field.
    /// </summary>
    internal interface INotifyPickupableItem : IPickupableItem
    {
        /// <summary>
        /// The giant that did the pickup is passed to the item directly, not through the PickedUp
        /// event.
        /// </summary>
        void PickedUp(Giants.Giant giant);
    }
}
