/*
 * Holds the loaded aspect definitions keyed by name, ignoring case, and serves lookups, filtering
 * for a target asset and random booster draws. Content loading fills the dictionary through the
 * serializer property, and every other member reads it, so none of them should run before load.
 * GetValidProviders narrows providers to the kind that fits the asset definition and keeps those
 * whose requirements accept it. CreateBooster and SelectRandomWithBooster then build a
 * rarity-weighted pool from such a list and sample from it.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Aspects.Plants;
using QuaviBex;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework.Content;
using System;
using Reus.Model.Aspects.Requirements;
using Reus.Settings.Model;
using Reus.Model.Mines;
using Reus.Model.Animals;
using Reus.Model.Aspects.Minerals;
using Reus.Model.Aspects.Animals;

namespace Reus.Model.Aspects
{
	public class AspectDefinitionDatabase
	{
		/// <summary>
		/// The dictionary uses an ignore-case comparer, so "Foo" and "FOO" find the same aspect.
		/// For the same reason, ToDictionary throws on names that differ only in case.
		/// </summary>
		private Dictionary<string, IAspectHandleProvider> geneByName;

		[ContentSerializer(CollectionItemName = "Aspect", ElementName = "Aspects")]
		private CategorizableCollection<IAspectHandleProvider> GeneSerializer {
			get {
				return new CategorizableCollection<IAspectHandleProvider>(geneByName.Values);
			}
			set {
				geneByName = value.ToDictionary( v => v.Name, StringComparer.InvariantCultureIgnoreCase);
			}
		}

		[ContentSerializerIgnore]
		public IEnumerable<IAspectHandleProvider> Aspects {
			get { return geneByName.Values; }
		}
			
		public bool TryGetValue (string name, out IAspectHandleProvider aspect)
		{
			return geneByName.TryGetValue (name, out aspect);
		}

		public IAspectHandleProvider this[string geneName] {
			get {
				// Throws KeyNotFoundException for an unknown name; use TryGetValue when a name may
				// be missing.
				return geneByName [geneName];
			}
		}

		public IAspectHandleProvider GetByName (string name)
		{
			return this [name];
		}

		public IEnumerable<IAspectHandleProvider> GetByName (IEnumerable<string> names)
		{
			// The lookup is lazy, so an unknown name only throws once the result is enumerated.
			return names.Select(GetByName);
		}

		public IEnumerable<IAspectHandleProvider> GetByNameAndValid (IEnumerable<string> names, NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance)
		{
			if (names == null) {
				return Enumerable.Empty<IAspectHandleProvider> ();
			}
			return GetValidProviders (names.Select (GetByName), definition, patch, existingInstance);
		}

		public IEnumerable<IAspectHandleProvider> GetValidProviders (IEnumerable<IAspectHandleProvider> providers, NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance)
		{
			if (definition is FloraAssetDefinition) {
				providers = providers.OfType<IPlantAspectHandleProvider>();
			} else if (definition is MineDefinition) {
				providers = providers.OfType<IMineralAspectHandleProvider>();
			} else if (definition is AnimalDefinition) {
				providers = providers.OfType<IAnimalAspectHandleProvider>();
			} else {
				return new IAspectHandleProvider[0];
			}
			// A null requirement list passes, but an empty one fails because Any() is false. So an
			// aspect gets through only with no list at all, or with a non-empty list whose every
			// requirement accepts the definition, patch and instance.
			return providers.Where(
				gene => gene.Requirements == null 
				|| (gene.Requirements.Any() && gene.Requirements.All(
						req => req.CanAddTo(
							definition,
							patch,
							existingInstance))));
		}

		// We have to calculate this on the fly as the distribution is valid relative to number of genes to provide
		public IEnumerable<IAspectHandleProvider> CreateBooster(BoosterPackSettings settings, IEnumerable<IAspectHandleProvider> providers)
		{
			// Each rarity contributes exactly the count from the settings, cycling through its
			// candidates. With NumCommons 3 and two commons, the pool holds the first, the second
			// and the first again in shuffled order, and then the combined pool is shuffled once
			// more.
			providers = providers.Shuffle(RandomHelper.Random);
			var aspectSelection =
				GetNumberOfRarity(providers, AspectRarity.Common, settings.NumCommons)
					.Concat(GetNumberOfRarity(providers, AspectRarity.Uncommon, settings.NumUncommons))
					.Concat(GetNumberOfRarity(providers, AspectRarity.Rare, settings.NumRares))
					.Concat(GetNumberOfRarity(providers, AspectRarity.SuperRare, settings.NumSuperRares))
					.Concat(GetNumberOfRarity(providers, AspectRarity.MegaRare, settings.NumMegaRares)).Shuffle(RandomHelper.Random);
			return aspectSelection;
		}

		/// <summary>
		/// Gives count items of one rarity. Throws when that rarity has no candidates and count
		/// is above zero. With 2 candidates and a count of 5 it yields a,b,a,b,a.
		/// </summary>
		public IEnumerable<IAspectHandleProvider> GetNumberOfRarity (IEnumerable<IAspectHandleProvider> providers, AspectRarity rarity, int count)
		{
			var candidates = providers.Where (g => g.Rarity == rarity).ToArray ();
			if (candidates.Length == 0 && count > 0) {
				throw new Exception ("There are no Aspects of rarity " + rarity);
			}
					
			for (int i = 0; i < count; i++) {
				yield return candidates [i % candidates.Length];
			}
		}

		public IEnumerable<IAspectHandleProvider> SelectRandomWithBooster (BoosterPackSettings settings, IEnumerable<IAspectHandleProvider> providers)
		{
			return CreateBooster(settings, providers).SelectRandom ();
		}

		public IAspectHandleProvider[] SelectRandomWithBooster (BoosterPackSettings settings, IEnumerable<IAspectHandleProvider> providers, int count)
		{
			// Takes at most count items from what SelectRandom yields over the booster pool and
			// copies them into an array.
			return SelectRandomWithBooster(settings, providers).Take(count).ToArray();
		}
			

		public AspectDefinitionDatabase ()
		{
		}
	}
}
