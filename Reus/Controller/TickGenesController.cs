/*
 * Tracks the aspects of nature assets on every patch and ticks those whose handle is tickable. The
 * constructor hooks existing assets and every slot's asset-added event; events only stage aspects
 * into the pending lists, and Update activates queued aspects whose time has come, merges new
 * tickables and drops those whose Tick returns false or whose asset was removed. Active aspects
 * whose handle is not tickable are not tracked.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using QuaviBex.Extensions;

namespace Reus.Controller {
	class TickGenesController : IController {
		#region Instance Start
		private List<Aspect> tickableGenes = new List<Aspect>();
		private readonly List<Aspect> aspectsToAdd = new List<Aspect>();
		private readonly List<Aspect> aspectsToActivate = new List<Aspect>();
		private readonly HashSet<Aspect> removedAspects = new HashSet<Aspect>();
		#region Constructor
		public TickGenesController(Planet planet) {
			this.planet = planet;
			foreach (var patch in planet.Surface.Select(p => p.Slots)) {
				patch.AssetAdded += OnAssetAdded;
				foreach (var asset in patch.OfType<NatureAsset>()) ListenToAsset(asset);
			}
		}
		private void OnAssetAdded (object sender, AssetAddedEventArgs e) {
			var asset = e.Asset as NatureAsset;
			if (asset == null) return;
			ListenToAsset(asset);
		}
		private void ListenToAsset (NatureAsset asset) {
			asset.Removed += StopListenToAsset;
			asset.Aspects.Added += OnGeneAdded;
			asset.Aspects.Foreach(ListenToGene);
		}
		private void OnGeneAdded (object sender, AspectEventArgs e) {
			ListenToGene(e.Aspect);
		}
		private void ListenToGene (Aspect aspect) {
			if (aspect.IsActive && aspect.LogicHandle is ITickableAspectHandle) AddTickableGene(aspect);
			else if (!aspect.IsActive) aspectsToActivate.Add(aspect);
		}
		private void AddTickableGene(Aspect aspect) {
			aspectsToAdd.Add(aspect);
		}
		private void StopListenToAsset (object sender, AssetRemovedEventArgs e) {
			var asset = (NatureAsset)e.Asset;
			asset.Removed -= StopListenToAsset;
			foreach (var aspect in asset.Aspects) {
				// The aspect is removed from every list, and also recorded so that an aspect
				// dropped while Update is ticking is filtered out in the same pass.
				aspectsToAdd.Remove(aspect);
				aspectsToActivate.Remove(aspect);
				tickableGenes.Remove(aspect);
				removedAspects.Add(aspect);
			}
		}
		#endregion
		#endregion
		#region Instance End
		#region Methods
		public void Update(GameTime gameTime) {
			var remaining = 0;
			// In-place compaction: waiting aspects are written forward to index remaining, and the
			// tail is cut below.
			for (var i = 0; i < aspectsToActivate.Count; i++) {
				var aspect = aspectsToActivate[i];
				// An aspect without an asset, or one whose activation time has come, leaves the
				// queue; it is activated only if its asset is still on a patch, otherwise it is
				// discarded.
				if (aspect.Asset == null || aspect.ActivationTime <= planet.GameTime) {
					if (aspect.Asset != null && aspect.Asset.Patch != null) {
						aspect.Activate(planet);
						if (aspect.LogicHandle is ITickableAspectHandle) aspectsToAdd.Add(aspect);
					}
				} else if (aspect.Asset != null) aspectsToActivate[remaining++] = aspect;
			}
			if (remaining < aspectsToActivate.Count)
				aspectsToActivate.RemoveRange(remaining, aspectsToActivate.Count - remaining);
			// Cleared before ticking because removals that happened before now were already taken
			// out of the lists directly; only removals raised during the ticks below need
			// filtering.
			removedAspects.Clear();
			tickableGenes =
				tickableGenes.Concat(aspectsToAdd).ToArray()
					.Where(t => !removedAspects.Contains(t) && ((ITickableAspectHandle)t.LogicHandle).Tick(planet.GameTime - t.ActivationTime))
					.ToList();
			// Catches aspects that were kept earlier in this pass but whose asset was removed by a
			// later Tick.
			tickableGenes.RemoveAll(removedAspects.Contains);
			removedAspects.Clear();
			aspectsToAdd.Clear();
		}
		#endregion
		#endregion

		#region Fields
		private readonly Planet planet;
		#endregion
	}
}
