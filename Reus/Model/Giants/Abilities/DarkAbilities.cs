/*
 * Two active abilities that target a patch and expose a range of patches around it. Each ability
 * stores its settings container, passes it to the state built in CreateState, and answers
 * CalculateEffectiveness for a target patch. CreateSwampAbility rates a patch by how many patches
 * in its range could become swamp. MuckBombAbility always reports Effective and takes its range
 * from a shared blast radius.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.Abilities
{
    [Ability(Reus.Settings.Model.Ability.CreateSwamp, "CreateSwamp")]
    internal class CreateSwampAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
    {
        private readonly IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings;

        public CreateSwampAbility(IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings)
        {
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public IState CreateState(Giant giant, Patch patch)
        {
            return new States.CreateSwampState(Reus.Settings.Model.Ability.CreateSwamp, settings, patch);
        }

        public System.Collections.Generic.IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
        {
            // The radius is the Range of the giant's current CreateSwamp level plus modifier, so a
            // positive modifier widens the set the surface returns and a negative one narrows it.
            return giant.Planet.Surface.GetRange(patch,
                settings.GetLevel(giant, Reus.Settings.Model.Ability.CreateSwamp).Range + modifier);
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            // A convertible target patch is Effective on its own, and the range is never examined.
            if (CanConvert(patch))
            {
                return AbilityEffectiveness.Effective;
            }

            // Materialised into an array so that Length and the count below come from a single
            // enumeration of the range.
            Patch[] possibleChanges = GetRange(giant, patch).ToArray();
            // if at least half of the range is waterswamp, plains or forest then yes else no.
            int num = possibleChanges.Count(CanConvert);
            if (num == 0)
            {
                return AbilityEffectiveness.NoEffect;
            }
            // Length >> 1 is half the range rounded down. With 7 patches the threshold is 3, so 3
            // convertible patches give Effective and 2 give Ineffective. With 1 patch the
            // threshold is 0, and since num is at least 1 here, that patch passes.
            if ((possibleChanges.Length >> 1) <= num)
            {
                return AbilityEffectiveness.Effective;
            }
            return AbilityEffectiveness.Ineffective;
        }

        private static bool CanConvert(Patch patch)
        {
            // Only Ocean with water, Grass and Forest are convertible. Any PatchType value not
            // listed throws ArgumentOutOfRangeException, so a new patch type must be handled here
            // before CalculateEffectiveness can meet it.
            switch (patch.Type)
            {
                case Reus.Settings.Model.PatchType.Ocean:
                    // Ocean with zero water is not convertible.
                    return (patch.Water > 0);
                case Reus.Settings.Model.PatchType.Grass:
                    return true;
                case Reus.Settings.Model.PatchType.Forest:
                    return true;
                case Reus.Settings.Model.PatchType.Wasteland:
                    return false;
                case Reus.Settings.Model.PatchType.Swamp:
                    return false;
                case Reus.Settings.Model.PatchType.Desert:
                    return false;
                case Reus.Settings.Model.PatchType.Mountain:
                    return false;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

    [Ability(Reus.Settings.Model.Ability.MuckBomb, "MuckBomb")]
    internal class MuckBombAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
    {
        private readonly IAbilitySettingsContainer<MuckBombSettingsLevel, MuckBombSettings> settings;

        public MuckBombAbility(IAbilitySettingsContainer<MuckBombSettingsLevel, MuckBombSettings> settings)
        {
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Upgrades and downgrades trigger nothing for this ability.
        /// </summary>
        public override void OnUpgraded(int oldLevel, int newLevel, Giant giant)
        {
        }

        public override void OnDowngraded(int oldLevel, int newLevel, Giant giant)
        {
        }

        public IState CreateState(Giant giant, Patch patch)
        {
            return new MuckBombState(Reus.Settings.Model.Ability.MuckBomb, patch, settings);
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            // Every target is reported Effective, whatever the patch holds.
            return AbilityEffectiveness.Effective;
        }

        public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
        {
            // The radius comes from the shared BlastRadius, not from a level, and both giant and
            // modifier are ignored, so the range is the same at every level.
            return patch.GetRadialRange(settings.Settings.BlastRadius);
        }
    }
}
