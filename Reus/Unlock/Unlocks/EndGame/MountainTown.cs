/*
 * Declares the "Mountain Town" unlockable. At game end, some civilization needs Propsperity of at
 * least 400 and at least eight Mountain patches in its Reach. It unlocks the Langur Monkey assets.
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
    class MountainTown : Unlockable<EndGameUnlockCondition>
    {
        public MountainTown()
            : base("Mountain Town")
        {
            // Mountain patches are counted in Reach. For example, a civilization at 450 with 8
            // mountain patches passes, while one at 450 with 7 fails.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 400f
                    && c.Reach.Count(p => p.Type == PatchType.Mountain) >= 8));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Langur Monkey"),
                new NatureAssetUnlockable("Great Langur Monkey"));

            Achievement = Achievements.Mountain_Town;
        }
    }
}
