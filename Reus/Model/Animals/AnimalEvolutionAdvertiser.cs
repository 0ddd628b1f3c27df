/*
 * Marks an animal evolution available only while its requirement check holds and its patch is not
 * a city center, and checks again when the requirements or the patch owner change.
 */
using Reus.Model.Flora;
using Reus.Model.Requirements;

namespace Reus.Model.Animals
{
	internal class AnimalEvolutionAdvertiser : NatureAssetEvolutionAdvertiser<AnimalDefinition>
	{
		private bool	isCityCenter;
		private Patch	patch;

		public AnimalEvolutionAdvertiser (NatureAsset asset, NatureAssetEvolution<AnimalDefinition> evolution) : base (asset, evolution)
		{
			patch = asset.Patch;
			isCityCenter = patch.IsCityCenter;
			patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;

			// This computes the first value once isCityCenter has been set, because the base
			// constructor never calls UpdateAvailability.
			UpdateAvailability();
		}

		private void OnOwnerChanged (object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			isCityCenter = patch.IsCityCenter;
			UpdateAvailability();
		}

		public override void Dispose ()
		{
			base.Dispose ();
			patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
		}

		public override void UpdateAvailability ()
		{
			IsAvailable = EvolutionValidationListener.IsValid && !isCityCenter;
		}
	}
}
