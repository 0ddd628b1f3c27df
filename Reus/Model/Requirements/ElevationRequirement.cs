/*
 * An asset requirement that holds only while the patch elevation lies in the inclusive range from
 * MinElevation to MaxElevation. Its death connector watches the patch's elevation property and
 * re-checks the range on every change.
 */
using System;
using Reus.Model.Requirements;

using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Requirements
{
	public class ElevationRequirement : AssetRequirement, IGenericAssetRequirement
	{
		public float MaxElevation { get; private set; }
		public float MinElevation { get; private set; }

		public override FailureReason CheckGrowthRequirements(NatureAssetDefinition definition, Planet planet, Patch patch, Asset existingInstance)
		{
			// Any failure, whether the elevation is too high or too low, is reported as
			// FailureReason.TooCold.
			if (MinElevation <= patch.Elevation && patch.Elevation <= MaxElevation)
				return FailureReason.None;
			else return FailureReason.TooCold;
		}

		public override IDeathConnector InitializeListener(Asset definition, Patch patch, Planet planet)
		{
			// If TestMode lacks StayAlive, the range is checked only at creation, and null means
			// no ongoing watch.
			if (this.OnlyCheckOnCreation)
				return null;

			return new ElevationDeathConnector(patch, this.MinElevation, this.MaxElevation);
		}

		/// <summary>
		/// Unlike InitializeListener, this ignores TestMode and always watches the patch the asset
		/// currently stands on.
		/// </summary>
		public override IDeathConnector CreateEvolutionValidator(Asset asset, NatureAssetDefinition evolution)
		{
			return new ElevationDeathConnector(asset.Patch, this.MinElevation, this.MaxElevation);
		}

		private sealed class ElevationDeathConnector : IDeathConnector
		{
			private readonly Patch patch;
			private readonly float min;
			private readonly float max;
			private bool isValid;

			public ElevationDeathConnector(Patch patch, float min, float max)
			{
				this.patch = patch;
				this.min = min;
				this.max = max;
				// The starting validity is computed without raising an event; later checks go
				// through the IsValid setter.
				this.isValid = min <= patch.Elevation && patch.Elevation <= max;

				this.patch.PropertyChanged[PatchProperties.Elevation] += OnElevationChanged;
			}

			private void OnElevationChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
			{
				this.IsValid = min <= patch.Elevation && patch.Elevation <= max;
			}

			#region Implementation of IDisposable

			public void Dispose()
			{
				this.patch.PropertyChanged[PatchProperties.Elevation] -= OnElevationChanged;
			}

			#endregion

			#region IDeathConnetor implementation

			public bool IsValid
			{
				get { return this.isValid; }
				// This raises IsValidChanged on every elevation change, even when the result is
				// unchanged, so listeners must accept repeated notices.
				private set
				{
					this.isValid = value;
					this.OnIsValidChanged();
				}
			}

			public event EventHandler IsValidChanged;

			private void OnIsValidChanged()
			{
				var handler = this.IsValidChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}

			#endregion
		}
	}
}
