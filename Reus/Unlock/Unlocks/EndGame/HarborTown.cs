/*
 * Declares the "Harbor Town" unlockable. At game end, some civilization needs Propsperity of at
 * least 400 and at least eight Ocean patches in its Reach. It unlocks the Anglerfish assets.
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
    class HarborTown : Unlockable<EndGameUnlockCondition>
    {
        public HarborTown()
            : base("Harbor Town")
        {
            // Both thresholds are double Fishing Village's 200 and 4 on the same ocean count. Any
            // civilization meeting this condition therefore also meets that one.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 400f
                    && c.Reach.Count(p => p.Type == PatchType.Ocean) >= 8));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Anglerfish"),
                new NatureAssetUnlockable("Great Anglerfish"));

            Achievement = Achievements.Harbor_Town;
        }
    }
}
