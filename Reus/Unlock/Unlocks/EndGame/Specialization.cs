/*
 * Declares the "Specialization" unlockable. At game end it passes if the planet has any challenge
 * of level 2 or higher in the Done state. It unlocks three Papaya tiers and its achievement.
 */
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
    class Specialization : Unlockable<EndGameUnlockCondition>
    {
        public Specialization()
            : base("Specialization")
        {
            // Unlike Great Development, the Done state is required at every level here. An
            // unfinished level 4 challenge does not count, while a finished level 2 challenge
            // does.
            Condition = new EvaluationCondition(planet =>
                planet.Challenges.Any(c => c.Description.Level >= 2
                    && c.State == CivChallengeState.Done));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Papaya"),
                new NatureAssetUnlockable("Great Papaya"),
                new NatureAssetUnlockable("Superior Papaya"));

            Achievement = Achievements.Specialization;
        }
    }
}
