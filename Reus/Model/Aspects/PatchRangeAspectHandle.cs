/*
 * Base for aspect handles that influence a set of patches, the owners of those patches, and the
 * special assets on them. A subclass supplies the range through CalculateRange and the effects
 * through the AddInfluence and RemoveInfluence overloads. InvalidateRange diffs the new range
 * against the stored one, so only patches entering or leaving are touched. For each patch in
 * range, the handle either watches for a special asset to appear or follows the present one until
 * it is removed, switching as assets come and go. Initialize must run to compute the first range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Civilizations;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Aspects {
    public abstract class PatchRangeAspectHandle : IAspectHandle {

        /// <summary>
        /// Both start empty, so the first InvalidateRange treats every patch and owner as new.
        /// </summary>
        private Patch[] currentRange = new Patch[0];
        private Civilization[] civilizations = new Civilization[0];

        public Aspect Aspect { get; private set; }
        public Planet Planet { get; private set; }

        public Patch Patch {
            get { return this.Aspect.Patch; }
        }

        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <value>The range.</value>
        /// <remarks>This list is empty when it is not yet calculated, for example when the range is influenced by animals on the patch.</remarks>
        public Patch[] Range {
            get { return this.currentRange; }
        }

        protected PatchRangeAspectHandle(Aspect aspect, Planet planet) {
            this.Aspect = aspect;
            this.Planet = planet;
        }
            
        protected abstract Patch[] CalculateRange();

        public virtual void Initialize() {
            this.InvalidateRange();
        }


        public virtual void Destroy() {
            foreach (var patch in currentRange) {
                RemoveInfluence(patch);
                patch.PropertyChanged[PatchProperties.Owner] -= OnPatchOwnerChanged;
            }
            civilizations.Foreach(RemoveInfluence);
        }

        /// <summary>
        /// Always returns an empty array here.
        /// </summary>
        public KeyValuePair<NatureProperties, float>[] GetActiveBonusses() {
            return new KeyValuePair<NatureProperties, float>[0];
        }

        protected virtual void InvalidateRange() {
            var newRange = CalculateRange();

            // Except is a set difference; for example, an old range [A, B] and a new range [B, C]
            // remove A here and add C below, leaving B untouched.
            foreach(var removedPatch in this.currentRange.Except(newRange)) {
                removedPatch.PropertyChanged[PatchProperties.Owner] -= OnPatchOwnerChanged;
                // A patch is either followed through its special asset's Removed event or watched
                // for one to appear, so only the matching handler is detached.
                if (removedPatch.HasSpecialAsset) {
                    removedPatch.SpecialAsset.Removed -= OnSpecialAssetRemoved;
                    RemoveInfluence(removedPatch.SpecialAsset);
                } else {
                    removedPatch.PropertyChanged[PatchProperties.SpecialAsset] -= OnSpecialAssetChanged;
                }
                RemoveInfluence(removedPatch);
            }
            
            foreach(var addedPatch in newRange.Except(currentRange)) {
                AddInfluence(addedPatch);
                if (addedPatch.HasSpecialAsset) {
                    AddInfluence(addedPatch.SpecialAsset);
                    addedPatch.SpecialAsset.Removed += OnSpecialAssetRemoved;
                } else {
                    addedPatch.PropertyChanged[PatchProperties.SpecialAsset] += OnSpecialAssetChanged;
                }
                addedPatch.PropertyChanged[PatchProperties.Owner] += OnPatchOwnerChanged;
            }
            
            // Owners are taken from the new range with duplicates dropped, so a civilization
            // owning several patches in range is influenced once.
            var newCivilizations = newRange.Select(p => p.Owner).Distinct().ToArray();

            civilizations.Except(newCivilizations).ToArray().Foreach(this.RemoveInfluence); ;
            newCivilizations.Except(civilizations).ToArray().Foreach(this.AddInfluence);

            currentRange = newRange;
            civilizations = newCivilizations;            
        }

        /// <summary>
        /// sender is the removed asset. If the event names a replacement that is now the patch's
        /// special asset, the handle follows it; otherwise it goes back to watching the patch for a
        /// new one.
        /// </summary>
        private void OnSpecialAssetRemoved(object sender, AssetRemovedEventArgs e) {
            var asset = (NatureAsset)sender;

            RemoveInfluence(asset);
            asset.Removed -= OnSpecialAssetRemoved;
            
            if (e.NewAsset != null && e.NewAsset.Patch != null && e.NewAsset.Patch.SpecialAsset == e.NewAsset) {
                e.NewAsset.Removed += OnSpecialAssetRemoved;
                AddInfluence((NatureAsset)e.NewAsset);
            } else {
                asset.Patch.PropertyChanged[PatchProperties.SpecialAsset] += OnSpecialAssetChanged;
            }
        }

        /// <summary>
        /// Fires on any special-asset change; only when an asset is present does the handle stop
        /// watching the patch and start following the asset.
        /// </summary>
        private void OnSpecialAssetChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            var patch = (Patch)sender;
            if (patch.HasSpecialAsset) {
                patch.PropertyChanged[PatchProperties.SpecialAsset] -= OnSpecialAssetChanged;
                patch.SpecialAsset.Removed += OnSpecialAssetRemoved;
                AddInfluence(patch.SpecialAsset);
            }
        }

        private void OnPatchOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            // Recomputes owners from the stored range and applies influence only to owners that
            // differ from the stored civilizations.
            var newCivilizations = currentRange.Select(p => p.Owner).Distinct().ToArray();
            
            civilizations.Except(newCivilizations).ToArray().Foreach(this.RemoveInfluence);
            newCivilizations.Except(civilizations).ToArray().Foreach(this.AddInfluence);
        }

        /// <summary>
        /// Empty hooks; subclasses override the ones they need.
        /// </summary>
        protected virtual void RemoveInfluence(Patch patch) { }
        protected virtual void AddInfluence(Patch patch) { }
        protected virtual void AddInfluence(Civilization civ) { }
        protected virtual void RemoveInfluence(Civilization civ) { }
        protected virtual void AddInfluence(NatureAsset asset) { }
        protected virtual void RemoveInfluence(NatureAsset asset) { }

    }
}
