using Reus.Settings.Model;
using Reus.Model.Giants.Settings;
using Reus.Model.Mines;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
    /// <summary>
    /// This type provided as %Ability%
    /// </summary>
    [Ability(Ability.AspectOfTheFruit, "AspectOfTheFruit")]    
    class AspectOfTheFruitAbility : AspectAbility<AspectOfTheFruitSettingsLevel, AspectOfTheFruitSettings>
    {
        /// <summary>
        /// Aspects from this ability target flora.
        /// </summary>
        public AspectOfTheFruitAbility(IAbilitySettingsContainer<AspectOfTheFruitSettingsLevel, AspectOfTheFruitSettings> settings)
            : base(settings, NatureAssetType.Flora)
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
            return new AspectOfTheFruitState(patch, settings);
        }

        #endregion
    }
}
