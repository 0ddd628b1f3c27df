/*
 * Declares the "Fresh Mountain Air" unlockable, which is met in game by completing the project
 * named "Mountain Lodge", and links it to its achievement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Reus.Model;
using Reus.Actions;
using Reus.Settings.Model;
using Reus.Unlock.Unlocks;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock.Unlockables;
using Reus.Settings.View;


namespace Reus.Unlock.Unlocks.EndGame
{
    class FreshMountainAir : Unlockable<InGameUnlockCondition>
    {
        public FreshMountainAir()
            : base("Fresh Mountain Air")
        {
            // This entry sets no ActualUnlockable; only its condition and achievement are
            // configured.
            Condition = new ProjectCompletedCondition("Mountain Lodge");

            Achievement = Achievements.Fresh_Mountain_Air;
        }
    }
}
