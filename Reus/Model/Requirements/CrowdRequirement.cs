using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;
using QuaviBex;

namespace Reus.Model.Requirements
{
	/// <summary>
	/// Defines a requirement for matching assets to be present in a range around the given patch.
	/// </summary>
	public class CrowdRequirement : AssetRequirement, IGenericAssetRequirement
	{
		/// <summary>
		/// Keeps a running count of matching flora in a fixed patch range and reports whether it is
		/// within min and max inclusive.
		/// </summary>
		private class CrowdDeathConnector : IDeathConnector
		{
			private bool  isValid;
			private int   count;

			private readonly Patch[] range;
			private readonly AssetMatch match;
			private readonly int min, max;
			
			public event EventHandler IsValidChanged = delegate { };
			
			private int Count
			{
				get { return this.count; }
				set
				{
					this.count = value;
					// Every change of count re-evaluates validity; IsValid raises its event only
					// when the result flips.
					this.IsValid = this.count >= this.min && this.count <= this.max;
				}
			}

			public CrowdDeathConnector(IEnumerable<Patch> range, Asset existingInstance, AssetMatch match, Int32 min, Int32 max)
			{
				this.range   = range.ToArray();
				this.match   = match;
				this.min     = min;
				this.max     = max;
				// The owning asset is left out of the initial count, so it never crowds itself.
				this.Count   = this.range.Sum(p => p.Slots.Flora.Count(asset => asset != existingInstance && match.IsMatch(asset.Definition)));

				foreach(var p in this.range)
				{
					p.Slots.AssetAdded += this.OnAssetAdded;
					p.Slots.AssetRemoved += this.OnAssetRemoved;
				}
			}

			private void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
			{
				// Only flora assets count; placeholders and other asset kinds are ignored.
				var assetInstance = e.Asset as FloraAsset;
				if(assetInstance == null)
					return;

				if(this.match.IsMatch(assetInstance.Definition))
					this.Count--;
			}

			private void OnAssetAdded(object sender, AssetAddedEventArgs e)
			{
				var assetInstance = e.Asset as FloraAsset;
				if(assetInstance == null)
					return;

				if(this.match.IsMatch(assetInstance.Definition))
					this.Count++;
			}

			public Boolean IsValid
			{
				get { return this.isValid; }
				private set
				{
					if(this.isValid == value)
						return;

					this.isValid = value;
					if(this.IsValidChanged != null)
						this.IsValidChanged(this, EventArgs.Empty);

				}
			}

			public void Dispose()
			{
				foreach(var p in this.range)
				{
					p.Slots.AssetAdded -= this.OnAssetAdded;
					p.Slots.AssetRemoved -= this.OnAssetRemoved;
				}
			}
		}

		/// <summary>
		/// Defines which assets contribute to the crowd count.
		/// </summary>
		public AssetMatch Match
		{
			get;
			set;
		}

		/// <summary>
		/// Defines how much patches on each side should be taken into
		/// account for the crowd count.
		/// </summary>
		/// <remarks>
		/// The default value is zero.
		/// </remarks>
		[ContentSerializer(Optional = true)]
		public Int32 Range
		{
			get;
			set;
		}

		/// <summary>
		/// Defines the minimum count of matching assets in the determined range.
		/// </summary>
		/// <remarks>
		/// The default value is zero.
		/// </remarks>
		[ContentSerializer(Optional = true)]
		public Int32 Minimum
		{
			get;
			set;
		}
			
		/// <summary>
		/// Defines the maximum count of matching assets in the determined range.
		/// </summary>
		/// <remarks>
		/// The default value is Int32.MaxValue.
		/// </remarks>
		[ContentSerializer(Optional = true)]
		public Int32 Maximum
		{
			get;
			set;
		}

		public CrowdRequirement()
		{
			// Defaults give a range of only the patch itself and bounds that any count satisfies.
			this.Range   = 0;
			this.Minimum = 0;
			this.Maximum = Int32.MaxValue;
		}

		public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance)
		{
			var count = this.GetRange(planet, patch).Sum(p => p.Slots.Flora.Count(asset => asset != existingInstance && this.Match.IsMatch(asset.Definition)));
			if(count < this.Minimum)
				return FailureReason.TooSparse;
			if(count > this.Maximum)
				return FailureReason.TooCrowded;
			return FailureReason.None;
		}

		private IEnumerable<Patch> GetRange(Planet planet, Patch patch)
		{
			// Covers Range patches on each side plus the centre; for example Range 2 on patch 10
			// covers patches 8 to 12.
			return from i in Enumerable.Range(-this.Range, this.Range * 2 + 1)
					select planet.Surface[patch.Index + i];
		}

		public override IDeathConnector InitializeListener(Asset asset, Patch patch, Planet planet)
		{
			if(this.OnlyCheckOnCreation)
				return null;

			return new CrowdDeathConnector(this.GetRange(planet, patch), asset, this.Match, this.Minimum, this.Maximum);
		}
		
		public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution)
		{
			return new CrowdDeathConnector(this.GetRange(asset.Patch.Planet, asset.Patch), asset, this.Match, this.Minimum, this.Maximum);
		}
	}
}
