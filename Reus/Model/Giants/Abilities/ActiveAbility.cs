using System.Collections.Generic;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
    /// <summary>
    /// Base of the cast abilities; level changes do nothing unless an ability overrides them.
    /// </summary>
    public abstract class ActiveAbility : IActiveAbility
    {
        public abstract IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get; }

        /// <summary>
        /// How guys react to the ability, from its shared settings.
        /// </summary>
        public List<GuyReaction> GuyReactions
        {
            get { return new List<GuyReaction>(Settings.Settings.GuyReactions); }
        }

        public virtual void OnUpgraded(int oldLevel, int newLevel, Giant giant)
        {
        }

        public virtual void OnDowngraded(int oldLevel, int newLevel, Giant giant)
        {
        }
    }
}
