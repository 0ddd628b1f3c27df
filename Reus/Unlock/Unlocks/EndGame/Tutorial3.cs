/*
 * End-game unlock "A New Threat", judged on the planet. It grants Topaz and is linked to the
 * Tutorial_3 achievement.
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
    class Tutorial3: Unlockable<EndGameUnlockCondition>
    {
        public Tutorial3()
            : base("A New Threat")
        {
            // This is an exact match, so a planet whose TutorialIndex is 1 or 2 does not satisfy
            // it.
            Condition = new EvaluationCondition((planet) => planet.TutorialIndex == 3);
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Topaz"));

            Achievement = Model.Achievements.Tutorial_3;
        }
    }
}
