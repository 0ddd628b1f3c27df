/*
 * Declares the "Fiscal-Military State" unlockable. At game end, some civilization needs
 * Propsperity of at least 200 and three or more war marks. It unlocks the three Boar asset tiers
 * and its achievement.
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
    class FiscalMilitaryState : Unlockable<EndGameUnlockCondition>
    {
        public FiscalMilitaryState()
            : base("Fiscal-Military State")
        {
            // Both tests must hold for the same civilization: one at 250 Propsperity with 2 war
            // marks fails, even if another civilization at 150 has 4 marks.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 200f
                    && c.WarMarks.Count() >= 3));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Boar"),
                new NatureAssetUnlockable("Great Boar"),
                new NatureAssetUnlockable("Superior Boar"));

            Achievement = Achievements.FiscalMilitary_State;
        }
    }
}
