/*
 * In-game unlock "Questionable Ethics", conditioned on a ProjectCompletedCondition for "Mad
 * Scientist" and tied to the Questionable_Ethics achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class QuestionableEthics: Unlockable<InGameUnlockCondition>
    {
        public QuestionableEthics()
            : base("Questionable Ethics")
        {
            Condition = new ProjectCompletedCondition("Mad Scientist");
            Achievement = Model.Achievements.Questionable_Ethics;
        }
    }
}
