using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model.AssetRules;
using Reus.Model.Requirements;
using QuaviBex;

namespace Reus.Model
{
	/// <summary>
	/// Blueprint of a plant or animal.
	/// </summary>
	public abstract class NatureAssetDefinition : INamedObject, IGloballyLockable
	{
		private IAssetRequirement[] requirements;

		#region Baseline properties

		/// <summary>
		/// The name of a type of (natural) asset.
		/// </summary>
		public string Name
		{
			get;
			set;
		}
		/// <summary>
		/// The technology level when this asset becomes available.
		/// </summary>
		public int UnlockLevel
		{
			get;
			set;
		}
		/// <summary>
		/// The unlock text.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string UnlockedText
		{
			get;
			set;
		}
		/// <summary>
		/// The locked text.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string LockedText
		{
			get;
			set;
		}
		/// <summary>
		/// The base HP.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float HP
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the fertility of patches based on this animal.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Abundance
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the valuables of patches based on this animal.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Valuables
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the amount of mechanics of patches based on this animal.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Mechanics
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the abundance per exploration of a patch.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float ExploreAbundance
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the valuables per exploration of a patch.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float ExploreValuables
		{
			get;
			set;
		}
		/// <summary>
		/// Changes the mechanics per exploration of a patch.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float ExploreMechanics
		{
			get;
			set;
		}
		/// <summary>
		/// The water required for growth.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float WaterDepth
		{
			get;
			set;
		}
		[ContentSerializer(Optional = true)]
		public float Trample
		{
			get;
			set;
		}
		/// <summary>
		/// Increases the damage taken by heroes that move over the patch.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float Danger
		{
			get;
			set;
		}
		/// <summary>
		/// The rate at which Apathy increases on the hero's team per round spend on a patch that has a reusable project on it.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float ApathyRR
		{
			get;
			set;
		}
		/// <summary>
		/// The rate at which Greed increases on the hero's team per round spend on a patch that has a repeatable project on it.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float GreedRR
		{
			get;
			set;
		}
		/// <summary>
		/// The rate at which toxcity increases on the spaceship per round twhen it is located on a patch with a repeatable project on it
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float ToxicityRR
		{
			get;
			set;
		}

		/// <summary>
		/// The maximum combined aspect level.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public int MaximumAspects
		{
			get;
			set;
		}

		/// <summary>
		/// The requirements for a natural asset to grow.
		/// </summary>
		[ContentSerializer]
		public IAssetRequirement[] Requirements
		{
			get
			{
				return this.requirements;
			}
			// Checks every requirement, including nested children, against RequirementsBase, so a
			// definition loaded with the wrong kind of requirement fails at load time rather than
			// during play.
			private set
			{
				this.requirements = value;
				// An empty array skips the check, but a null array throws here because Any is
				// called on it.
				if (this.requirements.Any())
				{
					// A requirement is rejected only if it is an instance of none of the base
					// types; matching any single one is enough.
					IAssetRequirement[] reqs = this.requirements.SelectMany(r => r.GetRecursiveChildRequirements()).Where(r => RequirementsBase.All(b => !b.IsInstanceOfType(r))).ToArray();
					if (reqs.Any())
					{
						throw new Exception(string.Format("The requirement(s) {0} do not implement any of the required base classes.", string.Join(", ", reqs.Select(r => r.GetType().Name))));
					}
				}
			}
		}
		#endregion

		public bool IsGloballyLocked
		{
			get
			{
				// Looked up by Name on every read, so renaming a definition changes which lock
				// applies to it.
				return QuaviBex.Singleton<GlobalLockManager>.Instance.IsNatureAssetLocked(Name);
			}
		}

		/// <summary>
		/// Where this asset can be found on patches.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public AssetPlacement Placement
		{
			get;
			set;
		}
		public abstract IRuleSet[] RuleSets
		{
			get;
		}
		/// <summary>
		/// Interfaces or classes that every requirement of this kind of asset must implement, used
		/// by the Requirements setter.
		/// </summary>
		protected abstract System.Type[] RequirementsBase
		{
			get;
		}

		public string VisualName
		{
			get;
			set;
		}
		/// <summary>
		/// The asset name as it will be displayed in the UI.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string DisplayName
		{
			get;
			set;
		}
		[ContentSerializer(Optional = true)]
		public string TextDescription
		{
			get;
			private set;
		}

		/// <summary>
		/// Defaults apply before content is loaded; optional fields missing from the content keep
		/// them: water depth 1, any placement, and at most 3 combined aspect levels.
		/// </summary>
		protected NatureAssetDefinition()
		{
			WaterDepth = 1.0f;
			Placement = AssetPlacement.DontCare;
			MaximumAspects = 3;
			// Name is still null at this point, so DisplayName starts null and is not updated when
			// Name is set later.
			DisplayName = Name;
		}

		public override string ToString()
		{
			return Name;
		}

		public abstract System.Collections.Generic.IEnumerable<NatureAssetDefinition> AdvertisedEvolutionDefinitions
		{
			get;
		}
	}
}
