/*
 * Declares the "Great Development" unlockable. At game end it passes if the planet has a level 3
 * challenge that is Done, or any challenge above level 3. It unlocks the Yak assets and its
 * achievement.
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
    class GreatDevelopment : Unlockable<EndGameUnlockCondition>
    {
        public GreatDevelopment()
            : base("Great Development")
        {
            // Because && binds tighter than ||, a level 4 challenge passes in any state, while a
            // level 3 challenge must be in CivChallengeState.Done.
            Condition = new EvaluationCondition(planet =>
                planet.Challenges.Any(c => c.Description.Level == 3 && c.State == CivChallengeState.Done
                    || c.Description.Level > 3));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Yak"),
                new NatureAssetUnlockable("Great Yak"));

            Achievement = Achievements.Great_Development;
        }
    }
}
