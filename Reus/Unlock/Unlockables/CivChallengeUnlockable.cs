/*
 * Links an unlockable to a civilization challenge by name. The constructor looks up the challenge
 * definition in ModelSettings and throws if the name is unknown; LockedText and UnlockedText read
 * from that definition. Locking and unlocking go through the shared GlobalLockManager. CreateIcon
 * looks the challenge up in the challenge view settings.
 */
using System;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using QuaviBex;
using Microsoft.Xna.Framework.Content;
using Reus.View.Nature;

namespace Reus.Unlock.Unlockables
{
    class CivChallengeUnlockable : IActualUnlockable
    {
        public GlobalLockManager LockManager
        {
            // Starts as the GlobalLockManager singleton; the public setter lets another manager be
            // supplied.
            get; set;
        }

        public string CivChallengeName
        {
            get;
            private set;
        }

        public CivChallengeUnlockable(string name)
        {
            LockManager = Singleton<GlobalLockManager>.Instance;
            CivChallengeName = name;

            if(!ModelSettings.Instance.ChallengeDefinitions.TryGet(CivChallengeName, out challengeDesc))
                throw new Exception(string.Format("Could not find a challenge called {0}.", CivChallengeName));
        }

        #region IActualUnlockable Members

        public void UnlockData()
        {
            // Unlocking is a call on the manager itself, while locking goes through its
            // LockedData; both are keyed by the challenge name.
            LockManager.UnlockCivChallenge(CivChallengeName);
        }

        public void LockData()
        {
            LockManager.LockedData.LockCivChallenge(CivChallengeName);
        }

        public Icon CreateIcon(Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {
            var rsd = contentManager.Load<ChallengeRepresentationSettingsDatabase>("Settings/View/ChallengesI18n");
            ChallengeRepresentationSettings settings;
            // A challenge without a view entry yields default(Icon) instead of throwing.
            if(rsd.TryGet(CivChallengeName, out settings))
                return settings.Icon.CreateIcon(contentManager);

            return default(Icon);
        }

        CivChallengeDescription challengeDesc;

        public string LockedText
        {
            get 
            {
                return challengeDesc.LockedText;
            }
        }

        public string UnlockedText
        {
            get 
            {
                return challengeDesc.UnlockedText;
            }
        }

        #endregion

        #region INamedObject Members

        public string Name
        {
            get 
            {
                return CivChallengeName;
            }
        }

        #endregion
    }
}
