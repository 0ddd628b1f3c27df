using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Model.AssetRules;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using QuaviBex;

namespace Reus.Settings.Model
{
	public class FloraAssetDefinition : NatureAssetDefinition
	{
		public override IRuleSet[] RuleSets
		{
			get { return this.FloraRules; }
		}
		
		/// <summary>
		/// The XML element is named "RuleSets" although the property is FloraRules.
		/// </summary>
		[ContentSerializerAttribute(Optional = true, ElementName = "RuleSets", CollectionItemName = "RuleSet")]
		public RuleSet<IFloraAssetRuleProvider>[] FloraRules
		{
			get;
			private set;
		}
		public FloraAssetType FloraType
		{
			get;
			set;
		}

		[ContentSerializer(Optional = true)]
		public float FloraBonus
		{
			get;
			set;
		}

		[ContentSerializer(Optional = true)]
		public float FloraRange
		{
			get;
			set;
		}

		/// <summary>
		/// Stores all evolutions of this instance.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public NatureAssetEvolutionCollection<FloraAssetDefinition> Evolutions
		{
			get;
			set;
		}


		public AssetSpecialization Specialization
		{
			get;
			set;
		}

		public bool IsSpecial
		{
			// Relies on the enum ordering: only specializations declared after NoneLarge count
			// as special, which also turns on genes and sole patch ownership.
			get { return this.Specialization > AssetSpecialization.NoneLarge ; }
		}
		
		/// <summary>
		/// Defines how long the this flora will stay planted on the patch after it
		/// has been fully planted.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public double MaximumLifetime
		{
			get;
			set;
		}

		/// <summary>
		/// Defines the value that is used to sort the flora.
		/// </summary>
		public float Ranking
		{
			get;
			set;
		}

		/// <summary>
		/// Defines the likeliness that this flora will grow on a patch.
		/// </summary>
		public float SelectionChance
		{
			get;
			set;
		}

		/// <summary>
		/// These attributes sit before the doc comment but still apply to the property below.
		/// </summary>
		[DefaultValue(1)]

		/// <summary>
		/// Defines the minimum amount of assets to be created.
		/// </summary>
		/// <remarks>
		/// The minimum amount of assets that need to be created may not be
		/// larger than the maximum amount defined in <see cref="MaximumAssetCount"/>.
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">Value was lower than one.</exception>
		[ContentSerializer(Optional = true)]
		public int MinimumAssetCount
		{
			get
			{
				return this.minimumAssetCount;
			}
			set
			{
				// Raising the minimum also raises the maximum so the pair stays ordered; content
				// must set the minimum before the maximum, or a maximum below the old minimum
				// throws.
				if(value < 1)
					throw new ArgumentOutOfRangeException("The MinimumAssetCount must be at least 1");
				this.minimumAssetCount = value;
				this.maximumAssetCount = Math.Max(this.maximumAssetCount, this.minimumAssetCount);
			}	
		}

		[DefaultValue(1)]
		/// <summary>
		/// Defines the maximum amount of assets to be created.
		/// </summary>
		/// <remarks>
		/// The maximum amount of assets that can be created by this instance can
		/// never be less than <see cref="MinimumAssetCount"/>.
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">Value was lower than one.</exception>
		[ContentSerializer(Optional = true)]
		public int MaximumAssetCount
		{
			get
			{
				return this.maximumAssetCount;
			}
			set
			{
				// Compares against the current minimum, so the outcome depends on assignment order
				// during loading.
				if(value < this.MinimumAssetCount)
					throw new ArgumentOutOfRangeException("The MaximumAssetCount must be at least equal to the MinimumAssetCount");
				this.maximumAssetCount = value;
			}
		}
		
		private int minimumAssetCount = 1, maximumAssetCount = 1;

		public FloraAssetDefinition()
		{
			this.FloraRules = new RuleSet<IFloraAssetRuleProvider>[0];
			this.Evolutions = new NatureAssetEvolutionCollection<FloraAssetDefinition>(0);
			// With no MaximumLifetime in content, the flora never expires.
			this.MaximumLifetime = Double.PositiveInfinity;
		}

		public override IEnumerable<NatureAssetDefinition> AdvertisedEvolutionDefinitions
		{
			get { return this.Evolutions.AdvertisedEvolutionDefinitions; }
		}

		public override string ToString()
		{
			return this.Name;
		}

		protected override Type[] RequirementsBase
		{
			get
			{
				// Only requirement types from these interfaces are accepted for flora definitions.
				return new[] { typeof(IFloraAssetRequirement), typeof(IGenericAssetRequirement) };
			}
		}
	}
}
