/*
 * Requires the patch's Flora value to be at least MinimumFlora: with MinimumFlora 3, a patch at
 * 2.5 fails with TooLittleFlora and one at exactly 3 passes.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.Requirements
{
	public class FloraRequirement : AssetRequirement, IGenericAssetRequirement
	{
		public float MinimumFlora{get; set;}
		public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance)
		{
			if(patch.Flora < this.MinimumFlora)
				return FailureReason.TooLittleFlora;
			return FailureReason.None;
		}

		public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet)
		{
			if(this.OnlyCheckOnCreation)
				return null;
			// Watches the patch's Flora property using the same bound as the growth check; the
			// evolution validator below builds one even when OnlyCheckOnCreation is set.
			return new PatchDeathConnector(patch, PatchProperties.Flora, p => p.Flora >= this.MinimumFlora);
		}

		public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution)
		{
			return new PatchDeathConnector(asset.Patch, PatchProperties.Flora, p => p.Flora >= this.MinimumFlora);
		}
	}
}
