/*
 * Base for giant abilities that spawn an animal on a patch: it holds the ability id and animal
 * settings, rates how useful the ability is on a patch, and leaves building the state that carries
 * it out to each subclass through CreateState.
 */
using System.Linq;

namespace Reus.Model.Giants.Abilities
{
    internal abstract class CreateAnimalAbility : ActiveAbility, IActivePatchAbility
    {
        protected readonly Reus.Settings.Model.Ability ability;
        protected readonly IAbilitySettingsContainer<Reus.Model.Giants.Settings.CreateAnimalSettingsLevel, Reus.Model.Giants.Settings.CreateAnimalSettings> settings;

        public abstract IState CreateState(Giant giant, Patch patch);

        protected CreateAnimalAbility(Reus.Settings.Model.Ability ability, IAbilitySettingsContainer<Reus.Model.Giants.Settings.CreateAnimalSettingsLevel, Reus.Model.Giants.Settings.CreateAnimalSettings> settings)
        {
            this.ability = ability;
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            var level = settings.GetLevel(giant, ability);
            // The ability counts as usable only if at least one animal type listed for the giant's
            // current level passes its requirements on this patch, checked against the patch's
            // AnimalSource.
            if (level.AnimalTypes.Any(a => Animals.AnimalLogic.MeetsRequirements(ModelSettings.Instance.AnimalDefinitions[a], patch, patch.AnimalSource) == Requirements.FailureReason.None)) //creates an animal
            {
                // Because && binds tighter than ||, this is Ineffective when the patch is unowned
                // while the planet has any civilization, or whenever the patch already holds a
                // special asset.
                if (patch.Owner == null && patch.Planet.Civilizations.Count > 0 || patch.SpecialAsset != null) //there's someone that can give us a challenge
                    return AbilityEffectiveness.Ineffective;
                else
                    return AbilityEffectiveness.Effective;
            }
            else
                return AbilityEffectiveness.NoEffect;
        }
    }
}
