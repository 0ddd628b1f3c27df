/*
 * Hit-tests items gathered from one or more collections and returns those under a world position.
 * Results are lazy: the collections are enumerated, in the order given, each time the result is
 * enumerated, so later changes to them are seen.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;

namespace Reus.View.Pickers
{
    using IItemRepresentation = IItemRepresentation<Model.IItem>;

    internal class ItemPicker : IPicker<IItemRepresentation>
    {
        List<IEnumerable<IItemRepresentation>> items;

        public ItemPicker(IEnumerable<IItemRepresentation> items, params IEnumerable<IItemRepresentation>[] otherItems)
        {
            this.items = new List<IEnumerable<IItemRepresentation>>();
            this.items.Add(items);
            this.items.AddRange(otherItems);
        }

        public IEnumerable<IItemRepresentation> GetObjectsAt(Vector2 worldPosition)
        {
            return items.SelectMany(e => e).Where(item => item.HitTest(worldPosition));
        }
    }
}
