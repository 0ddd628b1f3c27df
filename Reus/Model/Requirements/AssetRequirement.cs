using System.Collections.Generic;
using Reus.Model.Requirements;

using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Requirements
{
	public abstract class AssetRequirement : IAssetRequirement
	{
		[ContentSerializer(Optional = true)]
		public TestMode TestMode { get; set; }

		protected AssetRequirement()
		{
			this.TestMode = TestMode.Both;
		}

		/// <summary>
		/// True when TestMode lacks the StayAlive flag, meaning the requirement is checked when the
		/// asset grows but is not monitored afterwards.
		/// </summary>
		protected bool OnlyCheckOnCreation { get { return (this.TestMode & TestMode.StayAlive) == 0; } }

		/// <summary>
		/// Executes conditional checks on growth
		/// </summary>
		/// <returns>Returns "None" if all checks are positive, otherwise it indicates the first reason that the growth conditions are unmet.</returns>
		public abstract FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance);

		public virtual IEnumerable<IAssetRequirement> ChildRequirements
		{
			get { return new IAssetRequirement[0]; }
		}

		/// <summary>
		/// Implementations may return null when no ongoing monitoring is needed, as
		/// ElevationRequirement does for creation-only checks.
		/// </summary>
		public abstract IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet);

		public abstract IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution);
	}
}
