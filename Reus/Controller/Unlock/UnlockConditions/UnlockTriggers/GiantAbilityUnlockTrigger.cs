/*
 * Connects an ActionPumpTrigger to DoAbilityAction through a filter that matches only actions
 * whose Giant is the given giant and whose ability equals the given one. Both values are kept in
 * protected fields for subclasses.
 */
using Reus.Actions;
using Reus.Model.Giants;

namespace Reus.Controller.Unlock.UnlockConditions.UnlockTriggers
{
    public class GiantAbilityUnlockTrigger: ActionPumpTrigger<DoAbilityAction>
    {
        protected readonly Giant Giant;
        protected readonly Settings.Model.Ability GiantAbility;

        public GiantAbilityUnlockTrigger(UserActionPump pump, Giant giant, Settings.Model.Ability giantAbility)
            : base(pump, a => a.Giant == giant && a.AbilityDescription.Ability == giantAbility)
        {
            Giant = giant;
            GiantAbility = giantAbility;
        }
    }
}
