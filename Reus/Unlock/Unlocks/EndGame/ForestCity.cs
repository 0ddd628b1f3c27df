/*
 * Declares the "Forest City" unlockable. At game end it passes if some Forest-type civilization
 * has Propsperity of at least 500. It unlocks the Plum Tree assets and its achievement.
 */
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
    class ForestCity : Unlockable<EndGameUnlockCondition>
    {
        public ForestCity()
            : base("Forest City")
        {
            // This uses the same type test as Forest Town, but with a threshold of 500 instead of
            // 300. A Forest civilization at 500 or more therefore meets both conditions.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 500f
                    && c.CivilizationType == PatchType.Forest));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Plum Tree"),
                new NatureAssetUnlockable("Great Plum Tree"));

            Achievement = Achievements.Forest_City;
        }
    }
}
