/*
 * Tracks one selected patch and keeps its highlight flags and its underline objects current.
 * Setting SelectedPatch moves event subscriptions from the old patch to the new one: the patch's
 * owner and special asset, and the owning civilization's reach. It also swaps the civilization and
 * asset underlines and applies the new highlight. Highlights are written as a difference.
 * currentHighlightRange remembers the flags this helper has turned on, and only the flags that
 * changed are sent to PatchHighlightManager, so flags other code set on the same patches survive.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common.Underline;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Game;

namespace Reus.View
{
    internal class SelectedPatchHelper
    {
        /// <summary>
        /// Holds the flags this helper last turned on, and serves as the baseline for the next
        /// difference.
        /// </summary>
        private Dictionary<Patch, PatchHighlightFlag> currentHighlightRange =
            new Dictionary<Patch, PatchHighlightFlag>();

        private GameEnvironment environment;
        private readonly PatchHighlightManager highlightManager;
        private Patch selectedPatch;
        /// <summary>
        /// Holds the civilization whose Reach event is subscribed, so unsubscribing targets the
        /// same instance even after the patch's owner has changed.
        /// </summary>
        private Civilization civ;
        private CivUnderlineComponent civHighlight;
        private FloraUnderlineComponent floraHighlight;

        public SelectedPatchHelper(PatchHighlightManager highlightManager, GameEnvironment environment)
        {
            this.highlightManager = highlightManager;
            this.environment = environment;
        }

        public Patch SelectedPatch
        {
            get { return selectedPatch; }
            set
            {
                if (selectedPatch == value) return;
                if (selectedPatch != null)
                {
                    // This must run before selectedPatch is overwritten, because
                    // UnsubscribeFromPatch reaches the old patch through SelectedPatch.
                    UnsubscribeFromPatch();
                }
                selectedPatch = value;

                // Removal is judged against the new patch, so a civ underline survives when the
                // new patch is a city center of the same civilization.
                PossiblyRemoveCivHighlight(selectedPatch);
                PossiblyRemoveAssetHighlight();
                if (selectedPatch != null)
                {
                    ListenToPatch(selectedPatch);
                }

                PossiblyAddCivHighlight(SelectedPatch);
                PossiblyAddAssetHighlight(SelectedPatch);
                // For a null patch the computed highlight is empty, so every flag this helper had
                // set is cleared.
                ApplyNewHighlight(selectedPatch);
            }
        }

        private void PossiblyAddAssetHighlight(Patch patch)
        {
            // An underline is made only when the patch has an animal source or a flora asset, and
            // it is built from SpecialAsset.
            if (patch == null || (patch.AnimalSource == null && patch.FloraAsset == null)) return;
            var go = new GameObject();
            go.Components.AddComponent(floraHighlight = new FloraUnderlineComponent(patch.SpecialAsset));
            // The object is initialized straight into the environment, not added as a child. The
            // helper keeps only the component, which it later fades out.
            go.Initialize(environment);
        }

        private void PossiblyRemoveAssetHighlight()
        {
            if (floraHighlight != null)
            {
                floraHighlight.FadeOut();
                floraHighlight = null;
            }
        }

        private void PossiblyAddCivHighlight(Patch patch)
        {
            if (patch == null || !patch.IsCityCenter) return;
            // An existing underline for the same owner is kept rather than recreated.
            if (civHighlight == null || civHighlight.Model != patch.Owner)
            {
                var go = new GameObject();
                go.Components.AddComponent(civHighlight = new CivUnderlineComponent(patch.Owner));
                go.Initialize(environment);
            }
        }

        private void ListenToPatch(Patch patch)
        {
            patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;

            civ = patch.Owner;
            if (civ != null)
                civ.PropertyChanged[CivilizationProperties.Reach] += OnReachChanged;
            patch.PropertyChanged[PatchProperties.SpecialAsset] += OnSpecialAssetChanged;
        }

        private void OnSpecialAssetChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            // The remove calls run before the add calls, so a stale underline fades before its
            // replacement is created.
            PossiblyRemoveCivHighlight(SelectedPatch);
            PossiblyRemoveAssetHighlight();
            PossiblyAddAssetHighlight(SelectedPatch);
            PossiblyAddCivHighlight(SelectedPatch);
        }

        private void PossiblyRemoveCivHighlight(Patch patch)
        {
            // Fades the civ underline when there is no patch, when the patch is not a city center,
            // or when its owner differs from the underlined civilization.
            if (civHighlight != null && (patch == null || !patch.IsCityCenter || patch.Owner != civHighlight.Model))
            {
                civHighlight.FadeOut();
                civHighlight = null;
            }
        }

        private void UnsubscribeFromPatch()
        {
            SelectedPatch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
            if (civ != null)
                civ.PropertyChanged[CivilizationProperties.Reach] -= OnReachChanged;
            civ = null;
            SelectedPatch.PropertyChanged[PatchProperties.SpecialAsset] -= OnSpecialAssetChanged;
        }

        private void OnReachChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            ApplyNewHighlight(SelectedPatch);
        }

        private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            if (civ != null)
                civ.PropertyChanged[CivilizationProperties.Reach] -= OnReachChanged;

            // The Reach subscription moves from the previous owner to the new one before the
            // highlight is recomputed.
            civ = SelectedPatch.Owner;

            if (civ != null)
                civ.PropertyChanged[CivilizationProperties.Reach] += OnReachChanged;
            ApplyNewHighlight(SelectedPatch);
            // Because the owner now differs, the previous civilization's underline fades and the
            // add below creates one for the new owner.
            PossiblyRemoveCivHighlight(SelectedPatch);
            PossiblyAddCivHighlight(SelectedPatch);
        }

        private Dictionary<Patch, PatchHighlightFlag> CalculatePatchHighlight(Patch patch)
        {
            if (patch == null) // Clearing all flags
                return new Dictionary<Patch, PatchHighlightFlag>();

            if (patch.IsCityCenter)
            {
                // City center (multiple patches)
                return patch.Owner.CityCenter.ToDictionary(p => p, p => PatchHighlightFlag.Selected);
            }
            // Regular patch
            return new Dictionary<Patch, PatchHighlightFlag>{{patch, PatchHighlightFlag.Selected}};
        }

        private void GetDifference(
            Dictionary<Patch, PatchHighlightFlag> newReach,
            Dictionary<Patch, PatchHighlightFlag> oldReach,
            ref Dictionary<Patch, PatchHighlightFlag> remove,
            ref Dictionary<Patch, PatchHighlightFlag> add)
        {
            foreach (var intersectPatch in newReach.Keys.Intersect(oldReach.Keys))
            {
                var newFlags = newReach[intersectPatch];
                var oldFlags = oldReach[intersectPatch];
                // Worked example: old flags 011 and new flags 110 give remove 001 and add 100,
                // while the shared bit 010 is left untouched.
                var removeFlags = oldFlags & ~newFlags;
                if (removeFlags != 0)
                    remove.Add(intersectPatch, removeFlags);
                var addFlags = newFlags & ~oldFlags;
                if (addFlags != 0)
                    add.Add(intersectPatch, addFlags);
            }

            // Patches that appear only in the old map lose all their flags, and patches only in
            // the new map gain all of theirs.
            foreach (var key in oldReach.Keys.Except(newReach.Keys))
                remove.Add(key, oldReach[key]);
            foreach (var key in newReach.Keys.Except(oldReach.Keys))
                add.Add(key, newReach[key]);
        }

        private void ApplyNewHighlight(Patch patch)
        {
            var newReach = CalculatePatchHighlight(patch);

            var add = new Dictionary<Patch, PatchHighlightFlag>();
            var remove = new Dictionary<Patch, PatchHighlightFlag>();

            // Each patch appears at most once in add and once in remove, because the three loops
            // cover disjoint key sets, so Dictionary.Add cannot throw on duplicates.
            GetDifference(newReach, currentHighlightRange, ref remove, ref add);

            // Now we don't remove(set the flag to false) from all patches,
            // but we can add flags to white patches (from UI)
            //  so lets just remove what is not needed any more.
            foreach (var toRemove in remove)
            {
                // Flags are cleared before new ones are set. A patch present in both maps carries
                // disjoint bits in remove and add, so the order does not undo a flag.
                highlightManager.SetPatchFlag(toRemove.Key, toRemove.Value, false);
            }
            foreach (var toAdd in add)
            {
                highlightManager.SetPatchFlag(toAdd.Key, toAdd.Value, true);
            }
            // The new map replaces the baseline wholesale, since it now describes exactly what
            // this helper has set.
            currentHighlightRange = newReach;
        }
    }
}
