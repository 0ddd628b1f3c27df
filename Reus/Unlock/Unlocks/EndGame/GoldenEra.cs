/*
 * Declares the "Golden Era" unlockable, which at game end passes when the planet's own Prosperity
 * reaches 2000. It unlocks the Snow Leopard assets and its achievement.
 */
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
    class GoldenEra : Unlockable<EndGameUnlockCondition>
    {
        public GoldenEra()
            : base("Golden Era")
        {
            // This reads Prosperity on the planet itself, not the per-civilization Propsperity
            // used by other conditions. A value of 1999.9 fails and 2000 passes.
            Condition = new EvaluationCondition(planet => planet.Prosperity >= 2000f);

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Snow Leopard"),
                new NatureAssetUnlockable("Great Snow Leopard"));

            Achievement = Achievements.Golden_Era;
        }
    }
}
