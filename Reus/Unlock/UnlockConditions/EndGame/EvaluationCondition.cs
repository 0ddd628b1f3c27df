/*
 * Wraps a predicate over the planet as an end-game unlock condition; Check returns whatever the
 * predicate answers for the planet passed in.
 */
using System;
using Reus.Model;

namespace Reus.Unlock.UnlockConditions.EndGame
{
    class EvaluationCondition : EndGameUnlockCondition // Evaluates a simple predicate
    {
        Func<Planet, bool> Predicate
        {
            get;
            set;
        }

        public EvaluationCondition(Func<Planet, bool> predicate)
        {
            Predicate = predicate;
        }

        #region IEndGameUnlockCondition Members

        public override bool Check(Planet planet)
        {
            return Predicate(planet);
        }

        #endregion
    }
}
