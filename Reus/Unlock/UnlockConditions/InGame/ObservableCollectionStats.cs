/*
 * Holds counts of added and removed items, a current size, and lists of the items added and
 * removed.
 */
using System.Collections.Generic;

namespace Reus.Unlock.UnlockConditions.InGame
{
    internal struct ObservableCollectionStats<T> {
        public int TotalAdded;
        public int TotalRemoved;
        public int CurrentSize;

        public System.Collections.Generic.IList<T> Added;
        public System.Collections.Generic.IList<T> Removed;
    }
}
