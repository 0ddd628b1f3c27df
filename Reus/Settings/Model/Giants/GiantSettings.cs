/*
 * Holds the tuning for one giant: which statistics are primary, the ability used on spawn, base
 * attributes, and the abilities and categories put into each slot. Coefficients are given for five
 * of the six GiantStatistic values; there is none for Tranquil.
 */
using System.Collections.Generic;
using Reus.IO;
using Microsoft.Xna.Framework.Content;

namespace Reus.Settings.Model.Giants
{
    public class GiantSettings
    {
        /// <summary>
        /// Starts out null and lists which statistics count as primary, not their values.
        /// </summary>
        public List<GiantStatistic> PrimaryStats;
        public Ability OnSpawnAbility;
        public float VigorousCoefficient;
        public float PassionateCoefficient;
        public float IndustriousCoefficient;
        public float ProfoundCoefficient;
        public float DisciplinedCoefficient;

        public float BaseHP;
        public float HPRegen;
        public float BaseSpeed;
        public float BaseCooldownReduction;
        public float BaseVenerability;
        public float BaseVenerabilityDecrease;
        public float BaseVenerabilityIncrease;
        public float BaseMentor;
        public float GiantWidth;

        /// <summary>
        /// Optional lets a giant's content omit any slot; an omitted Ability stays Void and an
        /// omitted AbilityCategory stays None, both of which are 0.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Ability AbilitySignature;
        [ContentSerializer(Optional = true)]
        public Ability AbilityRedSun, AbilityRedMoon;
        [ContentSerializer(Optional = true)]
        public Ability AbilityYellowSun, AbilityYellowMoon;
        [ContentSerializer(Optional = true)]
        public Ability AbilityBlueSun, AbilityBlueMoon;
        [ContentSerializer(Optional = true)]
        public AbilityCategory AbilityCategoryRed;
        [ContentSerializer(Optional = true)]
        public AbilityCategory AbilityCategoryYellow, AbilityCategoryBlue;
    }
}
