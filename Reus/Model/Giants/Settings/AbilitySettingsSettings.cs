/*
 * Plain data holders for ability tuning. Each ...Settings class holds values shared by every level
 * of an ability, and each ...SettingsLevel class holds values that change per level. In this
 * document, CreateSwampAbility reads the level Range and MuckBombAbility reads the shared
 * BlastRadius. AspectOfTheHuntState adds the level PopulationBonus to a civilization.
 */
namespace Reus.Model.Giants.Settings
{
    public class AspectOfTheLeafSettings : AspectAbilitySettings
    {
        public float HealingPowerBase;
    }

    public class AspectOfTheLeafSettingsLevel : AspectAbilitySettingsLevel
    {
        public float HealModifier;
    }

    internal class AspectOfTheExoticSettings : AspectAbilitySettings
    {
        public float Duration;
    }

    internal class AspectOfTheExoticSettingsLevel : AspectAbilitySettingsLevel
    {
        public float WealthBonus;
    }

    internal class AspectOfTheHuntSettings : AspectAbilitySettings
    {
        public float AbundanceBonusBase;
    }

    internal class AspectOfTheHuntSettingsLevel : AspectAbilitySettingsLevel
    {
        public float AbundanceModifier;
        /// <summary>
        /// Added as a flat amount, not a multiplier, when the hunt aspect is planted on a patch
        /// inside its owner's city center.
        /// </summary>
        public float PopulationBonus;
    }

    internal class AspectOfTheFruitSettings : AspectAbilitySettings
    {
        public int Radius;
        public int HealPowerBase;
    }

    internal class AspectOfTheFruitSettingsLevel : AspectAbilitySettingsLevel
    {
        public float HealModifier;
        public float PopulationBonus;
    }

    public class CreateSwampSettingsAbilityLevel : AbilitySettingsLevel
    {
        /// <summary>
        /// Added to the caller's modifier and passed to the surface's GetRange by
        /// CreateSwampAbility.
        /// </summary>
        public int Range;
    }

    internal class MuckBombSettings : AbilitySettings
    {
        /// <summary>
        /// Used directly as the radius for GetRadialRange, with no level or modifier applied.
        /// </summary>
        public int BlastRadius;
    }

    internal class MuckBombSettingsLevel : AbilitySettingsLevel
    {
        public double Duration;

        public float DamagePerSecondAsset;
        public float DamagePerSecondCiv;
        public float DamagePerSecondMilitary;
        public float DamagePerSecondCivChallenge;
    }
}
