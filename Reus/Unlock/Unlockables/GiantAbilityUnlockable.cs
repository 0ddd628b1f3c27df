/*
 * Links an unlockable to one level of a giant ability. Locking and unlocking go through the shared
 * GlobalLockManager keyed by both ability name and level, so each level is locked separately.
 */
using QuaviBex;
using Microsoft.Xna.Framework.Content;
using Reus.View.Nature;
using Reus.Model;

namespace Reus.Unlock.Unlockables
{
    class GiantAbilityUnlockable : IActualUnlockable
    {
        public GlobalLockManager LockManager
        {
            get; private set;
        }

        public string AbilityName
        {
            get;
            set;
        }

        public int AbilityLevel
        {
            get;
            set;
        }

        public GiantAbilityUnlockable(string name, int level)
        {
            LockManager = Singleton<GlobalLockManager>.Instance;
            AbilityName = name;
            AbilityLevel = level;
        }


        #region IActualUnlockable Members

        public void UnlockData()
        {
            LockManager.UnlockGiantAbility(AbilityName, AbilityLevel);
        }

        public void LockData()
        {
            LockManager.LockedData.LockGiantAbility(AbilityName, AbilityLevel);
        }

        /// <summary>
        /// No icon is built; default(Icon) is always returned.
        /// </summary>
        public Icon CreateIcon(ContentManager contentManager)
        {
            return default(Icon);
        }

        /// <summary>
        /// Both texts have private setters that this class never assigns, so they read as null.
        /// </summary>
        public string LockedText
        {
            get; private set;
        }

        public string UnlockedText
        {
            get; private set;
        }
        #endregion

        #region INamedObject Members

        public string Name
        {
            get 
            {
                return AbilityName;
            }
        }

        #endregion
    }
}
