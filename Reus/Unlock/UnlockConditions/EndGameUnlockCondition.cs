/*
 * Base for conditions tested against the final planet through Check.
 */
using Reus.Model;

namespace Reus.Unlock.UnlockConditions
{
    public abstract class EndGameUnlockCondition : UnlockCondition
    {
        public abstract bool Check(Planet planet);
    }
}
