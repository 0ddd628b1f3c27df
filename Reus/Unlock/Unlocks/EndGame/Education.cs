/*
 * In-game unlock "Education", conditioned on a ProjectCompletedCondition for "University" and tied
 * to the Education achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Education: Unlockable<InGameUnlockCondition>
    {
        public Education(): base("Education")
        {
            Condition = new ProjectCompletedCondition("University");
            Achievement = Model.Achievements.Education;
        }
    }
}
