/*
 * Declares the "Specialized Economy" unlockable. At game end, the planet needs at least three Done
 * challenges of level 2 or higher. It unlocks three Grey Fox tiers and its achievement.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Actions;
using Reus.Settings.Model;
using Reus.Unlock.Unlocks;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;


namespace Reus.Unlock.Unlocks.EndGame
{
    class SpecializedEconomy : Unlockable<EndGameUnlockCondition>
    {
        public SpecializedEconomy()
            : base("Specialized Economy")
        {
            // This uses the same filter as Specialization but counts the matches. For example, two
            // Done level 2 challenges plus one unfinished level 3 challenge count as 2 and fail.
            Condition = new EvaluationCondition(planet =>
                planet.Challenges.Count(c => c.Description.Level >= 2
                    && c.State == CivChallengeState.Done) >= 3);

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Grey Fox"),
                new NatureAssetUnlockable("Great Grey Fox"),
                new NatureAssetUnlockable("Superior Grey Fox"));

            Achievement = Achievements.Specialized_Economy;
        }
    }
}
