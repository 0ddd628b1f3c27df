/*
 * Keeps a live collection of the animal source assets found on a planet's patches. The constructor
 * seeds Sources from each patch's non-null AnimalSource, records it per patch index and subscribes
 * to that patch's AnimalSource changes, so later swaps remove the old asset and add the new one.
 * It also places new sources in a patch's special slot and checks whether a definition may grow on
 * a patch.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects;
using Reus.Model.Requirements;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Animals
{
	public class AnimalLogic
	{
		private readonly Planet planet;
		private readonly AnimalDefinitionDatabase definitions;
		/// <summary>
		/// Last source seen per patch, indexed by Patch.Index, so the handler can find the asset
		/// being replaced.
		/// </summary>
		private readonly AnimalSourceAsset[] patchSourcesAsset;

		[ContentSerializerIgnore]
		public AnimalDefinitionDatabase Definitions
		{
			get
			{
				return definitions;
			}
		}
		[ContentSerializerIgnore]
		public ObservableCollection<AnimalSourceAsset> Sources
		{
			get;
			private set;
		}
		/// <summary>
		/// All animals on the planet.
		/// </summary>
		[ContentSerializerIgnore]
		public System.Collections.Generic.IEnumerable<Animal> Animals
		{
			get
			{
				// Built anew on each enumeration, so it follows later changes to Sources.
				return Sources.SelectMany(s => s.Animals);
			}
		}

		public AnimalLogic(Planet planet)
		{
			this.planet = planet;
			this.definitions = ModelSettings.Instance.AnimalDefinitions;

			Sources = new ObservableCollection<AnimalSourceAsset>(
				(from s in planet.Surface select s.AnimalSource).NotNull());
			patchSourcesAsset = new AnimalSourceAsset[planet.Surface.Count];
			foreach (Patch p in planet.Surface)
			{
				patchSourcesAsset[p.Index] = p.AnimalSource;
				p.PropertyChanged[PatchProperties.AnimalSource] += OnPatchChanged;
			}
		}

		private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			Patch patch = (Patch)sender;
			// The cached entry is the previous asset, since the patch already reports the new one.
			AnimalSourceAsset old = patchSourcesAsset[patch.Index];
			if (old != null)
			{
				Sources.Remove(old);
			}
			AnimalSourceAsset asset = patch.AnimalSource;
			if (asset != null)
			{
				Sources.Add(asset);
			}
			patchSourcesAsset[patch.Index] = asset;
		}

		/// <summary>
		/// Attempts to add an animal to the given patch.
		/// </summary>
		public AnimalSourceAsset SpawnAnimalSource(AnimalDefinition definition, Patch patch, ScalableAssetStatWrapper levelBonusses, IAspectHandleProvider[] aspects = null, bool isEvolution = false)
		{
			var asset = new AnimalSourceAsset(definition, levelBonusses, aspects, isEvolution);
			// Replaces whatever the special slot held; requirements are not checked here.
			patch.Slots.SpecialAssetSlot.Asset = asset;
			return asset;
		}

		public static FailureReason MeetsRequirements(AnimalDefinition animal, Patch patch, AnimalSourceAsset existingInstance)
		{
			// City centers and patches with a challenge are refused before any requirement runs.
			if (patch.IsCityCenter || patch.HasChallenge)
			{
				return FailureReason.NotEnoughRoom;
			}
			foreach (IAssetRequirement r in animal.Requirements)
			{
				// The first failing requirement's reason is returned and the rest are skipped.
				FailureReason reason = r.CheckGrowthRequirements(animal, patch.Planet, patch, existingInstance);
				if (reason != FailureReason.None)
				{
					return reason;
				}
			}
			return FailureReason.None;
		}
	}
}
