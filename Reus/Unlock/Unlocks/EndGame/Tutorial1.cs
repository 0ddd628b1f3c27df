/*
 * End-game unlock "The First Era", judged on the planet. It grants Blueberry and is linked to the
 * Tutorial_1 achievement.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Tutorial1: Unlockable<EndGameUnlockCondition>
    {
        public Tutorial1()
            : base("The First Era")
        {
            // This is an exact match, so a planet whose TutorialIndex is 2 or 3 does not satisfy
            // it.
            Condition = new EvaluationCondition((planet) => planet.TutorialIndex == 1);
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Blueberry"));

            Achievement = Model.Achievements.Tutorial_1;
        }
    }
}
