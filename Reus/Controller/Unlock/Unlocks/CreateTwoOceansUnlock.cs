/*
 * Builds the "TwoOceans" in-game unlock from a GiantAbilityUnlockCondition for CreateOcean with
 * MaxCastAmount 1 and the Ocean giant type.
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
using Reus.Model.Giants;
using Reus.Settings.Model;

namespace Reus.Controller.Unlock.Unlocks
{
    public class CreateTwoOceansUnlock: Reus.Unlock.Unlockable<InGameUnlockCondition>
    {
        public CreateTwoOceansUnlock() : base("TwoOceans")
        {
            // Setting ActualUnlockable to null explicitly leaves this unlock with only its
            // condition and no unlockable attached.
            ActualUnlockable = null;
            Condition = new GiantAbilityUnlockCondition()
            {
                AbilityName = Ability.CreateOcean,
                MaxCastAmount = 1,
                Type = GiantType.Ocean
            };
        }
    }
}
