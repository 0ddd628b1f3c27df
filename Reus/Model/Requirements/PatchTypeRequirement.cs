using System;
using Reus.Settings.Model;

namespace Reus.Model.Requirements
{
	/// <summary>
	/// Defines a requirement that requires a certain patch type to be present below the flora.
	/// </summary>
	public class PatchTypeRequirement : AssetRequirement, IGenericAssetRequirement
	{
		/// <summary>
		/// Gets or sets the patch type that is required for this asset to be created.
		/// </summary>
		public PatchType Type
		{
			get;
			set;
		}

		public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance)
		{
			if(patch.Type != this.Type)
				return FailureReason.IsNotPatchType;
			return FailureReason.None;
		}

		public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet)
		{
			// With OnlyCheckOnCreation the type is checked at growth only, and a later patch type
			// change is not watched.
			if(this.OnlyCheckOnCreation)
				return null;
			return new PatchDeathConnector(patch, PatchProperties.Type, p => p.Type == this.Type);
		}

		public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution)
		{
			// The same type check watches the current patch while an evolution is pending.
			return new PatchDeathConnector(asset.Patch, PatchProperties.Type, p => p.Type == this.Type);
		}
	}
}
