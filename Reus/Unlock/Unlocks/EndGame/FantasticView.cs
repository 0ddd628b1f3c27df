/*
 * Declares the "Fantastic View" unlockable, which is met in game by completing the project named
 * "Nature Park", and links it to its achievement.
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
    class FantasticView : Unlockable<InGameUnlockCondition>
    {
        public FantasticView()
            : base("Fantastic View")
        {
            // This entry sets no ActualUnlockable; only its condition and achievement are
            // configured.
            Condition = new ProjectCompletedCondition("Nature Park");

            Achievement = Achievements.Fantastic_View;
        }
    }
}
