/*
 * Gives a plant aspect stat bonuses on a flora asset that switch between two serialised sets,
 * depending on whether one watched value lies inside an inclusive Low to High range. CreateHandle
 * builds a handle for a placed aspect. The handle reads the chosen value from the patch, the flora
 * asset or the patch's owning civilization, and subscribes to that value's change event. It maps
 * the value to boost level 2 when the value is inside the range, or level 1 when it is outside or
 * there is no owner. On each level change the handle takes its earlier modifiers off the asset's
 * eight value chains and adds eight new additive modifiers from the matching set. Ownership
 * changes move the civilization subscription to the new owner, and Destroy removes all modifiers
 * and subscriptions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Civilizations;

namespace Reus.Model.Aspects.Plants {
    internal class StatDependingAspect : PatchAspect, IPlantAspectHandleProvider {
        /// <summary>
        /// These defaults make the range unbounded, so every non-NaN value gives level 2 unless
        /// content sets Low or High; only the NaN used for a missing owner falls outside.
        /// </summary>
        public StatDependingAspect() {
            Low = float.NegativeInfinity;
            High = float.PositiveInfinity;
            Priority = ValueChainModifierPriority.Aspect;
        }

        #region serialised

        /// <summary>
        /// Selects which value the handle watches; a StatType without a case in CheckValues makes
        /// handle construction throw ArgumentOutOfRangeException.
        /// </summary>
        [ContentSerializer(Optional = true)] public StatType Stat { get; private set; }
        /// <summary>
        /// Low and High are inclusive bounds compared in CalculateBoostLevel; when content leaves
        /// them out they keep the infinities set by the constructor.
        /// </summary>
        [ContentSerializer(Optional = true)] public float Low { get; private set; }
        [ContentSerializer(Optional = true)] public float High { get; private set; }
        /// <summary>
        /// Passed to every modifier the handle creates, at either level.
        /// </summary>
        [ContentSerializer(Optional = true)] public ValueChainModifierPriority Priority { get; set; }


        /// <summary>
        /// Amounts added to the asset's chains at level 1, while the watched value is outside Low
        /// to High or missing.
        /// </summary>
        [ContentSerializer(Optional = true)] public float Abundance { get; set; }
        [ContentSerializer(Optional = true)] public float Valuables { get; set; }
        [ContentSerializer(Optional = true)] public float Mechanics { get; set; }
        [ContentSerializer(Optional = true)] public int ApathyRR { get; set; }
        [ContentSerializer(Optional = true)] public int GreedRR { get; set; }
        [ContentSerializer(Optional = true)] public int ToxicityRR { get; set; }
        [ContentSerializer(Optional = true)] public float Flora { get; set; }
        [ContentSerializer(Optional = true)] public int FloraRange { get; set; }


        /// <summary>
        /// Amounts added at level 2, while the watched value is inside Low to High; they replace
        /// the level 1 amounts rather than adding to them.
        /// </summary>
        [ContentSerializer(Optional = true)] public float AbundanceBonus1 { get; set; }
        [ContentSerializer(Optional = true)] public float ValuablesBonus1 { get; set; }
        [ContentSerializer(Optional = true)] public float MechanicsBonus1 { get; set; }
        [ContentSerializer(Optional = true)] public int ApathyRR1 { get; set; }
        [ContentSerializer(Optional = true)] public int GreedRR1 { get; set; }
        [ContentSerializer(Optional = true)] public int ToxicityRR1 { get; set; }
        [ContentSerializer(Optional = true)] public float FloraBonus1 { get; set; }
        [ContentSerializer(Optional = true)] public int FloraRange1 { get; set; }

        #endregion

        /// <summary>
        /// The aspect's asset is cast to FloraAsset, so any other asset type makes this cast throw
        /// InvalidCastException.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet) {
            return new StatDependingAspectHandle(this, aspect.Patch, (FloraAsset)aspect.Asset);
        }

        /// <summary>
        /// Holds, for one placement, the watched-value subscription, the current boost level and
        /// the exact modifier instances it added, so that it can remove them later.
        /// </summary>
        private class StatDependingAspectHandle : IAspectHandle {
            /// <summary>
            /// Stops CheckValues from subscribing again on every run; it is set after the first run
            /// and cleared only by UnregisterListeners.
            /// </summary>
            private bool hasHandlers;

            private readonly FloraAsset asset;
            private readonly StatDependingAspect aspect;
            /// <summary>
            /// The owner is captured at construction and read again from patch.Owner on each
            /// ownership change; when the patch loses its owner the last one is kept. Civilization
            /// stats are read from and subscribed on this civilization.
            /// </summary>
            private Civilization owner;
            private readonly Patch patch;
            /// <summary>
            /// Stays 0 until the first CheckValues, then is 1 or 2; starting at 0 lets the first
            /// InvalidateBoosts skip removal.
            /// </summary>
            private int boostLevel;
            /// <summary>
            /// Modifiers added at level 1; null whenever that level is not applied.
            /// </summary>
            private AdditiveValueChainModifier abundanceModifier;
            private AdditiveValueChainModifier apathyRRModifier;
            private AdditiveValueChainModifier floraModifier;
            private AdditiveValueChainModifier floraRangeModifier;
            private AdditiveValueChainModifier greedRRModifier;
            private AdditiveValueChainModifier mechanicsModifier;
            private AdditiveValueChainModifier toxicityRRModifier;
            private AdditiveValueChainModifier valuablesModifier;
            /// <summary>
            /// Modifiers added at level 2; null whenever that level is not applied.
            /// </summary>
            private AdditiveValueChainModifier abundanceModifier0;
            private AdditiveValueChainModifier apathyRRModifier0;
            private AdditiveValueChainModifier floraModifier0;
            private AdditiveValueChainModifier floraRangeModifier0;
            private AdditiveValueChainModifier greedRRModifier0;
            private AdditiveValueChainModifier mechanicsModifier0;
            private AdditiveValueChainModifier toxicityRRModifier0;
            private AdditiveValueChainModifier valuablesModifier0;

            private int BoostLevel {
                get { return boostLevel; }
                set {
                    // Returning on an equal level means stat changes that stay in the same band do
                    // not rebuild the eight modifiers.
                    if (boostLevel == value) {
                        return;
                    }

                    // Runs before the field is updated, so InvalidateBoosts still receives the old
                    // level.
                    InvalidateBoosts(boostLevel, value);
                    boostLevel = value;
                }
            }

            public StatDependingAspectHandle(StatDependingAspect aspect, Patch patch, FloraAsset asset) {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                // The owner is read before CheckValues because the civilization stat cases read
                // it. Without an owner those cases count as out of range until one arrives.
                this.owner = patch.Owner;

                // The first run both subscribes to the watched value and applies the initial
                // modifiers, going from level 0 to 1 or 2.
                CheckValues();

                // This subscription lasts for the handle's whole life and is removed only in
                // Destroy, unlike the watched-value subscription that UnregisterListeners resets.
                this.patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
            }

            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
                // Must run before owner is replaced, because the civilization cases remove the
                // handler from whatever the owner field holds at that moment.
                UnregisterListeners();
                this.owner = patch.Owner ?? this.owner;
                // hasHandlers is now false, so this run subscribes again, on the new owner for
                // civilization stats.
                CheckValues();
                // Removes and re-adds the current level's modifiers even when CheckValues left the
                // level unchanged, since the BoostLevel setter ignores equal values.
                InvalidateBoosts(BoostLevel, BoostLevel);
            }

            /// <summary>
            /// Undoes the constructor: it takes this handle's modifiers off the asset, then drops
            /// the watched-value subscription and finally the owner subscription.
            /// </summary>
            public void Destroy() {
                RemoveBoosts(BoostLevel);
                UnregisterListeners();
                this.patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
            }

            /// <summary>
            /// Reads the watched value, subscribes to its change event on the first run after
            /// construction or after UnregisterListeners, and sets BoostLevel from it; all three
            /// change handlers call back into this method.
            /// </summary>
            private void CheckValues() {
                float value;

                switch (aspect.Stat) {
                    case StatType.Abundance: {
                        value = patch.Abundance;
                        if (!hasHandlers) {
                            patch.PropertyChanged[PatchProperties.Abundance] += OnPatchChanged;
                        }

                        break;
                    }
                    case StatType.Valuables: {
                        value = patch.Valuables;
                        if (!hasHandlers) {
                            patch.PropertyChanged[PatchProperties.Valuables] += OnPatchChanged;
                        }

                        break;
                    }
                    case StatType.Mechanics: {
                        value = patch.Mechanics;
                        if (!hasHandlers) {
                            patch.PropertyChanged[PatchProperties.Mechanics] += OnPatchChanged;
                        }

                        break;
                    }
                    case StatType.Flora: {
                        value = patch.Flora;
                        if (!hasHandlers) {
                            patch.PropertyChanged[PatchProperties.Flora] += OnPatchChanged;
                        }

                        break;
                    }
                    case StatType.Danger: {
                        value = patch.Danger;
                        if (!hasHandlers) {
                            patch.PropertyChanged[PatchProperties.Danger] += OnPatchChanged;
                        }

                        break;
                    }
                    // asset.Flora is also one of the chains that InvalidateBoosts adds this
                    // handle's modifiers to.
                    case StatType.AssetFlora: {
                        value = asset.Flora;
                        if (!hasHandlers) {
                            asset.Flora.PropertyChanged += OnAssetChanged;
                        }

                        break;
                    }
                    case StatType.AssetFloraRange: {
                        value = asset.FloraRange;
                        if (!hasHandlers) {
                            asset.FloraRange.PropertyChanged += OnAssetChanged;
                        }

                        break;
                    }
                    case StatType.Population: {
                        // NaN marks a missing owner: it fails both comparisons in
                        // CalculateBoostLevel and so gives level 1, and no handler is attached
                        // until OnOwnerChanged supplies an owner.
                        value = owner != null ? owner.Population : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Population] += OnCivChanged;
                        }

                        break;
                    }
                    case StatType.Wealth: {
                        value = owner != null ? owner.Wealth : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Wealth] += OnCivChanged;
                        }

                        break;
                    }
                    case StatType.Technology: {
                        value = owner != null ? owner.Technology : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Technology] += OnCivChanged;
                        }

                        break;
                    }
                    case StatType.Apathy: {
                        value = owner != null ? owner.Apathy : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Apathy] += OnCivChanged;
                        }

                        break;
                    }
                    case StatType.Greed: {
                        value = owner != null ? owner.Greed : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Greed] += OnCivChanged;
                        }

                        break;
                    }
                    case StatType.Toxicity: {
                        value = owner != null ? owner.Toxicity : float.NaN;
                        if (!hasHandlers && owner != null) {
                            owner.PropertyChanged[CivilizationProperties.Toxicity] += OnCivChanged;
                        }

                        break;
                    }
                    default:
                        // Throws for a StatType that has no case here; UnregisterListeners has the
                        // same cases, and the two switches must be kept in step.
                        throw new ArgumentOutOfRangeException();
                }

                // Set even when a civilization case skipped subscribing for lack of an owner;
                // UnregisterListeners clears it again before the next owner is read.
                hasHandlers = true;

                // Goes through the setter, so the modifiers are rebuilt only when the level
                // actually changes.
                BoostLevel = CalculateBoostLevel(value);
            }

            /// <summary>
            /// Detaches the handler that CheckValues attached for the current Stat, and clears
            /// hasHandlers so that the next CheckValues subscribes again.
            /// </summary>
            private void UnregisterListeners() {
                switch (aspect.Stat) {
                    case StatType.Abundance: {
                        patch.PropertyChanged[PatchProperties.Abundance] -= OnPatchChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Valuables: {
                        patch.PropertyChanged[PatchProperties.Valuables] -= OnPatchChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Mechanics: {
                        patch.PropertyChanged[PatchProperties.Mechanics] -= OnPatchChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Flora: {
                        patch.PropertyChanged[PatchProperties.Flora] -= OnPatchChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Danger: {
                        patch.PropertyChanged[PatchProperties.Danger] -= OnPatchChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.AssetFlora: {
                        asset.Flora.PropertyChanged -= OnAssetChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.AssetFloraRange: {
                        asset.FloraRange.PropertyChanged -= OnAssetChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Population: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Population] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Wealth: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Wealth] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Technology: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Technology] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Apathy: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Apathy] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Greed: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Greed] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    case StatType.Toxicity: {
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Toxicity] -= OnCivChanged;
                        hasHandlers = false;
                        return;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            private void OnAssetChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                CheckValues();
            }

            private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
                CheckValues();
            }

            private void OnCivChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e) {
                CheckValues();
            }

            /// <summary>
            /// The range check is inclusive: with Low 10 and High 20, the values 10, 15 and 20 give
            /// 2, while 9.9, 21 or NaN give 1.
            /// </summary>
            private int CalculateBoostLevel(float valueToCheck) {
                if (valueToCheck >= aspect.Low && valueToCheck <= aspect.High) {
                    return 2;
                }

                return 1;
            }

            /// <summary>
            /// Rebuilds the modifiers for newLevel. Each of the eight chains is opened with
            /// BeginUpdate, the old modifiers are removed, the new ones are added, and each chain
            /// is closed with EndUpdate. A newLevel other than 1 or 2 only removes.
            /// </summary>
            private void InvalidateBoosts(int oldLevel, int newLevel) {
                asset.Flora.BeginUpdate();
                asset.FloraRange.BeginUpdate();
                asset.Abundance.BeginUpdate();
                asset.Valuables.BeginUpdate();
                asset.Mechanics.BeginUpdate();
                asset.ApathyRR.BeginUpdate();
                asset.GreedRR.BeginUpdate();
                asset.ToxicityRR.BeginUpdate();
                // Skipped on the first call, coming from level 0, when nothing has been added yet.
                if (oldLevel > 0) {
                    RemoveBoosts(oldLevel);
                }

                if (newLevel == 2) {
                    // Level 2 uses the Bonus1 and the other 1-suffixed amounts, and stores the
                    // modifiers in the fields ending in 0 so that RemoveBoosts can find them.
                    asset.Flora.Add(this.floraModifier0 = new AdditiveValueChainModifier(this.aspect.FloraBonus1, this.aspect.Priority));
                    asset.FloraRange.Add(this.floraRangeModifier0 = new AdditiveValueChainModifier(this.aspect.FloraRange1, this.aspect.Priority));
                    asset.Abundance.Add(this.abundanceModifier0 = new AdditiveValueChainModifier(this.aspect.AbundanceBonus1, this.aspect.Priority));
                    asset.Valuables.Add(this.valuablesModifier0 = new AdditiveValueChainModifier(this.aspect.ValuablesBonus1, this.aspect.Priority));
                    asset.Mechanics.Add(this.mechanicsModifier0 = new AdditiveValueChainModifier(this.aspect.MechanicsBonus1, this.aspect.Priority));
                    asset.ApathyRR.Add(this.apathyRRModifier0 = new AdditiveValueChainModifier(this.aspect.ApathyRR1, this.aspect.Priority));
                    asset.GreedRR.Add(this.greedRRModifier0 = new AdditiveValueChainModifier(this.aspect.GreedRR1, this.aspect.Priority));
                    asset.ToxicityRR.Add(this.toxicityRRModifier0 = new AdditiveValueChainModifier(this.aspect.ToxicityRR1, this.aspect.Priority));
                } else if (newLevel == 1) {
                    // Level 1 uses the base amounts and stores the modifiers in the fields without
                    // a suffix.
                    asset.Flora.Add(this.floraModifier = new AdditiveValueChainModifier(this.aspect.Flora, this.aspect.Priority));
                    asset.FloraRange.Add(this.floraRangeModifier = new AdditiveValueChainModifier(this.aspect.FloraRange, this.aspect.Priority));
                    asset.Abundance.Add(this.abundanceModifier = new AdditiveValueChainModifier(this.aspect.Abundance, this.aspect.Priority));
                    asset.Valuables.Add(this.valuablesModifier = new AdditiveValueChainModifier(this.aspect.Valuables, this.aspect.Priority));
                    asset.Mechanics.Add(this.mechanicsModifier = new AdditiveValueChainModifier(this.aspect.Mechanics, this.aspect.Priority));
                    asset.ApathyRR.Add(this.apathyRRModifier = new AdditiveValueChainModifier(this.aspect.ApathyRR, this.aspect.Priority));
                    asset.GreedRR.Add(this.greedRRModifier = new AdditiveValueChainModifier(this.aspect.GreedRR, this.aspect.Priority));
                    asset.ToxicityRR.Add(this.toxicityRRModifier = new AdditiveValueChainModifier(this.aspect.ToxicityRR, this.aspect.Priority));
                }

                // Every chain opened at the start gets its matching EndUpdate here.
                asset.FloraRange.EndUpdate();
                asset.Abundance.EndUpdate();
                asset.Valuables.EndUpdate();
                asset.Mechanics.EndUpdate();
                asset.ApathyRR.EndUpdate();
                asset.GreedRR.EndUpdate();
                asset.ToxicityRR.EndUpdate();
                asset.Flora.EndUpdate();
            }

            /// <summary>
            /// Works from the fields alone: it removes every non-null modifier of both sets, then
            /// nulls all sixteen fields, so calling it again, as Destroy does, removes nothing
            /// more.
            /// </summary>
            private void RemoveBoosts(int oldLevel) {
                if (floraModifier0 != null) asset.Flora.Remove(this.floraModifier0);
                if (floraRangeModifier0 != null) asset.FloraRange.Remove(this.floraRangeModifier0);
                if (abundanceModifier0 != null) asset.Abundance.Remove(this.abundanceModifier0);
                if (valuablesModifier0 != null) asset.Valuables.Remove(this.valuablesModifier0);
                if (mechanicsModifier0 != null) asset.Mechanics.Remove(this.mechanicsModifier0);
                if (apathyRRModifier0 != null) asset.ApathyRR.Remove(this.apathyRRModifier0);
                if (greedRRModifier0 != null) asset.GreedRR.Remove(this.greedRRModifier0);
                if (toxicityRRModifier0 != null) asset.ToxicityRR.Remove(this.toxicityRRModifier0);
                if (floraModifier != null) asset.Flora.Remove(this.floraModifier);
                if (floraRangeModifier != null) asset.FloraRange.Remove(this.floraRangeModifier);
                if (abundanceModifier != null) asset.Abundance.Remove(this.abundanceModifier);
                if (valuablesModifier != null) asset.Valuables.Remove(this.valuablesModifier);
                if (mechanicsModifier != null) asset.Mechanics.Remove(this.mechanicsModifier);
                if (apathyRRModifier != null) asset.ApathyRR.Remove(this.apathyRRModifier);
                if (greedRRModifier != null) asset.GreedRR.Remove(this.greedRRModifier);
                if (toxicityRRModifier != null) asset.ToxicityRR.Remove(this.toxicityRRModifier);
                this.floraModifier0 = null;
                this.floraRangeModifier0 = null;
                this.abundanceModifier0 = null;
                this.valuablesModifier0 = null;
                this.mechanicsModifier0 = null;
                this.apathyRRModifier0 = null;
                this.greedRRModifier0 = null;
                this.toxicityRRModifier0 = null;
                this.floraModifier = null;
                this.floraRangeModifier = null;
                this.abundanceModifier = null;
                this.valuablesModifier = null;
                this.mechanicsModifier = null;
                this.apathyRRModifier = null;
                this.greedRRModifier = null;
                this.toxicityRRModifier = null;
            }
        }
    }
}
