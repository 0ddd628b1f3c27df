/*
 * Declares the "Alloys" unlockable, which is met in game by completing the project named "Blast
 * Furnace", and links it to the Alloys achievement.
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
    class Alloys : Unlockable<InGameUnlockCondition>
    {
        public Alloys()
            : base("Alloys")
        {
            // Only a condition and an achievement are set here; no ActualUnlockable is assigned in
            // this constructor.
            Condition = new ProjectCompletedCondition("Blast Furnace");

            Achievement = Achievements.Alloys;
        }
    }
}
