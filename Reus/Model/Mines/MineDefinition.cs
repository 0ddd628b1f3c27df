/*
 * Describes one kind of mine as loaded from content: its rule sets, allowed requirement type,
 * evolutions, activation text and requirements, and the stat values applied while it is in use.
 * The constructor fills each collection with an empty default so optional elements left out of the
 * content give empty collections rather than null.
 */
using System;
using System.Collections.Generic;
using Reus.Model.Aspects;
using Reus.Model.AssetRules;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using Reus.Settings.Model;

using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Mines
{
    public class MineDefinition : NatureAssetDefinition
    {
        public MineDefinition()
            : base()
        {
            this.WaterDepth = 0f;
            this.Evolutions = new NatureAssetEvolutionCollection<MineDefinition>();
            this.ActivationRequirements = new AndActivationRequirement();
            this.MineRules = new RuleSet<IMineAssetRuleProvider>[0];
        }

        /// <summary>
        /// Serialized under RuleSets with RuleSet items; the base class sees the same array through
        /// RuleSets.
        /// </summary>
        [ContentSerializer(Optional = true, ElementName = "RuleSets", CollectionItemName = "RuleSet")]
        public RuleSet<IMineAssetRuleProvider>[] MineRules { get; private set; }
        public override IRuleSet[] RuleSets
        {
            get { return MineRules; }
        }

        /// <summary>
        /// Lists only the generic asset requirement interface as the requirement base type.
        /// </summary>
        protected override Type[] RequirementsBase
        {
            get { return new Type[] { typeof(IGenericAssetRequirement) }; }
        }

        /// <summary>
        /// Delegates to the evolution collection, which decides which evolutions are advertised.
        /// </summary>
        public override IEnumerable<NatureAssetDefinition> AdvertisedEvolutionDefinitions
        {
            get { return Evolutions.AdvertisedEvolutionDefinitions; }
        }

        [ContentSerializer(Optional = true)]
        public NatureAssetEvolutionCollection<MineDefinition> Evolutions { get; private set; }


        [ContentSerializer(Optional = true)]
        public string ActivationText { get; private set; }

        [ContentSerializer(Optional = true)]
        public AndActivationRequirement ActivationRequirements { get; private set; }

        public MineSpecialization Specialization { get; set; }

        /// <summary>
        /// The InUse values are optional and read as 0 when missing from content.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float InUseHP { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseAbundance { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseValuables { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseMechanics { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseTrample { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseDanger { get; set; }

        [ContentSerializer(Optional = true)]
        public float InUseApathyRR { get; set; }
        [ContentSerializer(Optional = true)]
        public float InUseGreedRR { get; set; }
        [ContentSerializer(Optional = true)]
        public float InUseToxicityRR { get; set; }
    }
}
