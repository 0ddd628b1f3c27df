/*
 * Describes one ability by pairing its enum value with the implementation registered in
 * AbilityReflectory.Instance. The ability is classified by which interfaces that implementation
 * has. Item-ability checks inspect the implementation's IItemAbility<T> interfaces through
 * reflection and cache the result, so the reflection runs only on first use.
 */
using Reus.Model.Giants.Abilities;
using System;
using System.Linq;

namespace Reus.Model.Giants
{
    public class AbilityDescription
    {
        public Reus.Settings.Model.Ability Ability { get; private set; }

        public IAbility AbilityFactory { get; private set; }

        public bool IsActive
        {
            get { return AbilityFactory is IActiveAbility; }
        }

        public bool IsPassive
        {
            get { return AbilityFactory is IPassiveAbility; }
        }

        public bool IsPatchAbility
        {
            get { return AbilityFactory is IActivePatchAbility; }
        }

        public bool IsRange
        {
            get { return AbilityFactory is IActiveRangeAbility; }
        }

        private bool? isItemAbility;
        private Type[] supportedItemTypes;

        public bool IsItemAbility
        {
            get
			{
			    // The nullable field caches the answer; the assignment stores it and .Value
			    // unwraps it.
			    return isItemAbility ?? (isItemAbility = AbilityFactory.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IItemAbility<>))).Value;
			}
        }

		public Type[] GetSupportedItemTypes()
		{
		    if(supportedItemTypes != null)
                return supportedItemTypes;

            if (!IsItemAbility) throw new NotSupportedException("Returning the item type can only be done for item abilities.");
            
           // Collects the T of every IItemAbility<T> the implementation has, so one class can
           // support several item types.
           return supportedItemTypes = (from i in AbilityFactory.GetType().GetInterfaces()
                                         where i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IItemAbility<>)
                                         select i.GetGenericArguments()[0]).ToArray();
        }

        public bool SupportsItemType(Type type)
        {
            if (!IsItemAbility)
                throw new NotSupportedException("Can only use this method if the described ability is an item ability.");

            // Assignability lets a supported base type or interface accept derived item types.
            return GetSupportedItemTypes().Any(t => t.IsAssignableFrom(type));
        }

        public AbilityDescription(Reus.Settings.Model.Ability ability)
        {
            Ability = ability;
            // AbilityReflectory must be constructed before this, or Instance is null. An
            // unregistered ability throws from the registry's dictionary.
            AbilityFactory = AbilityReflectory.Instance[ability];
        }
    }
}
