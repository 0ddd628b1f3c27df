/*
 * Decides where flora can grow on a planet's patches and places it there. The constructor records
 * each patch's current flora asset and subscribes to that patch's change event, so FloraAssets
 * stays a live list of every non-null flora asset on the surface. AssetMeetsRequirements combines
 * three kinds of check into a list of failure reasons: free slots filtered by MaskSlots,
 * per-patch-type quotas from CheckReservations, and each requirement of the definition.
 * SpawnFloraAsset then either puts a new asset into a randomly chosen masked free slot or swaps it
 * in for an existing asset on the same patch.
 */
using QuaviBex;
using QuaviBex.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Reus.Model.Aspects;
using Reus.Model.Requirements;
using Reus.Settings.Model;

namespace Reus.Model.Flora
{
    public class FloraLogic
    {
        public FloraAssetDefinitionDatabase Assets { get; private set; }

        /// <summary>
        /// Excluded from XNA content serialization; the constructor rebuilds it from the surface
        /// and OnPatchChanged keeps it in step.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore] 
        public ObservableCollection<FloraAsset> FloraAssets { get; private set; }

        private readonly Planet planet;
        /// <summary>
        /// Holds, per patch index, the flora asset last seen on that patch. OnPatchChanged needs it
        /// because the patch itself reports only its new asset. It is sized to Surface.Count, so
        /// patch indices must lie in 0..Count-1.
        /// </summary>
        private readonly FloraAsset[] patchSourcesAsset;
        /// <summary>
        /// Shared by slot shuffling and the displacement of newly placed assets.
        /// </summary>
        private readonly Random rnd = new Random();

        public FloraLogic(Planet planet)
        {
            this.planet = planet;
            Assets = ModelSettings.Instance.FloraDefinitions;
            FloraAssets = new ObservableCollection<FloraAsset>(planet.Surface.Select(s => s.FloraAsset).NotNull());
            patchSourcesAsset = new FloraAsset[planet.Surface.Count];
            foreach(var patch in planet.Surface)
            { 
                patchSourcesAsset[patch.Index] = patch.FloraAsset;
                // Only FloraAsset changes are subscribed, and no handler is detached in this
                // class.
                patch.PropertyChanged[PatchProperties.FloraAsset] += OnPatchChanged; 
            }
        }

        private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            Patch patch = (Patch)sender;
            // Removal uses the cached asset, not patch.FloraAsset, which already holds the new
            // value. E.g. a patch going from asset A to null removes A, adds nothing and caches
            // null.
            FloraAsset oldAsset = patchSourcesAsset[patch.Index];
            if (oldAsset != null)
            {
                FloraAssets.Remove(oldAsset);
            }
            FloraAsset newAsset = patch.FloraAsset;
            if (newAsset != null)
            {
                FloraAssets.Add(newAsset);
            }
            patchSourcesAsset[patch.Index] = newAsset;
        }
        
        public bool AssetMeetsRequirements(FloraAssetDefinition asset, Patch patch, bool stayAliveCheck, bool checkSlots = true, Asset existingInstance = null)
        {
            FailureReason[] reasons;
            return this.AssetMeetsRequirements(out reasons, asset, patch, stayAliveCheck, checkSlots, existingInstance);
        }

        /// <summary>
        /// Every check runs even after one fails, so callers get all the reasons; the result is
        /// true only when no reason was collected.
        /// </summary>
        public bool AssetMeetsRequirements(out FailureReason[] failureReasons, FloraAssetDefinition asset, Patch patch, bool stayAliveCheck, bool checkSlots = true, Asset existingInstance = null)
        {
            var list = new List<FailureReason>();
            if (checkSlots)
            {
                IEnumerable<AssetSlot> slots = patch.Slots.GetFreeSlots();
                if (existingInstance != null)
                {
                    // The instance being replaced frees its own slot, so that slot is added back
                    // to the candidates.
                    slots = slots.Concat(new[] { existingInstance.Slot });
                }
                if (!MaskSlots(patch, slots, asset).Any())
                {
                    list.Add(FailureReason.NotEnoughRoom);
                }
            }
            // The slot check and this one both report NotEnoughRoom; Distinct below collapses the
            // duplicate in failureReasons.
            if (!CheckReservations(asset, patch, existingInstance))
            {
                list.Add(FailureReason.NotEnoughRoom);
            }

            foreach(var requirement in asset.Requirements)
            {
                FailureReason reason = requirement.CheckGrowthRequirements(asset, planet, patch, existingInstance);
                if (reason != FailureReason.None)
                {
                    list.Add(reason);
                }
            }

            failureReasons = list.Distinct().ToArray();
            return !list.Any();
        }
        
        /// <summary>
        /// Capacity for non-special flora per patch type, compared against in IsPatchFullWithFlora;
        /// unlisted types get 1.
        /// </summary>
        public int GetTotalSlots(Patch patch) 
        {
            switch (patch.Type)
            {
                case PatchType.Mountain:
                    return 4;
                case PatchType.Grass:
                    return 2;
                case PatchType.Forest:
                    return 6;
                case PatchType.Swamp:
                    return 2;
                case PatchType.Desert:
                    return 6;
                default:
                    return 1;
            }
        }

        public IEnumerable<AssetSlot> MaskSlots(Patch patch, IEnumerable<AssetSlot> slots, FloraAssetDefinition definition)
        {
            // While any flora named "VUUR" is on the patch, only another "VUUR" definition gets
            // slots.
            if (patch.Slots.Flora.Any(asset => asset.Definition.Name == "VUUR") && definition.Name != "VUUR")
            {
                return Enumerable.Empty<AssetSlot>();
            }

            // Special definitions never go on a city center or challenge patch and otherwise use
            // only special slots; ordinary definitions are kept off special slots below.
            if (definition.IsSpecial)
            {
                if (patch.IsCityCenter || patch.HasChallenge)
                {
                    return new AssetSlot[]{};
                }
                return slots.Where(s => s.IsSpecial);
            }

            slots = slots.Where(slot => !slot.IsSpecial);

            switch (patch.Type)
            {
                case PatchType.Forest:
                    return MaskForrestSlots(patch, slots, definition);
                default:
                    return slots;
            }
        }

        /// <summary>
        /// Filters forest rows. A tree aimed at slot 0 or 1 (Index / 2 == 0) is refused if another
        /// slot in its row already holds a tree. A non-tree is refused when its row has occupants
        /// and none of the flora among them is a tree, so it only joins empty rows or rows with a
        /// tree. Trees aimed at other slots pass unfiltered.
        /// </summary>
        private IEnumerable<AssetSlot> MaskForrestSlots(Patch patch, IEnumerable<AssetSlot> slots, FloraAssetDefinition definition)
        {
            foreach (var slot in slots)
            {
                if (definition.FloraType == FloraAssetType.Tree && slot.Index / 2 == 0)
                {
                    AssetSlot[] otherSlots = slot.OthersInRow;
                    if (otherSlots.Select(s => patch.Slots[s]).OfType<FloraAsset>().Any(f => f.Definition.FloraType == FloraAssetType.Tree))
                    {
                        continue;
                    }
                }
                else if(definition.FloraType != FloraAssetType.Tree)
                {
                    AssetSlot[] otherSlots = slot.OthersInRow;
                    if (otherSlots.Any(s => patch.Slots[s] != null))
                    {
                        if(otherSlots.Select(s => patch.Slots[s]).OfType<FloraAsset>().All(f => f.Definition.FloraType != FloraAssetType.Tree))
                        {
                            continue;
                        }
                    }
                }
                yield return slot;
            }
        }

        /// <summary>
        /// Ignores existingInstance, so a replacement is judged as if its predecessor were gone. A
        /// special definition only needs no other special asset on the patch. An ordinary one may
        /// not take over a special slot or enter a full patch, and then faces per-type caps.
        /// </summary>
        public bool CheckReservations(FloraAssetDefinition definition, Patch patch, Asset existingInstance) 
        {
            FloraAssetDefinition[] afs = patch.Slots.Flora.Where(a => a != existingInstance).Select(a => a.Definition).ToArray();

            if (!definition.IsSpecial && existingInstance != null && existingInstance.Slot.IsSpecial)
            {
                return false;
            }

            if (!definition.IsSpecial && IsPatchFullWithFlora(patch, existingInstance))
            {
                return false;
            }

            if (definition.IsSpecial && patch.HasSpecialAsset && patch.SpecialAsset != existingInstance)
            {
                return false;
            }

            if (definition.IsSpecial)
            {
                return true;
            }

            // Caps count the non-special flora already present. Tree caps are Forest 4, Desert 3,
            // Grass 3 and Swamp/Mountain 2; bush caps are Forest 2, Desert 3, Grass 2 and
            // Swamp/Mountain 2. Other flora types are refused on these patch types, while other
            // patch types accept everything. E.g. a Forest with 4 trees refuses a tree; with 1
            // bush it still accepts a bush.
            switch(patch.Type)
            {
                case PatchType.Forest:
                    if(definition.FloraType != FloraAssetType.Tree || afs.Count(a => a.FloraType == FloraAssetType.Tree && !a.IsSpecial) >= 4)
                    {
                        if (definition.FloraType == FloraAssetType.Bush)
                        {
                            return afs.Count(a => a.FloraType == FloraAssetType.Bush && !a.IsSpecial) < 2;
                        }
                        return false;
                    }
                    return true;
                case PatchType.Desert:
                    if (definition.FloraType != FloraAssetType.Tree || afs.Count(a => a.FloraType == FloraAssetType.Tree && !a.IsSpecial) >= 3)
                    {
                        if (definition.FloraType == FloraAssetType.Bush)
                        {
                            return afs.Count(a => a.FloraType == FloraAssetType.Bush && !a.IsSpecial) < 3;
                        }
                        return false;
                    }
                    return true;
                case PatchType.Swamp:
                case PatchType.Mountain:
                    if (definition.FloraType != FloraAssetType.Tree || afs.Count(a => a.FloraType == FloraAssetType.Tree && !a.IsSpecial) >= 2)
                    {
                        if (definition.FloraType == FloraAssetType.Bush)
                        {
                            return afs.Count(a => a.FloraType == FloraAssetType.Bush && !a.IsSpecial) < 2;
                        }
                        return false;
                    }
                    return true;
                case PatchType.Grass:
                    if (definition.FloraType != FloraAssetType.Tree || afs.Count(a => a.FloraType == FloraAssetType.Tree && !a.IsSpecial) >= 3)
                    {
                        if (definition.FloraType == FloraAssetType.Bush)
                        {
                            return afs.Count(a => a.FloraType == FloraAssetType.Bush && !a.IsSpecial) < 2;
                        }
                        return false;
                    }
                    return true;
            }
            return true;
        }

        private bool IsPatchFullWithFlora(Patch patch, Asset existingInstance)
        {
            // Special flora and the instance being replaced don't count; e.g. a Grass patch with
            // two ordinary flora is full (2 >= 2).
            return patch.Slots.Flora.Count(asset => (asset != existingInstance) && !asset.Definition.IsSpecial)
                                    >= GetTotalSlots(patch);
        }

        public FloraAsset SpawnFloraAsset(FloraAssetDefinition assetDef, Patch patch, ScalableAssetStatWrapper levelBonusses,
            Asset replacement = null, IAspectHandleProvider[] aspects = null, bool isEvolution = false)
        {
            FloraAsset asset;
            if (replacement == null)
            {
                // First throws when masking leaves no free slot. AssetMeetsRequirements with
                // checkSlots applies the same masking to the free slots, so it flags that case
                // beforehand.
                AssetSlot slot = MaskSlots(patch, patch.Slots.GetFreeSlots(), assetDef).Shuffle(rnd).First();

                asset = new FloraAsset(assetDef, levelBonusses, aspects, isEvolution)
                        {
                            HorizontalDisplacement = rnd.NextSingle(),
                            VerticalDisplacement = rnd.NextSingle()
                        };

                patch.Slots[slot] = asset;
            }
            else
            {
                // The replaced asset must already sit on the target patch; otherwise an
                // ArgumentException is thrown before any asset is created.
                if (replacement.Patch != patch)
                {
                    throw new ArgumentException("The asset to replace is not on the same patch as the patch specified.");
                }
                asset = new FloraAsset(assetDef, levelBonusses, aspects, isEvolution);
                replacement.ReplaceWith(asset);
            }
            return asset;
        }

        public void AddGeneToPatch(IAspectHandleProvider provider)
        {
        }
    }
}
