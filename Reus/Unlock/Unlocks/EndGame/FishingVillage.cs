/*
 * Declares the "Fishing Village" unlockable. At game end, some civilization needs Propsperity of
 * at least 200 and at least four Ocean patches in its Reach. It unlocks three Phosphorus tiers.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Reus.Model;
using Reus.Actions;
using Reus.Settings.Model;
using Reus.Unlock.Unlocks;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;


namespace Reus.Unlock.Unlocks.EndGame
{
    class FishingVillage : Unlockable<EndGameUnlockCondition>
    {
        public FishingVillage()
            : base("Fishing Village")
        {
            // Ocean patches are counted in Reach rather than GetReach(0). For example, a
            // civilization at 210 with 4 ocean patches passes, while one with only 3 fails.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 200f
                    && c.Reach.Count(p => p.Type == PatchType.Ocean) >= 4));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Phosphorus"),
                new NatureAssetUnlockable("Great Phosphorus"),
                new NatureAssetUnlockable("Superior Phosphorus"));

            Achievement = Achievements.Fishing_Village;
        }
    }
}
