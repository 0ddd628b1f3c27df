/*
 * Builds the "First Steps" in-game unlock. Its condition is a GiantAbilityUnlockCondition for
 * CreateForest with MaxCastAmount 1 and the Forest giant type, and the Deer nature asset is its
 * unlockable.
 */
using System;
using Reus.Unlock.Unlocks;
using Reus.Controller.Unlock.UnlockConditions.UnlockTriggers;
using Reus.Actions;
using Reus.Unlock.Unlockables;
using Reus.Model;
using Reus.Unlock;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Settings.Model;

namespace Reus.Controller.Unlock.Unlocks
{
    class CreateForestUnlock: Reus.Unlock.Unlockable<InGameUnlockCondition>
    {
        public CreateForestUnlock(Planet planet, UserActionPump pump): base("First Steps")
        {
            Condition = new GiantAbilityUnlockCondition()
            {
                AbilityName = Ability.CreateForest,
                MaxCastAmount = 1,
                Type = GiantType.Forest
            };

            ActualUnlockable = new NatureAssetUnlockable("Deer");
        }
    }
}
