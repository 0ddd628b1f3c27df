/*
 * Declares the "Legendary Warriors" unlockable. At game end it passes if any civilization has six
 * or more war marks. It unlocks the Wolf assets and its achievement.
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
    class LegendaryWarriors : Unlockable<EndGameUnlockCondition>
    {
        public LegendaryWarriors()
            : base("Legendary Warriors")
        {
            // There is no Propsperity test, unlike Fiscal-Military State. A civilization with 6
            // war marks passes at any prosperity, while 5 marks fail.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.WarMarks.Count() >= 6));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Wolf"),
                new NatureAssetUnlockable("Great Wolf"));

            Achievement = Achievements.Legendary_Warriors;
        }
    }
}
