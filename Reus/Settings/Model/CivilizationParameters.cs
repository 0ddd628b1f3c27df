/*
 * Holds the numeric tuning for civilizations in one class per concern: growth, nomads, housing,
 * humanity, giant hunting, war and danger. CivilizationParameters only gathers these groups
 * through public fields. None of the classes has a constructor or logic, so every value comes from
 * whatever fills the fields, and any group or number left unset stays null or zero. Nothing here
 * checks ranges or relations between values, such as a minimum staying below its maximum.
 */
using Microsoft.Xna.Framework.Content;
using Reus.IO;

namespace Reus.Settings.Model
{
    public class CivilizationParameters
    {
        /// <summary>
        /// Each group field starts out null, so code that reads a nested value needs the group to
        /// have been assigned.
        /// </summary>
        public GrowthParameters Growth;
        public NomadParameters Nomad;
        public HousingParameters Housing;
        public HumanityParameters Humanity;
        public GiantHuntingParameters GiantHunting;
        public WarParameters War;
        public DangerParameters Danger;
    }
    public class GrowthParameters
    {
        public float DangerToSlow;
        public float TickTime;
        public float GrowthDif;

        public float MinimumAbundance;
        public float AbundanceToPopGrowth;
        public float MechanicsToTechGrowth;
        public float ValuablesToWealthGrowth;
        public float BaseGrowth;
        public float MaxGrowth;

        public float DangerAssetToExpansionGrowth;
        public float GreedGrowth;
        public float GreedThreshold;
        public float GreedGrowthMinimum;
        public float RaiseGreedStep;
        public float DwindleBound;
        public float DwindleFactor;

        /// <summary>
        /// The acceptance and patrolling values each come as a base and a modifier pair; how each
        /// pair combines is left to the code that reads them.
        /// </summary>
        public float DangerAcceptanceMax;
        public float DangerAcceptanceBase;
        public float DangerPatrollingBase;
        public float DangerAcceptanceModifier;
        public float DangerPatrollingModifier;

        /// <summary>
        /// Reach costs are stored per terrain for mountain, ocean, swamp and desert, with separate
        /// danger, distance and discount modifiers. Grassland and forest have no cost field of
        /// their own.
        /// </summary>
        public float ReachPointsPerSecond;
        public float ReachExpandMountainCost;
        public float ReachExpandOceanCost;
        public float ReachExpandSwampCost;
        public float ReachExpandDesertCost;
        public float ReachExpandDangerModifier;
        public float ReachExpandDistanceModifier;
        public float ReachExpandAssetDiscount;
        public float ReachExpandSameTypeDiscount;
        public float ReachExpandOaseDiscount;

        public float ReachLossPerTick;
        public float ReachLossCost;

        public float PopulationSustainance;
        public float PopulationReductionBase;
        public float TechnologySustainance;
        public float TechnologyReductionBase;
        public float WealthSustainance;
        public float WealthReductionBase;

        /// <summary>
        /// Caps come in three layers: a base per stat, a factor tying each cap to a resource, and a
        /// hard-cap percentage per stat.
        /// </summary>
        public float BasePopulationCap;
        public float BaseWealthCap;
        public float BaseTechnologyCap;
        public float AbundanceToPopulationCapFactor;
        public float ValuablesToWealthCapFactor;
        public float MechanicsToTechCapFactor;
        public float SoftCapGrowthRatio;
        public float IrresponsibilityCap;
        public float HardCapPercentagePopulation;
        public float HardCapPercentageWealth;
        public float HardCapPercentageTechnology;

        /// <summary>
        /// Army bonuses exist for war, grassland, forest and desert, which is a different set of
        /// terrains from the reach costs above.
        /// </summary>
        public float ArmyBase;
        public float ArmyWarBonus;
        public float ArmyGrasslandBonus;
        public float ArmyForestBonus;
        public float ArmyDesertBonus;
        public float ArmyRegenPerTick;

        public float BaseHP;
        public float HPModifier;
        public float HPStepSize;
        public float HPRegen;

        public float ReductionRankPower;

        public float TimeBetweenRequests;
    }

    public class NomadParameters
    {
        /// <summary>
        /// MinimumLakes and MinimumCivilizationDistance are ints while MaxNomads is a float, so
        /// only the latter can hold a fractional limit.
        /// </summary>
        public int MinimumLakes;
        public float MinimumAbundance;
        public int MinimumCivilizationDistance;
        public float MaxNomads;
        public float NomadSpeed;
        public float MinSettleValue;
        public float FeedbackTicks;
        public float TicksToLive;
        public float TicksToWait;
    }

    public class HousingParameters
    {
        /// <summary>
        /// Slots used and max value come as one pair for each of population, wealth and technology.
        /// </summary>
        public float HousingDelay;
        public float StatMax;

        public float PopSlotsUsed;
        public float WealthSlotsUsed;
        public float TechSlotsUsed;
        public float PopMaxValue;
        public float WealthMaxValue;
        public float TechMaxValue;
    }

    public class HumanityParameters
    {
        /// <summary>
        /// TargetChangeTime is a double unlike the float fields beside it, as are the two timing
        /// fields at the top of DangerParameters.
        /// </summary>
        public double TargetChangeTime;
        public float OutsideRatio;
        public float SpawnDelay;
    }

    public class GiantHuntingParameters
    {
        /// <summary>
        /// Penalty values split into the size of the penalty bar (base, scalar, stat modifier) and
        /// per-damage amounts for hits on civilizations and on armies.
        /// </summary>
        public float IrresponsibilityThresholdMin;
        public float IrresponsibilityThresholdExtra;
        public float PenaltyBarBase;
        public float PenaltyBarScalar;
        public float PenaltyBarStatModifier;
        public float PenaltyCooldown;
        public float MilitaryUnitDeathGiantHate;
        public float MilitaryUnitDeathPenaltyBarGiant;
        public float PenaltyPerDamageCiv;
        public float PenaltyPerDamageArmy;
        public float HateThreshold;
        public float HateLoss;
        public float GiantHuntingWarning;
    }

    public class WarParameters
    {
        /// <summary>
        /// Hit points, damage and speed each follow the same pattern of a base, a modifier and a
        /// patch bonus.
        /// </summary>
        public float HPBase;
        public float HPModifier;
        public float PatchBonusHP;
        public float DamageBase;
        public float DamageModifier;
        public float PatchBonusDamage;
        public float SpeedBase;
        public float SpeedModifier;
        public float PatchBonusSpeed;
        public float WarMarkerArmyBonus;
        public float MountainDamage;
        public float Range;
        public float WarApathyThreshold;
        public float WarApathyThresholdPlus;
        public float WarMarkerWarPenalty;
        public float WarArmyMinimumStrength;
        public float WarDefensiveIrresponsibleThreshold;
        public float WarProtectiveIrresponsibleThreshold;
        public float WarCivLooksTastyModifier;
        public float WarCivLooksTastyOcean;
        public float WarCivLooksTastyMountain;
        public float WarCivLooksTastyDangerModifier;
        public float WarCivLooksTastyDistanceModifier;
        public float WarCivLooksTastyMaximum;
        public float WarCityLoot;
        public float WarApathyPeaceBuffer;
        public float TruceTime;
        public float CivDefenseRange;
        public float CivDefenseDamagePercentage;
        public float WarWarning;
        public float WarGunMinBound;
        public float WarGunMaxBound;
        public float MaxArmySize;
    }

    public class DangerParameters
    {
        /// <summary>
        /// The patrol spawn time and panic duration are doubles and the animal aggro and return
        /// distances are ints, while the attack range and interval are floats.
        /// </summary>
        public double PatrolSpawnSeconds;
        public double PanicDuration;
        public float DangerShrinkRate;
        public float DangerShrinkRatePanic;
        public float StrugglingPenaltyGain;
        public int AnimalAgroRange;
        public int AnimalReturnDistance;
        public float AnimalAttackRange;
        public float AnimalAttackInterval;
        public float DangerStrugglingDamagePercentagePerSecond;
    }
}
