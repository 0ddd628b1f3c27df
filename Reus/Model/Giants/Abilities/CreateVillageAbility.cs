/*
 * Giant ability aimed at a patch: each use yields a CreateVillageState carrying the CreateVillage
 * ability id and that patch. It rates every patch as Effective, exposes the settings container
 * given to its constructor, and ignores level changes.
 */
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities {
    [Ability(Ability.CreateVillage, "CreateVillage")]
    class CreateVillageAbility : ActiveAbility, IActivePatchAbility {
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

        public IState CreateState(Giant giant, Patch patch) {
            return new CreateVillageState(Ability.CreateVillage, patch);
        }

        /// <summary>
        /// Neither the giant nor the patch is inspected, so no target is ever ranked weaker than
        /// another.
        /// </summary>
        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch) {
            return AbilityEffectiveness.Effective;
        }

        public CreateVillageAbility(IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings) {
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings {
            get { return settings; }
        }

        public override void OnUpgraded(int oldLevel, int newLevel, Giant giant) {
        }

        public override void OnDowngraded(int oldLevel, int newLevel, Giant giant) {
        }
    }
}
