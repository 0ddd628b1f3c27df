/*
 * Selects an Ability for a giant; it stores an Ability, not the AbilityDescription that
 * DoAbilityAction carries.
 */
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.Settings.Model;
using Reus.Actions;

namespace Reus.Actions
{
    public class SelectGiantAbility : GiantAction
    {
        public SelectGiantAbility(Giant giant, Ability ability)
            : base(giant)
        {
            Ability = ability;
        }

        public Ability Ability
        {
            get;
            private set;
        }

    }
}
