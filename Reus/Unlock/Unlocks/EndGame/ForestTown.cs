/*
 * Declares the "Forest Town" unlockable. At game end it passes if some Forest-type civilization
 * has Propsperity of at least 300. It unlocks the Wisent assets and its achievement.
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
    class ForestTown : Unlockable<EndGameUnlockCondition>
    {
        public ForestTown()
            : base("Forest Town")
        {
            // A Forest civilization at 350 passes here but falls short of Forest City's 500
            // threshold. A non-Forest civilization at 1000 fails the type test.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 300f
                    && c.CivilizationType == PatchType.Forest));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Wisent"),
                new NatureAssetUnlockable("Great Wisent"));

            Achievement = Achievements.Forest_Town;
        }
    }
}
