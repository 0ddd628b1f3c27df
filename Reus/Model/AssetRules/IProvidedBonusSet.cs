/*
 * An enumerable set of bonus values, indexed by property, that raises Changed.
 */
using System.Collections.Generic;

namespace Reus.Model.AssetRules
{
    public interface IProvidedBonusSet : IEnumerable<KeyValuePair<BonusProperty, float>>
    {
        event System.EventHandler Changed;
        float this[BonusProperty property] { get; }
    }
}
