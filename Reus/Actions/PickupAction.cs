/*
 * Has a giant pick up an IPickupableItem; the GiantAction base holds the giant.
 */
using Reus.Model;
using Reus.Model.Giants;

namespace Reus.Actions
{
    public class PickupAction : GiantAction
    {
        public PickupAction(Giant giant, IPickupableItem item)
            : base(giant)
        {
            this.Item = item;
        }

        public IPickupableItem Item
        {
            get;
            private set;
        }
    }
}
