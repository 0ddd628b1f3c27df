using Microsoft.Xna.Framework.Content;
using QuaviBex;
using System;
using System.Collections.Generic;
using Reus.Model.AssetRules;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using Reus.Model.Animals.Behaviors;
using Reus.Model.Animals.SpawnPolicies;

namespace Reus.Model.Animals
{
	/// <summary>
	/// Animal blueprint; requirements must be animal-specific or generic ones, as RequirementsBase
	/// enforces.
	/// </summary>
	public class AnimalDefinition : NatureAssetDefinition
	{
		/// <summary>
		/// The amount of damage this animal inflicts on enemy heroes.
		/// </summary>
		public float Damage
		{
			get;
			set;
		}
		/// <summary>
		/// The speed at which this animal can move.
		/// </summary>
		public float Speed
		{
			get;
			set;
		}
		/// <summary>
		/// The maximum amount of patches this animal can move.
		/// </summary>
		public int Range
		{
			get;
			set;
		}

		public AnimalType AnimalType
		{
			get;
			set;
		}

		/// <summary>
		/// This animal's rules.
		/// </summary>
		[ContentSerializer(Optional = true, ElementName = "RuleSets", CollectionItemName = "RuleSet")]
		public RuleSet<IAnimalAssetRuleProvider>[] AnimalRules
		{
			get;
			private set;
		}
		/// <summary>
		/// Exposes the animal-typed rule sets through the base class, which is possible because
		/// arrays of a reference type are covariant.
		/// </summary>
		public override IRuleSet[] RuleSets
		{
			get
			{
				return AnimalRules;
			}
		}


		public IAnimalSpawnPolicyFactory SpawnPolicyFactory
		{
			get;
			set;
		}
		public IAnimalBehaviorFactory BehaviorFactory
		{
			get;
			set;
		}

		protected override Type[] RequirementsBase
		{
			get 
			{
				return new Type[]
					{
						typeof(IAnimalAssetRequirement),
						typeof(IGenericAssetRequirement)
					};
			}
		}

		/// <summary>
		/// The evolutions available from this animal.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public NatureAssetEvolutionCollection<AnimalDefinition> Evolutions
		{
			get;
			set;
		}

		public AnimalDefinition()
		{
			// Starts empty rather than null so RuleSets is never null when the content has no
			// RuleSets element.
			AnimalRules = new RuleSet<IAnimalAssetRuleProvider>[0];
			// Starts as an empty evolution collection so AdvertisedEvolutionDefinitions can be
			// read even when the content lists no evolutions.
			Evolutions = new NatureAssetEvolutionCollection<AnimalDefinition>(0f);
		}

		public override IEnumerable<NatureAssetDefinition> AdvertisedEvolutionDefinitions
		{
			get
			{
				return Evolutions.AdvertisedEvolutionDefinitions;
			}
		}
	}
}
