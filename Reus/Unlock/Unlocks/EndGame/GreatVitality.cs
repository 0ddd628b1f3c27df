/*
 * Declares the "Great Vitality" unlockable. At game end, some civilization needs Population,
 * Technology and Wealth each at 150 or more. It unlocks the Coffea assets and its achievement.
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
    class GreatVitality : Unlockable<EndGameUnlockCondition>
    {
        public GreatVitality()
            : base("Great Vitality")
        {
            // All three values must hold for the same civilization. For example, a civilization at
            // 200, 180 and 149 fails on Wealth.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(civ => civ.Population >= 150f
                    && civ.Technology >= 150f
                    && civ.Wealth >= 150f));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Coffea"),
                new NatureAssetUnlockable("Great Coffea"));

            Achievement = Achievements.Great_Vitality;
        }
    }
}
