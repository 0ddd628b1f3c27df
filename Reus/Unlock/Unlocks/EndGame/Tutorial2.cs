/*
 * End-game unlock "A New Beginning", judged on the planet. It grants Tomato and is linked to the
 * Tutorial_2 achievement.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;
using Game;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Tutorial2: Unlockable<EndGameUnlockCondition>
    {
        public Tutorial2()
            : base("A New Beginning")
        {
            // This is an exact match on 2, so a planet at TutorialIndex 1 or 3 does not satisfy
            // it.
            Condition = new EvaluationCondition((planet) => planet.TutorialIndex == 2);
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Tomato"));

            Achievement = Model.Achievements.Tutorial_2;
        }
    }
}
