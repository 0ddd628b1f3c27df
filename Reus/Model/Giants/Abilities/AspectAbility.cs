using System;
using System.Linq;

namespace Reus.Model.Giants.Abilities
{
    /// <summary>
    /// Plants an aspect on the special asset of a patch, when that asset is of the ability's asset
    /// type, has a free aspect slot and one of the level's aspects fits it.
    /// </summary>
    public abstract class AspectAbility<LevelType, SettingsType> : ActiveAbility, IActivePatchAbility
        where LevelType : AspectAbilitySettingsLevel
        where SettingsType : AspectAbilitySettings
    {
        protected readonly IAbilitySettingsContainer<LevelType, SettingsType> settings;
        protected readonly NatureAssetType assetType;
        private readonly Reus.Settings.Model.Ability ability;

        protected AspectAbility(IAbilitySettingsContainer<LevelType, SettingsType> settings, NatureAssetType assetType)
        {
            this.settings = settings;
            this.assetType = assetType;
            ability = ((AbilityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(AbilityAttribute))).Ability;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public abstract IState CreateState(Giant giant, Patch patch);

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            var asset = patch.SpecialAsset;
            if (asset == null || (asset.AssetType & assetType) == 0 || asset.Aspects.Count >= asset.Definition.MaximumAspects)
                return AbilityEffectiveness.NoEffect;
            var aspects = ModelSettings.Instance.AspectParams.GetByNameAndValid(settings.GetLevel(giant, ability).Aspects, asset.Definition, patch, asset);
            return aspects.Any() ? AbilityEffectiveness.Effective : AbilityEffectiveness.NoEffect;
        }
    }
}
