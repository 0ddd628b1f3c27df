/*
 * Turns land patches into forest. A cast on a patch becomes a CreateForestState that makes the
 * change. The range around the target comes from the surface and the giant's level entry. The
 * effectiveness rating uses CanConvert on the target first and then on the range.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.Abilities
{
    [Ability(Reus.Settings.Model.Ability.CreateForest, "CreateForest")]
    internal class CreateForestAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
    {
        private readonly IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings;

        public CreateForestAbility(IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings)
        {
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public IState CreateState(Giant giant, Patch patch)
        {
            return new States.CreateForestState(Reus.Settings.Model.Ability.CreateForest, patch, this);
        }

        public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
        {
            // The range is the Range of the giant's level entry plus modifier. A giant lacking the
            // ability, or below level 1, uses the first entry, so Range 2 with modifier 1 asks the
            // surface for range 3.
            return giant.Planet.Surface.GetRange(patch,
                settings.GetLevel(giant, Reus.Settings.Model.Ability.CreateForest).Range + modifier);
        }

        /// <summary>
        /// As for swamps: a convertible target is Effective, otherwise at least half the range must
        /// be convertible.
        /// </summary>
        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            // A convertible target decides the result at once, without building the range.
            if (CanConvert(patch))
            {
                return AbilityEffectiveness.Effective;
            }

            Patch[] possibleChanges = GetRange(giant, patch).ToArray();
            int num = possibleChanges.Count(CanConvert);
            if (num == 0)
            {
                return AbilityEffectiveness.NoEffect;
            }
            // Length >> 1 is half the range rounded down: out of 7 patches, 3 convertible give
            // Effective and 2 give Ineffective.
            return (possibleChanges.Length >> 1) <= num ? AbilityEffectiveness.Effective : AbilityEffectiveness.Ineffective;
        }

        /// <summary>
        /// Land that is not already forest turns to forest; oceans and mountains do not.
        /// </summary>
        public static bool CanConvert(Patch patch)
        {
            switch (patch.Type)
            {
                case Reus.Settings.Model.PatchType.Wasteland:
                case Reus.Settings.Model.PatchType.Grass:
                case Reus.Settings.Model.PatchType.Swamp:
                case Reus.Settings.Model.PatchType.Desert:
                    return true;
                case Reus.Settings.Model.PatchType.Forest:
                case Reus.Settings.Model.PatchType.Ocean:
                case Reus.Settings.Model.PatchType.Mountain:
                    return false;
                default:
                    // A patch type not listed above throws rather than counting as convertible or
                    // not.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
