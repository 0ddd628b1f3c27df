/*
 * Declares the "Post-Classical Era" unlockable, which at game end passes when the planet's
 * Prosperity reaches 600. It unlocks three Foxglove tiers and its achievement.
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
    class PostClassicalEra : Unlockable<EndGameUnlockCondition>
    {
        public PostClassicalEra()
            : base("Post-Classical Era")
        {
            // This is the same planet-level value Golden Era tests against 2000. Any planet
            // reaching 2000 therefore meets this condition as well.
            Condition = new EvaluationCondition(planet => planet.Prosperity >= 600f);

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Foxglove"),
                new NatureAssetUnlockable("Great Foxglove"),
                new NatureAssetUnlockable("Superior Foxglove"));

            Achievement = Achievements.PostClassical_Era;
        }
    }
}
