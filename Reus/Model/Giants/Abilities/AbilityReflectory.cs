/*
 * Builds a single registry that maps each Ability enum value to an implementation found by
 * reflection. Every type in the executing assembly tagged with AbilityAttribute is instantiated.
 * When the attribute names a settings location, the settings are loaded through the content
 * manager and passed to the constructor. Lookups go through the indexer on the static Instance,
 * and enumeration yields the built implementations.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ability = Reus.Settings.Model.Ability;

namespace Reus.Model.Giants.Abilities
{
    public class AbilityReflectory : IEnumerable<IAbility>
    {
        private readonly Dictionary<Ability, IAbility> ability2Impl = new Dictionary<Ability,IAbility>();
        private readonly IAbility[] abilities;

		public static AbilityReflectory Instance { get; private set; }

        public AbilityReflectory(ContentManager contentManager)
        {
            // The constructor sets the static Instance, so constructing a second registry throws.
            // AbilityDescription depends on Instance already being set.
            if (Instance != null)
                throw new Exception("Cannot create multiple AbilityReflectory's.");
            Instance = this;

            var types = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetCustomAttributes(typeof(AbilityAttribute), false).Any());

            foreach (var type in types)
            {
                var attributes = type.GetCustomAttributes(typeof (AbilityAttribute), false).OfType<AbilityAttribute>();
                var attribute = attributes.First();

                IAbility impl;
                if (attribute.SettingsLocation != null)
                {
                    var settingsObject = contentManager.Load<object>(attribute.SettingsLocation);
                    // Activator picks a constructor matching the loaded object's runtime type, so
                    // the ability type must accept that settings object.
                    impl = (IAbility)Activator.CreateInstance(type, settingsObject);
                }
                else
                    impl = (IAbility) Activator.CreateInstance(type);
                // Dictionary.Add throws if two tagged types declare the same Ability.
                ability2Impl.Add(attribute.Ability, impl);
            }

            abilities = ability2Impl.Values.ToArray();
        }

        public IAbility this[Ability ability]
        {
            get { return ability2Impl[ability]; }
        }

        #region IEnumerable

        public IEnumerator<IAbility> GetEnumerator()
        {
            return ((IEnumerable<IAbility>) abilities).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
