/*
 * Gives an animal asset a set of additive stat modifiers and a health change. It picks between a
 * base set and a bonus set by testing one configured statistic against the Low threshold.
 * StatDependingAspect holds the amounts loaded from content and creates one handle per aspect. The
 * handle applies the chosen set when it is built and subscribes to change events on the patch, its
 * owner civilization or the patch's special asset, depending on Stat. On each event it removes the
 * current set and adds the one the threshold now selects. The bonusApplied flag links each add to
 * its later removal.
 */
using System;
using Reus.Model.Aspects.Plants;
using Reus.Model.Aspects.Requirements;
using Reus.Model.Civilizations;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.Model.Aspects.Animals
{
    /// <summary>
    /// Holds configuration only. All per-patch state lives in the handle it creates, so one
    /// definition can serve many patches.
    /// </summary>
    class StatDependingAspect : IAnimalAspectHandleProvider
    {
        /// <summary>
        /// Live binding of one aspect definition to one patch and asset. It owns the modifiers it
        /// adds to the asset's value chains and must take them off again through RemoveAssetBoost
        /// or Destroy.
        /// </summary>
        private sealed class StatDependingAspectHandle : AnimalRangeAspectHandle
        {
            /// <summary>
            /// Definition whose amounts, Stat and Low drive every decision here. It is read each
            /// time the set is re-evaluated, not copied.
            /// </summary>
            private readonly StatDependingAspect aspect;
            private readonly NatureAsset asset;
            /// <summary>
            /// Owner captured once at construction. Later owner changes reach only UpdateRange;
            /// this field is not refreshed, and UnregisterListeners detaches from this captured
            /// civilization.
            /// </summary>
            private readonly Civilization owner;
            private readonly Patch patch;

            /// <summary>
            /// Modifiers currently added to the asset's chains, kept so that RemoveAssetBoost can
            /// remove exactly these instances. A field stays null when its amount was not positive.
            /// </summary>
            private AdditiveValueChainModifier abundanceModifierBonus;
            private AdditiveValueChainModifier mechanicsModifierBonus;
            private AdditiveValueChainModifier valuablesModifierBonus;
            private AdditiveValueChainModifier apathyRRModifierBonus;
            private AdditiveValueChainModifier dangerModifierBonus;
            /// <summary>
            /// RemoveAssetBoost removes and nulls whichever of these is non-null, in the same pass
            /// as the bonus fields.
            /// </summary>
            private AdditiveValueChainModifier dangerModifier;
            private AdditiveValueChainModifier abundanceModifier;
            private AdditiveValueChainModifier valuablesModifier;
            private AdditiveValueChainModifier apathyRRModifier;
            private AdditiveValueChainModifier mechanicsModifier;
            /// <summary>
            /// Records which set AddAssetBoost chose. RemoveAssetBoost needs it because the
            /// threshold test may give a different answer by the time removal runs.
            /// </summary>
            private bool bonusApplied;

            /// <summary>
            /// Construction order matters. Listeners are attached first, then the base range is
            /// invalidated, and finally the modifier set is applied, so the handle starts with one
            /// set in place.
            /// </summary>
            public StatDependingAspectHandle(StatDependingAspect aspect, Aspect superAspect, Patch patch, NatureAsset asset) : 
                base (superAspect, patch.Planet)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                owner = patch.Owner;

                RegisterListeners();
                InvalidateRange();
                AddAssetBoost();
            }

            /// <summary>
            /// Applies exactly one of the two sets. It overwrites the modifier fields without
            /// removing anything, so a second call needs a RemoveAssetBoost between them, as
            /// UpdateRange does, or earlier modifiers stay on the chains untracked.
            /// </summary>
            public void AddAssetBoost()
            {
                // Example: Stat is Population, Low is 50 and the owner has 60, so the bonus set is
                // used. At 49 the base set is used.
                bonusApplied = HasBonus ();
                if (bonusApplied)
                {
                    // A chain modifier is only created for positive amounts, so zero or negative
                    // configured values add nothing to that chain.
                    if (aspect.AbundanceBonus > 0)
                    {
                        asset.Abundance.Add (abundanceModifierBonus = new AdditiveValueChainModifier (aspect.AbundanceBonus, aspect.Priority));
                    }

                    if (aspect.MechanicsBonus > 0)
                    {
                        asset.Mechanics.Add (mechanicsModifierBonus = new AdditiveValueChainModifier (aspect.MechanicsBonus, aspect.Priority));
                    }

                    if (aspect.ValuablesBonus > 0)
                    {
                        asset.Valuables.Add (valuablesModifierBonus = new AdditiveValueChainModifier (aspect.ValuablesBonus, aspect.Priority));
                    }

                    if (aspect.DangerBonus > 0)
                    {
                        asset.Danger.Add (dangerModifierBonus = new AdditiveValueChainModifier (aspect.DangerBonus, aspect.Priority));
                    }

                    if (aspect.ApathyRRBonus > 0)
                    {
                        asset.ApathyRR.Add (apathyRRModifierBonus = new AdditiveValueChainModifier (aspect.ApathyRRBonus, aspect.Priority));
                    }

                    // Health is changed without a positivity check, so a negative HPBonus lowers
                    // health. The same amount is subtracted on removal.
                    asset.Health += aspect.HPBonus;
                }
                else
                {
                    // The base branch changes health before adding chain modifiers, but it stores
                    // them in the same Bonus fields as the other branch.
                    asset.Health += aspect.HP;

                    if (aspect.Abundance > 0)
                    {
                        asset.Abundance.Add(abundanceModifierBonus = new AdditiveValueChainModifier(aspect.Abundance, aspect.Priority));
                    }

                    if (aspect.Mechanics > 0)
                    {
                        asset.Mechanics.Add(mechanicsModifierBonus = new AdditiveValueChainModifier(aspect.Mechanics, aspect.Priority));
                    }

                    if (aspect.Valuables > 0)
                    {
                        asset.Valuables.Add(valuablesModifierBonus = new AdditiveValueChainModifier(aspect.Valuables, aspect.Priority));
                    }

                    if (aspect.Danger > 0)
                    {
                        asset.Danger.Add(dangerModifierBonus = new AdditiveValueChainModifier(aspect.Danger, aspect.Priority));
                    }

                    if (aspect.ApathyRR > 0)
                    {
                        asset.ApathyRR.Add(apathyRRModifierBonus = new AdditiveValueChainModifier(aspect.ApathyRR, aspect.Priority));
                    }
                }
            }

            /// <summary>
            /// Undoes AddAssetBoost. Each modifier is removed only if its field is set and is then
            /// nulled, so calling this twice removes nothing more from the chains. Health, however,
            /// is adjusted on every call.
            /// </summary>
            public void RemoveAssetBoost()
            {
                // The base and bonus modifier for each stat are handled in pairs: abundance,
                // danger, valuables, mechanics, then apathy.
                if(abundanceModifier != null)
                {
                    asset.Abundance.Remove(abundanceModifier);
                    abundanceModifier = null;
                }

                if(abundanceModifierBonus != null)
                {
                    asset.Abundance.Remove (abundanceModifierBonus);
                    abundanceModifierBonus = null;
                }

                if(dangerModifier != null)
                {
                    asset.Danger.Remove(dangerModifier);
                    dangerModifier = null;
                }

                if(dangerModifierBonus != null)
                {
                    asset.Danger.Remove (dangerModifierBonus);
                    dangerModifierBonus = null;
                }

                if(valuablesModifier != null)
                {
                    asset.Valuables.Remove(valuablesModifier);
                    valuablesModifier = null;
                }

                if (valuablesModifierBonus != null)
                {
                    asset.Valuables.Remove (valuablesModifierBonus);
                    valuablesModifierBonus = null;
                }

                if(mechanicsModifier != null)
                {
                    asset.Mechanics.Remove(mechanicsModifier);
                    mechanicsModifier = null;
                }

                if (mechanicsModifierBonus != null)
                {
                    asset.Mechanics.Remove (mechanicsModifierBonus);
                    mechanicsModifierBonus = null;
                }

                if (apathyRRModifier != null)
                {
                    asset.ApathyRR.Remove (apathyRRModifier);
                    apathyRRModifier = null;
                }

                if (apathyRRModifierBonus != null)
                {
                    asset.ApathyRR.Remove (apathyRRModifierBonus);
                    apathyRRModifierBonus = null;
                }

                // The amount of health subtracted is chosen by the record of which set was added,
                // not by the threshold test as it evaluates now.
                if (bonusApplied)
                {
                    asset.Health -= aspect.HPBonus;
                }
                else
                {
                    asset.Health -= aspect.HP;
                }
            }

            /// <summary>
            /// Inclusive threshold test. A value equal to Low counts as reaching the bonus. Patch
            /// statistics and flora are read from the patch, the asset statistics from the handle's
            /// asset, and civilization statistics from the captured owner.
            /// </summary>
            private bool HasBonus()
            {
                switch (aspect.Stat)
                {
                    case StatType.Abundance:
                        // These cases read the backing field low, which holds the same value as
                        // the Low property.
                        if (patch.Abundance >= aspect.low)
                            return true;
                        break;
                    case StatType.Valuables:
                        if (patch.Valuables >= aspect.low)
                            return true;
                        break;
                    case StatType.Mechanics:
                        if (patch.Mechanics >= aspect.low)
                            return true;
                        break;
                    case StatType.Danger:
                        if (patch.Danger >= aspect.low)
                            return true;
                        break;
                    case StatType.ApathyRR:
                        // With no owner, every civilization-based case falls through to false, so
                        // the base set is applied.
                        if (owner != null && owner.ApathyRR >= aspect.low)
                            return true;
                        break;
                    case StatType.AssetAbundance:
                        // AssetAbundance compares the asset's own Abundance chain, while the other
                        // asset cases compare the fixed values on asset.Definition.
                        if (asset.Abundance >= aspect.Low)
                            return true;
                        break;
                    case StatType.AssetValuables:
                        if (asset.Definition.Valuables >= aspect.Low)
                            return true;
                        break;
                    case StatType.AssetMechanics:
                        if (asset.Definition.Mechanics >= aspect.Low)
                            return true;
                        break;
                    case StatType.AssetDanger:
                        if (asset.Definition.Danger >= aspect.Low)
                            return true;
                        break;
                    case StatType.Population:
                        if (owner != null && owner.Population >= aspect.Low)
                            return true;
                        break;
                    case StatType.Wealth:
                        if (owner != null && owner.Wealth >= aspect.Low)
                            return true;
                        break;
                    case StatType.Technology:
                        if (owner != null && owner.Technology >= aspect.Low)
                            return true;
                        break;
                    case StatType.Apathy:
                        if (owner != null && owner.Apathy >= aspect.Low)
                            return true;
                        break;
                    case StatType.Greed:
                        if (owner != null && owner.Greed >= aspect.Low)
                            return true;
                        break;
                    case StatType.Toxicity:
                        if (owner != null && owner.Toxicity >= aspect.Low)
                            return true;
                        break;
                    case StatType.Flora:
                        if (patch.Flora >= aspect.Low)
                            return true;
                        break;
                    // A Stat value outside the listed cases throws here. Because AddAssetBoost
                    // calls this from the constructor, handle creation fails for such a value.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return false;
            }

            #region range update stuff

            /// <summary>
            /// Both OnOwnerChanged overloads and both OnPatchChanged overloads exist so that each
            /// event type has a handler with a matching signature. All of them just re-run
            /// UpdateRange.
            /// </summary>
            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                UpdateRange();
            }

            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
            {
                UpdateRange();
            }

            private void OnPatchChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                UpdateRange();
            }

            private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                UpdateRange();
            }

            /// <summary>
            /// Re-evaluates the threshold and swaps the modifier set. Remove runs before add, so
            /// the health change from the old set is reversed using its own bonusApplied record
            /// before a new one is written.
            /// </summary>
            public void UpdateRange()
            {
                // All five chains are opened before the swap and closed in reverse order
                // afterwards, so the removal and re-addition happen inside one Begin/End bracket
                // per chain.
                asset.Danger.BeginUpdate();
                asset.Abundance.BeginUpdate();
                asset.Mechanics.BeginUpdate();
                asset.Valuables.BeginUpdate();
                asset.ApathyRR.BeginUpdate();

                RemoveAssetBoost ();
                AddAssetBoost ();

                asset.ApathyRR.EndUpdate();
                asset.Valuables.EndUpdate();
                asset.Mechanics.EndUpdate();
                asset.Abundance.EndUpdate();
                asset.Danger.EndUpdate();
            }

            /// <summary>
            /// Subscribes to patch owner and type changes for every Stat, plus the one event that
            /// feeds the configured statistic.
            /// </summary>
            private void RegisterListeners()
            {
                // An owner change triggers an update but does not move the civilization
                // subscriptions to the new owner.
                patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
                patch.PropertyChanged[PatchProperties.Type] += OnPatchChanged;

                switch (aspect.Stat)
                {
                    case StatType.Abundance:
                        patch.PropertyChanged[PatchProperties.Abundance] += OnPatchChanged;
                        break;
                    case StatType.Valuables:
                        patch.PropertyChanged[PatchProperties.Valuables] += OnPatchChanged;
                        break;
                    case StatType.Mechanics:
                        patch.PropertyChanged[PatchProperties.Mechanics] += OnPatchChanged;
                        break;
                    case StatType.Danger:
                        patch.PropertyChanged[PatchProperties.Danger] += OnPatchChanged;
                        break;
                    case StatType.ApathyRR:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.ApathyRR] += OnOwnerChanged;
                        break;
                    case StatType.AssetAbundance:
                        // Asset statistic cases listen on patch.SpecialAsset's chains, so a patch
                        // without a special asset fails here when one of these Stat values is
                        // used.
                        patch.SpecialAsset.Abundance.PropertyChanged += OnPatchChanged;
                        break;
                    case StatType.AssetValuables:
                        patch.SpecialAsset.Valuables.PropertyChanged += OnPatchChanged;
                        break;
                    case StatType.AssetMechanics:
                        patch.SpecialAsset.Mechanics.PropertyChanged += OnPatchChanged;
                        break;
                    case StatType.AssetDanger:
                        patch.SpecialAsset.Danger.PropertyChanged += OnPatchChanged;
                        break;
                    case StatType.Population:
                        // Civilization statistics subscribe on patch.Owner as it is at
                        // registration; without an owner nothing is subscribed and the base set
                        // applies.
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Population] += OnOwnerChanged;
                        break;
                    case StatType.Wealth:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Wealth] += OnOwnerChanged;
                        break;
                    case StatType.Technology:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Technology] += OnOwnerChanged;
                        break;
                    case StatType.Apathy:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Apathy] += OnOwnerChanged;
                        break;
                    case StatType.Greed:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Greed] += OnOwnerChanged;
                        break;
                    case StatType.Toxicity:
                        if (patch.Owner != null) patch.Owner.PropertyChanged[CivilizationProperties.Toxicity] += OnOwnerChanged;
                        break;
                    case StatType.Flora:
                        patch.PropertyChanged[PatchProperties.Flora] += OnPatchChanged;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Mirrors RegisterListeners case by case. Civilization handlers are detached from the
            /// captured owner field rather than the patch's current owner.
            /// </summary>
            private void UnregisterListeners()
            {
                patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
                patch.PropertyChanged[PatchProperties.Type] -= OnPatchChanged;

                switch (aspect.Stat)
                {
                    case StatType.Abundance:
                        patch.PropertyChanged[PatchProperties.Abundance] -= OnPatchChanged;
                        break;
                    case StatType.Valuables:
                        patch.PropertyChanged[PatchProperties.Valuables] -= OnPatchChanged;
                        break;
                    case StatType.Mechanics:
                        patch.PropertyChanged[PatchProperties.Mechanics] -= OnPatchChanged;
                        break;
                    case StatType.Danger:
                        patch.PropertyChanged[PatchProperties.Danger] -= OnPatchChanged;
                        break;
                    case StatType.ApathyRR:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.ApathyRR] -= OnOwnerChanged;
                        break;
                    case StatType.AssetAbundance:
                        patch.SpecialAsset.Abundance.PropertyChanged -= OnPatchChanged;
                        break;
                    case StatType.AssetValuables:
                        patch.SpecialAsset.Valuables.PropertyChanged -= OnPatchChanged;
                        break;
                    case StatType.AssetMechanics:
                        patch.SpecialAsset.Mechanics.PropertyChanged -= OnPatchChanged;
                        break;
                    case StatType.AssetDanger:
                        patch.SpecialAsset.Danger.PropertyChanged -= OnPatchChanged;
                        break;
                    case StatType.Population:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Population] -= OnOwnerChanged;
                        break;
                    case StatType.Wealth:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Wealth] -= OnOwnerChanged;
                        break;
                    case StatType.Technology:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Technology] -= OnOwnerChanged;
                        break;
                    case StatType.Apathy:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Apathy] -= OnOwnerChanged;
                        break;
                    case StatType.Greed:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Greed] -= OnOwnerChanged;
                        break;
                    case StatType.Toxicity:
                        if (owner != null) owner.PropertyChanged[CivilizationProperties.Toxicity] -= OnOwnerChanged;
                        break;
                    case StatType.Flora:
                        patch.PropertyChanged[PatchProperties.Flora] -= OnPatchChanged;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            #endregion


            #region cleanup

            /// <summary>
            /// Listeners are detached before the modifiers are removed. If a watched chain is on
            /// this asset, the removal then cannot trigger UpdateRange and re-add a set.
            /// </summary>
            public override void Destroy()
            {
                UnregisterListeners();
                RemoveAssetBoost();
            }

            #endregion
        }

        /// <summary>
        /// Modifier priority for every chain entry this aspect adds. It defaults to Aspect when the
        /// content omits it.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority { get; private set; } = ValueChainModifierPriority.Aspect;
        
        #region INamedObject

        public string Name { get; set; }

        #endregion
        #region IAspect

        /// <summary>
        /// The planet argument is not used. The patch and asset come from the aspect, and the
        /// handle's base receives patch.Planet.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new StatDependingAspectHandle(this, aspect, aspect.Patch, aspect.Asset);
        }

        /// <summary>
        /// Optional in content, so it stays null when the entry is omitted.
        /// </summary>
        [ContentSerializer(Optional = true)] public Requirements.IAspectRequirement[] Requirements 
        { get; private set; }

        public AspectRarity Rarity { get; set; }
        #endregion

        /// <summary>
        /// Backing fields for the content properties below. Omitted entries leave them at 0, which
        /// means no chain modifiers and no health change for that set.
        /// </summary>
        private float abundance;
        private float abundanceBonus;
        private float apathyRR;
        private float apathyRRBonus;
        private float danger;
        private float dangerBonus;
        private float hp;
        private float hpBonus;
        private float low;
        private float mechanics;
        private float mechanicsBonus;
        private float valuables;
        private float valuablesBonus;

        /// <summary>
        /// Base amounts, used when the configured statistic is below Low.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Abundance
        {
            get { return abundance; }
            set { abundance = value; }
        }

        [ContentSerializer(Optional = true)]
        public float Valuables
        {
            get { return valuables; }
            set { valuables = value; }
        }

        [ContentSerializer(Optional = true)]
        public float Mechanics
        {
            get { return mechanics; }
            set { mechanics = value; }
        }

        [ContentSerializer(Optional = true)]
        public float Danger
        {
            get { return danger; }
            set { danger = value; }
        }

        [ContentSerializer(Optional = true)]
        public float ApathyRR
        {
            get { return apathyRR; }
            set { apathyRR = value; }
        }

        [ContentSerializer(Optional = true)]
        public float HP
        {
            get { return hp; }
            set { hp = value; }
        }

        /// <summary>
        /// Chooses both which value HasBonus tests and which event RegisterListeners subscribes to.
        /// The two switches must list the same cases.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public StatType Stat { get; set; }

        /// <summary>
        /// Shared threshold for every Stat. It is compared with &gt;=, and defaults to 0 when
        /// omitted.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Low 
        {
            get { return low; }
            set { low = value; }
        }

        /// <summary>
        /// Bonus amounts, used when the configured statistic is at or above Low. They replace the
        /// base amounts rather than being added to them.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float AbundanceBonus
        {
            get { return abundanceBonus; }
            set { abundanceBonus = value; }
        }

        [ContentSerializer(Optional = true)]
        public float ValuablesBonus
        {
            get { return valuablesBonus; }
            set { valuablesBonus = value; }
        }

        [ContentSerializer(Optional = true)]
        public float MechanicsBonus
        {
            get { return mechanicsBonus; }
            set { mechanicsBonus = value; }
        }

        [ContentSerializer(Optional = true)]
        public float DangerBonus
        {
            get { return dangerBonus; }
            set { dangerBonus = value; }
        }

        [ContentSerializer(Optional = true)]
        public float ApathyRRBonus
        {
            get { return apathyRRBonus; }
            set { apathyRRBonus = value; }
        }

        /// <summary>
        /// Added to asset health in place of HP while the bonus set is active, and subtracted again
        /// when that set is removed.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float HPBonus
        {
            get { return hpBonus; }
            set { hpBonus = value; }
        }
    }
}
