/*
 * Declares the "Rich World" unlockable, which at game end passes when the Wealth of all
 * civilizations adds up to at least 1000. It unlocks the Cinnamomum assets.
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
    class RichWorld : Unlockable<EndGameUnlockCondition>
    {
        public RichWorld()
            : base("Rich World")
        {
            // For example, civilizations with 400, 350 and 250 Wealth sum to 1000 and pass. With
            // no civilizations the sum is 0, so the condition fails.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Sum(c => c.Wealth) >= 1000f);

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Cinnamomum"),
                new NatureAssetUnlockable("Great Cinnamomum"));

            Achievement = Achievements.Rich_World;
        }
    }
}
