using System;
using System.Linq;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Unlock.Unlocks.EndGame
{
    class WorldEconomy: Unlockable<EndGameUnlockCondition>
    {
        public WorldEconomy()
            : base("World Economy")
        {
            // Counts level 3 challenges only when completed, and challenges above level 3
            // likewise only when completed. At least three are needed; two completed level 3 plus one
            // completed level 4 passes.
            Condition = new EvaluationCondition((planet) => planet.Challenges.Count((c) => 
                ( c.Description.Level == 3 && c.State == CivChallengeState.Completed ) ||
                ( c.Description.Level > 3 && c.State == CivChallengeState.Completed ) ) >= 3);

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Tea Plant"),
                new NatureAssetUnlockable("Great Tea Plant"));

            Achievement = Model.Achievements.World_Economy;
        }
    }
}
