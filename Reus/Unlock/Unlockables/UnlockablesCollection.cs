/*
 * Groups several unlockable payloads so they lock and unlock together. LockData and UnlockData are
 * forwarded to each member in list order, while the icon, unlocked text and name come from the
 * first member.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.View.Nature;

namespace Reus.Unlock.Unlockables
{
    /// <summary>
    /// Collects Unlockables into meta unlockables.
    /// Once a collected unlockable is unlocked, all collected unlockables will be unlocked.
    /// </summary>
    class UnlockablesCollection : IActualUnlockable
    {
        /// <summary>
        /// Holds all the unlockables within this collection.
        /// </summary>
        public List<IActualUnlockable> Unlockables
        {
            get;
            set;
        }


        public UnlockablesCollection(params IActualUnlockable[] unlocks)
        {
            // The params array is copied into a new list, so changes to the caller's array do not
            // reach this collection.
            Unlockables = new List<IActualUnlockable>(unlocks);
        }

        #region IActualUnlockable Members

        public void UnlockData()
        {
            Unlockables.ForEach(unlockable => unlockable.UnlockData());
        }

        public void LockData()
        {
            Unlockables.ForEach(unlockable => unlockable.LockData());
        }

        public Icon CreateIcon(ContentManager contentManager)
        {
            // First throws InvalidOperationException on an empty list, so the collection needs at
            // least one member for its icon, text and name.
            return Unlockables.First().CreateIcon(contentManager);
        }

        public string UnlockedText
        {
            get 
            {
                return Unlockables.First().UnlockedText;
            }
        }

        #endregion

        #region INamedObject Members

        public string Name
        {
            get 
            {
                return Unlockables.First().Name;
            }
        }

        #endregion
    }
}
