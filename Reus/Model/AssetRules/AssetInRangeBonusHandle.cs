/*
 * Tracks the matching special nature assets on the patches in a rule's range and applies the
 * rule's bonus for them. It listens for range changes, for assets added to in-range slots and for
 * matching assets being removed. Each time, it passes old and new sets of special assets to
 * VerifyCollection, and the counting base decides which boosts to add or remove. Each boost goes,
 * per BoostReceiver, to the handle patch's challenge or special asset, to the matching asset, or
 * to that asset's patch. Destroy drops the slot and range subscriptions and reconciles against an
 * empty set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Extensions;

namespace Reus.Model.AssetRules
{
    public class AssetInRangeBonusHandle : CountingBonusHandle<NatureAsset>, IAssetRuleHandle
    {
        private readonly AssetInRangeBoostReceiver assetInRangeBoostMode;
        private readonly IRangeProviderHandle range;
        /// <summary>
        /// Last range snapshot; it is diffed against the new range when the range changes.
        /// </summary>
        private Patch[] currentRange;

        public AssetInRangeBonusHandle(AssetInRangeBonusProvider rule, Patch patch, IRangeProvider rangeProvider)
            : base(rule, patch)
        {
            assetInRangeBoostMode = rule.BoostReceiver;
            Rule = rule;
            range = rangeProvider.CreateHandle(patch);
            currentRange = range.GetRange();
            CountMatchingObjects();

            range.RangeChanged += OnRangeChanged;
            foreach (var p in currentRange)
            {
                p.Slots.AssetAdded += OnAssetAdded;
            }
            foreach (var a in GetMatchingAssets(currentRange).Where(a => a != patch.SpecialAsset))
            {
                a.Removed += OnMatchingAssetRemoved;
            }
            InitializeMatchingObjects();
        }

        protected override bool AddBoost(NatureAsset asset)
        {
            // The bonus is applied only when the base accepts the boost.
            if (base.AddBoost(asset))
            {
                AddBoost(asset.Patch);
                return true;
            }
            return false;
        }

        protected override bool RemoveBoost(NatureAsset asset)
        {
            if (base.RemoveBoost(asset))
            {
                RemoveBoost(asset.Patch, asset);
                return true;
            }
            return false;
        }

        protected void AddBoost(Patch addPatch)
        {
            switch (assetInRangeBoostMode)
            {
                case AssetInRangeBoostReceiver.Source:
                    // Source mode boosts the handle's own patch: its challenge if it has one,
                    // otherwise its special asset.
                    if (patch.HasChallenge)
                    {
                        bonus.AddTo(patch.Challenge);
                        providedBonuses.AddBonusSet(bonus, patch.Challenge);
                    }
                    else
                    {
                        bonus.AddTo(patch.SpecialAsset);
                        providedBonuses.AddBonusSet(bonus, patch.SpecialAsset);
                    }
                    break;
                case AssetInRangeBoostReceiver.MatchingAsset:
                    // MatchingAsset mode boosts the special asset currently on the matching
                    // asset's patch.
                    bonus.AddTo(addPatch.SpecialAsset);
                    providedBonuses.AddBonusSet(bonus, addPatch.SpecialAsset);
                    break;
                case AssetInRangeBoostReceiver.MatchingAssetPatch:
                    bonus.AddTo(addPatch);
                    providedBonuses.AddBonusSet(bonus, addPatch);
                    break;
                default:
                    // Thrown for any BoostReceiver value outside the three handled modes.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected void RemoveBoost(Patch addPatch, NatureAsset specialAsset)
        {
            switch (assetInRangeBoostMode)
            {
                case AssetInRangeBoostReceiver.Source:
                    if (patch.HasChallenge)
                    {
                        bonus.RemoveFrom(patch.Challenge);
                        providedBonuses.RemoveBonusSet(bonus, patch.Challenge);
                    }
                    else
                    {
                        bonus.RemoveFrom(patch.SpecialAsset);
                        providedBonuses.RemoveBonusSet(bonus, patch.SpecialAsset);
                    }
                    break;
                case AssetInRangeBoostReceiver.MatchingAsset:
                    // Removal targets the asset passed in rather than looking up its patch's
                    // special asset again.
                    bonus.RemoveFrom(specialAsset);
                    providedBonuses.RemoveBonusSet(bonus, specialAsset);
                    break;
                case AssetInRangeBoostReceiver.MatchingAssetPatch:
                    bonus.RemoveFrom(addPatch);
                    providedBonuses.RemoveBonusSet(bonus, addPatch);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected void OnRangeChanged(object sender, EventArgs eventArgs)
        {
            var oldMatches = currentRange;
            currentRange = range.GetRange();

            // Only patches that left or entered the range change subscriptions; going from {A,B}
            // to {B,C} unsubscribes A and subscribes C.
            foreach (var p in oldMatches.Except(currentRange))
            {
                p.Slots.AssetAdded -= OnAssetAdded;
            }
            foreach (var p in currentRange.Except(oldMatches))
            {
                p.Slots.AssetAdded += OnAssetAdded;
            }

            var oldSpecials = oldMatches.Select(p => p.SpecialAsset).NotNull().ToArray();
            var newSpecials = currentRange.Select(p => p.SpecialAsset).NotNull().ToArray();
            VerifyCollection(oldSpecials, newSpecials);
        }

        private void OnAssetAdded(object sender, AssetAddedEventArgs e)
        {
            var asset = e.Asset as NatureAsset;
            // Ignored: non-nature assets, assets that are not their patch's special asset, this
            // handle's own patch's special asset, and assets the matcher rejects.
            if (asset == null || asset != asset.Patch.SpecialAsset || asset == patch.SpecialAsset || !matcher(asset)) return;

            var specials = currentRange.Select(p => p.SpecialAsset).NotNull().ToArray();
            // The old set is the current specials without the new asset, so that asset is the only
            // difference between old and new.
            VerifyCollection(specials.Where(a => a != asset), specials);
        }

        private void OnMatchingAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            // The sender is the removed asset itself.
            var asset = (NatureAsset)sender;

            var specials = currentRange.Select(p => p.SpecialAsset).NotNull().ToArray();
            // Here the old set has the removed asset appended, so it is the only difference from
            // the current specials.
            VerifyCollection(specials.Concat(new[] { asset }), specials);
        }

        public IEnumerable<NatureAsset> GetMatchingAssets(IEnumerable<Patch> patches)
        {
            return patches.Select(GetMatchingAsset).NotNull();
        }

        public NatureAsset GetMatchingAsset(Patch p)
        {
            // Null for patches with no special asset or with one the matcher rejects.
            return p.HasSpecialAsset && matcher(p.SpecialAsset) ? p.SpecialAsset : null;
        }

        public bool HasMatchingAsset(Patch p)
        {
            return p.HasSpecialAsset && matcher(p.SpecialAsset);
        }

        public IAssetRuleProvider Rule { get; private set; }

        public virtual void Destroy()
        {
            range.RangeChanged -= OnRangeChanged;

            foreach (var p in currentRange)
            {
                p.Slots.AssetAdded -= OnAssetAdded;
            }

            // Passing an empty new set makes every current special asset part of the difference
            // from old to new.
            var oldSpecials = currentRange.Select(p => p.SpecialAsset).NotNull();
            var newSpecials = new NatureAsset[0];
            VerifyCollection(oldSpecials, newSpecials);
            // After teardown, boostCount must be 0 or 1; otherwise an exception is thrown.
            if (boostCount != 0 && boostCount != 1)
            {
                throw new Exception("Oops something went wrong...");
            }
        }

        protected override IEnumerable<NatureAsset> GetMatchingObjects()
        {
            return GetMatchingAssets(currentRange);
        }

        protected override void OnItemAdded(NatureAsset newItem)
        {
            base.OnItemAdded(newItem);
            // Every asset entering the counted set is watched for removal, and it is unwatched
            // when it leaves.
            newItem.Removed += OnMatchingAssetRemoved;
        }

        protected override void OnItemRemoved(NatureAsset oldItem)
        {
            base.OnItemRemoved(oldItem);
            oldItem.Removed -= OnMatchingAssetRemoved;
        }
    }
}
