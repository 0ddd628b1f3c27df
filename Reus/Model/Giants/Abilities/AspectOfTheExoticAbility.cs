using Reus.Settings.Model;
using Reus.Model.Giants.Settings;
using Reus.Model.Mines;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
    /// <summary>
    /// This type provided as %Ability%
    /// </summary>
    [Ability(Ability.AspectOfTheExotic, "AspectOfTheExotic")]    
    class AspectOfTheExoticAbility : AspectAbility<AspectOfTheExoticSettingsLevel, AspectOfTheExoticSettings>
    {
        /// <summary>
        /// Aspects from this ability target animals.
        /// </summary>
        public AspectOfTheExoticAbility(IAbilitySettingsContainer<AspectOfTheExoticSettingsLevel, AspectOfTheExoticSettings> settings)
            : base(settings, NatureAssetType.Animals)
		{
		}

        #region IAbility Member

        /// <summary>
        /// Creates a state of this ability.
        /// </summary>
        /// <param name="giant">The root, e.g. the Giant.</param>
        /// <param name="patch">The patch associated with this state.</param>
        /// <returns>The state of to the ability.</returns>
        public override IState CreateState(Giant giant, Patch patch)
        {
            // The giant is not used. The state depends only on the patch and the settings.
            return new AspectOfTheExoticState(patch, settings);
        }

        #endregion
    }
}
