/*
 * Flora-planting abilities share CreateFloraAbility, which fixes the range and the effectiveness
 * check and leaves CreateState to subclasses. Effectiveness asks the planet's FloraLogic whether
 * any flora unlocked at the giant's current level fits the patch. It then downgrades that answer
 * when the patch is unowned on a planet with civilizations, or already holds a special asset.
 * PreciousMetalsAbility is registered here as well and builds a PreciousMetalsState from mine
 * settings.
 */
using System.Linq;
using Game.Settings.Grammar;
using Reus.Model.Flora;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Model.Requirements;

namespace Reus.Model.Giants.Abilities
{
    internal abstract class CreateFloraAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
    {
        /// <summary>
        /// Id used to look up the giant's current level in settings; each subclass passes its own
        /// value.
        /// </summary>
        protected readonly Reus.Settings.Model.Ability ability;
        protected readonly IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings;

        public abstract IState CreateState(Giant giant, Patch patch);

        public System.Collections.Generic.IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
        {
            // Unlike the level-based range of CreateSwampAbility, this uses the shared Range from
            // the settings, so the range does not change with level, only with modifier.
            return giant.Planet.Surface.GetRange(patch, settings.Settings.Range + modifier);
        }

        protected CreateFloraAbility(Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings)
        {
            this.ability = ability;
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public override void OnUpgraded(int oldLevel, int newLevel, Giant giant)
        {
        }

        public override void OnDowngraded(int oldLevel, int newLevel, Giant giant)
        {
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            var currentLevel = settings.GetLevel(giant, ability);
            FloraLogic logic = giant.Planet.Flora;
            // Each entry in Unlocks is a key into ModelSettings.Instance.FloraDefinitions. The
            // patch's special asset is passed as an Asset so the requirement check can take it
            // into account.
            if (currentLevel.Unlocks.Any(
                s => logic.AssetMeetsRequirements(ModelSettings.Instance.FloraDefinitions[s], patch, true, true, (Asset)patch.SpecialAsset)))
            {
                // && binds tighter than ||, so this reads as (unowned and the planet has any
                // civilization) or (the patch has a special asset). Either case turns a possible
                // planting into Ineffective.
                if (patch.Owner == null && patch.Planet.Civilizations.Any() || patch.SpecialAsset != null)
                {
                    return AbilityEffectiveness.Ineffective;
                }
                return AbilityEffectiveness.Effective;
            }
            // Reached only when no unlocked flora meets the patch's requirements.
            return AbilityEffectiveness.NoEffect;
        }
    }

    // ReSharper disable once InconsistentNaming
    [Ability(Reus.Settings.Model.Ability.PlantHerbs, "PlantIngenuiTree")]
    internal class PlantIngenuiTreeAbility : CreateFloraAbility
    {
        public PlantIngenuiTreeAbility(IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings)
            : base(Reus.Settings.Model.Ability.PlantHerbs, settings)
        {
        }

        public override IState CreateState(Giant giant, Patch patch)
        {
            // This class is registered under PlantHerbs with the name PlantIngenuiTree, and it
            // runs CreateHerbsState with the PlantHerbs id given to the base.
            return new CreateHerbsState(ability, settings, patch);
        }
    }

    // ReSharper disable once InconsistentNaming
    [Ability(Reus.Settings.Model.Ability.PreciousMetals, "PreciousMetals")]
    internal class PreciousMetalsAbility : CreateMineAbility
    {
        public PreciousMetalsAbility(IAbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings> settings)
            : base(Reus.Settings.Model.Ability.PreciousMetals, settings)
        {
        }

        public override IState CreateState(Giant giant, Patch patch)
        {
            // The state receives the PreciousMetals id from the base constructor, the target patch
            // and the mine settings.
            return new PreciousMetalsState(ability, patch, settings);
        }
    }
}
