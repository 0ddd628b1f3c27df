/*
 * Base action for anything involving one giant, with two subclasses: one for an ability with
 * optional state and position, and one for passive abilities that checks its argument.
 */
using System;

using Reus.Model.Giants;
using Reus.Model;

namespace Reus.Actions
{
    public class GiantAction : IUserAction
    {
        public GiantAction(Giant giant)
        {
            Giant = giant;
        }

        public Giant Giant
        {
            get;
            private set;
        }
    }

    public class DoAbilityAction : GiantAction
    {
        public DoAbilityAction(Giant giant, AbilityDescription abilityDesc, IState state, float? position) :
            base(giant)
        {
            AbilityDescription = abilityDesc;
            AbilityState = state;
            // A null position means the caller supplied none.
            Position = position;
        }

        public AbilityDescription AbilityDescription
        {
            get;
            private set;
        }

        public IState AbilityState
        {
            get;
            private set;
        }

        public float? Position
        {
            get;
            private set;
        }
    }

    public class DoPassiveAbilityAction : GiantAction
    {
        public DoPassiveAbilityAction(Giant giant, AbilityDescription description)
            : base(giant)
        {
            // Null and non-passive descriptions throw ArgumentException, so Ability is always a
            // passive description once the object exists.
            if (description == null || !description.IsPassive)
                throw new ArgumentException("A passive ability must be passed along");

            Ability = description;
        }

        public AbilityDescription Ability
        {
            get;
            private set;
        }
    }
}
