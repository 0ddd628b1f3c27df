/*
 * Tracks one stat of a single patch as a float and raises ValueChanged when it moves. The
 * constructor gets a match handle for the patch and, depending on the ReadStatType, subscribes to
 * the source the stat comes from: a value chain, a patch property, an asset, a challenge or the
 * animal-source collection. It also stores a getter that recomputes the stat, and every change
 * notification reruns that getter through the Value setter. When the patch's special asset, flora
 * asset or challenge is replaced, all listeners are torn down and rebuilt against the new object,
 * and Dispose removes them and releases the match handle.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Reus.Model.Animals;
using Reus.Model.AssetRules.Foreach.Matches;
using Reus.Model.Civilizations.Challenges;
using QuaviBex.Extensions;

namespace Reus.Model.AssetRules.Foreach
{
    class StatExpressionHandle : IDisposable
    {
        private readonly Patch patch;
        private readonly ReadStatType type;
        private readonly bool includeChallengeValues;
        private readonly IPatchMatcherHandle matcher;

        /// <summary>
        /// Asset whose chain this handle is subscribed to, kept so the listener can be removed from
        /// that same object after the patch has already switched to another asset.
        /// </summary>
        private NatureAsset specialAsset;
        /// <summary>
        /// Plays the role of specialAsset for AssetMechanics when challenge values are included.
        /// </summary>
        private CivChallenge challenge;
        /// <summary>
        /// Recomputes the raw stat; set on each InitializeValueAndListener call and reused by every
        /// change handler.
        /// </summary>
        private Func<float> valueGetter;
        /// <summary>
        /// Last computed raw value, kept even while the matcher reports no match.
        /// </summary>
        private float value;

        public float Value
        {
            get
            {
                // A non-matching patch reads as 0 without losing the stored value, so when the
                // match flips back the old value shows again without a recompute.
                return this.matcher.IsMatch ? this.value : 0;
            }
            private set
            {
                // Changes below 0.001 are dropped and the stored value is not updated either, so
                // 5.0 to 5.0005 keeps 5.0 and raises nothing, while a later 5.0015 (0.0015 from
                // the stored 5.0) does register.
                if (Math.Abs(this.value - value) < 0.001f) return;
                this.value = value;
                this.OnValueChanged(EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;

        public StatExpressionHandle(Patch patch, ReadStatType type, bool includeChallengeValues, IPatchMatcher matcher)
        {
            this.patch = patch;
            this.type = type;
            this.includeChallengeValues = includeChallengeValues;

            // The match handle is created for this patch; its IsMatchChanged drives the gating in
            // Value.
            this.matcher = matcher.CreateHandle(patch);
            this.matcher.IsMatchChanged += this.OnMatchChanged;

            this.InitializeValueAndListener();
        }

        private void OnMatchChanged(object sender, EventArgs e)
        {
            // The stat itself did not change, but Value switches between the stored value and 0,
            // so listeners must read it again.
            this.OnValueChanged(EventArgs.Empty);
        }

        private void InitializeValueAndListener()
        {
            // Each branch both subscribes to the stat's source and sets valueGetter; the first
            // value is read only after the switch, once the subscription is in place.
            switch (this.type)
            {
                case ReadStatType.Abundance:
                    this.patch.Abundance.PropertyChanged += this.OnValueChainChanged;
                    // The patch-level stats go through CorrectPatchValue so that the challenge
                    // share can be removed.
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.Valuables:
                    this.patch.Valuables.PropertyChanged += this.OnValueChainChanged;
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.Mechanics:
                    this.patch.Mechanics.PropertyChanged += this.OnValueChainChanged;
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.Flora:
                    // Flora is watched through the patch's own property notification rather than a
                    // value chain, so it uses OnPatchPropertyChanged.
                    this.patch.PropertyChanged[PatchProperties.Flora] += this.OnPatchPropertyChanged;
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.Danger:
                    this.patch.Danger.PropertyChanged += this.OnValueChainChanged;
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.ApathyRR:
                    this.patch.ApathyRR.PropertyChanged += this.OnValueChainChanged;
                    this.valueGetter = () => this.CorrectPatchValue(this.type);
                    break;

                case ReadStatType.AssetAbundance:
                    // Reads 0 while the patch has no special asset; the property listener below
                    // rebuilds everything when one is added or replaced.
                    this.valueGetter = () => this.patch.SpecialAsset != null ? this.patch.SpecialAsset.Abundance.Value : 0;
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;

                    // Only an existing asset gets a chain listener; specialAsset records which one
                    // so UninitializeListener can detach it later.
                    if (this.patch.HasSpecialAsset)
                    {
                        this.specialAsset = this.patch.SpecialAsset;
                        this.patch.SpecialAsset.Abundance.PropertyChanged += this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetValuables:
                    this.valueGetter = () => this.patch.SpecialAsset != null ? this.patch.SpecialAsset.Valuables.Value : 0;
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;

                    if (this.patch.HasSpecialAsset)
                    {
                        this.specialAsset = this.patch.SpecialAsset;
                        this.patch.SpecialAsset.Valuables.PropertyChanged += this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetMechanics:
                    // With challenge values included, the mechanics come from the patch's
                    // challenge instead of its special asset, and the Challenge property rather
                    // than SpecialAsset triggers the rebuild.
                    if (this.includeChallengeValues)
                    {
                        this.valueGetter = () => this.patch.Challenge != null ? this.patch.Challenge.Mechanics.Value : 0;
                        this.patch.PropertyChanged[PatchProperties.Challenge] += this.OnSpecialAssetChanged;

                        if (this.patch.HasChallenge)
                        {
                            this.challenge = this.patch.Challenge;
                            this.patch.Challenge.Mechanics.PropertyChanged += this.OnValueChainChanged;
                        }
                    }
                    else
                    {
                        this.valueGetter = () => this.patch.SpecialAsset != null ? this.patch.SpecialAsset.Mechanics.Value : 0;
                        this.patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;

                        if (this.patch.HasSpecialAsset)
                        {
                            this.specialAsset = this.patch.SpecialAsset;
                            this.patch.SpecialAsset.Mechanics.PropertyChanged += this.OnValueChainChanged;
                        }
                    }
                    break;

                case ReadStatType.AssetFlora:
                    this.valueGetter = () => this.patch.FloraAsset != null ? this.patch.FloraAsset.Flora.Value : 0;
                    this.patch.PropertyChanged[PatchProperties.FloraAsset] += this.OnSpecialAssetChanged;

                    if (this.patch.FloraAsset != null)
                    {
                        // The cached field holds the flora asset here, the same one the Flora
                        // listener is attached to.
                        this.specialAsset = this.patch.FloraAsset;
                        this.patch.FloraAsset.Flora.PropertyChanged += this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetDanger:
                    this.valueGetter = () => this.patch.SpecialAsset != null ? this.patch.SpecialAsset.Danger.Value : 0;
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;

                    if (this.patch.HasSpecialAsset)
                    {
                        this.specialAsset = this.patch.SpecialAsset;
                        this.patch.SpecialAsset.Danger.PropertyChanged += this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetApathyRR:
                    this.valueGetter = () => this.patch.SpecialAsset != null ? this.patch.SpecialAsset.ApathyRR.Value : 0;
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;

                    if (this.patch.HasSpecialAsset)
                    {
                        this.specialAsset = this.patch.SpecialAsset;
                        this.patch.SpecialAsset.ApathyRR.PropertyChanged += this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AnimalAbundance:
                case ReadStatType.AnimalValuables:
                case ReadStatType.AnimalMechanics:
                case ReadStatType.AnimalDanger:
                    // Sums the chain selected by this.type over all influencing animal sources; an
                    // empty collection gives 0.
                    this.valueGetter = () => patch.InfluencingAnimalSources.Sum(s => (float)this.GetAnimalChain(s));
                    this.patch.InfluencingAnimalSources.CollectionChanged += this.OnInfluencingAnimalsChanged;
                    // Sources present now get listeners here; later additions and removals are
                    // handled by OnInfluencingAnimalsChanged.
                    this.patch.InfluencingAnimalSources.Foreach(a => this.GetAnimalChain(a).PropertyChanged += this.OnValueChainChanged);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Goes through the setter, so the event fires only if the result differs from the
            // previous value; after an asset swap this reports the new asset's value.
            this.Value = this.valueGetter();
        }

        /// <summary>
        /// Returns the patch-level stat minus the challenge's share of it, unless challenge values
        /// are included. For example, patch Abundance 10 with challenge Abundance 3 gives 10 with
        /// includeChallengeValues set and 7 without; with no challenge both give 10. Flora has no
        /// challenge part and is returned unchanged.
        /// </summary>
        private float CorrectPatchValue(ReadStatType readStatType)
        {
            float result;
            var challengeValue = 0f;

            switch (readStatType)
            {
                case ReadStatType.Abundance:
                    result = (float)this.patch.Abundance;
                    challengeValue = this.patch.HasChallenge ? (float)this.patch.Challenge.Abundance : 0;
                    break;

                case ReadStatType.Valuables:
                    result = (float)this.patch.Valuables;
                    challengeValue = this.patch.HasChallenge ? (float)this.patch.Challenge.Valuables : 0;
                    break;

                case ReadStatType.Mechanics:
                    result = (float)this.patch.Mechanics;
                    challengeValue = this.patch.HasChallenge ? (float)this.patch.Challenge.Mechanics : 0;
                    break;

                case ReadStatType.Flora:
                    result = this.patch.Flora;
                    break;

                case ReadStatType.Danger:
                    result = (float)this.patch.Danger;
                    challengeValue = this.patch.HasChallenge ? (float)this.patch.Challenge.Danger : 0;
                    break;

                case ReadStatType.ApathyRR:
                    result = (float)this.patch.ApathyRR;
                    challengeValue = this.patch.HasChallenge ? (float)this.patch.Challenge.ApathyRR : 0;
                    break;

                default:
                    // Only the six patch-level types are valid here; the getters for the other
                    // types do not call this method.
                    throw new Exception("Can't correct values that are not read from the patch");
            }

            if (this.includeChallengeValues)
                return result;

            return result - challengeValue;
        }

        /// <summary>
        /// Maps an animal source to the chain for this handle's type. It is used for summing and
        /// for attaching and detaching listeners, so all three touch the same chain.
        /// </summary>
        public ValueChain GetAnimalChain(AnimalSourceAsset asset)
        {
            switch (this.type)
            {
                case ReadStatType.AnimalAbundance:
                    return asset.Abundance;

                case ReadStatType.AnimalValuables:
                    return asset.Valuables;

                case ReadStatType.AnimalMechanics:
                    return asset.Mechanics;

                case ReadStatType.AnimalDanger:
                    return asset.Danger;

                default:
                    // The other types have no chain on an animal source.
                    throw new ArgumentException("asset");
            }
        }

        /// <summary>
        /// Moves listeners between sources as the collection changes, and recomputes the value.
        /// </summary>
        private void OnInfluencingAnimalsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Either list can be null depending on the collection action, so each is checked on
            // its own.
            if (e.OldItems != null)
            {
                e.OldItems.OfType<AnimalSourceAsset>().Foreach(a => this.GetAnimalChain(a).PropertyChanged -= this.OnValueChainChanged);
            }

            if (e.NewItems != null)
            {
                e.NewItems.OfType<AnimalSourceAsset>().Foreach(a => this.GetAnimalChain(a).PropertyChanged += this.OnValueChainChanged);
            }

            // Recomputes the sum after membership changed, since an added or removed source
            // changes the total even if no chain fired.
            this.Value = this.valueGetter();
        }

        /// <summary>
        /// Mirrors InitializeValueAndListener branch by branch. Asset listeners are removed from
        /// the cached specialAsset or challenge rather than the patch's current one, because when
        /// called from OnSpecialAssetChanged the patch already holds the replacement.
        /// </summary>
        private void UninitializeListener()
        {
            switch (this.type)
            {
                case ReadStatType.Abundance:
                    this.patch.Abundance.PropertyChanged -= this.OnValueChainChanged;
                    break;

                case ReadStatType.Valuables:
                    this.patch.Valuables.PropertyChanged -= this.OnValueChainChanged;
                    break;

                case ReadStatType.Mechanics:
                    this.patch.Mechanics.PropertyChanged -= this.OnValueChainChanged;
                    break;

                case ReadStatType.Flora:
                    this.patch.PropertyChanged[PatchProperties.Flora] -= this.OnPatchPropertyChanged;
                    break;

                case ReadStatType.Danger:
                    this.patch.Danger.PropertyChanged -= this.OnValueChainChanged;
                    break;

                case ReadStatType.ApathyRR:
                    this.patch.ApathyRR.PropertyChanged -= this.OnValueChainChanged;
                    break;

                case ReadStatType.AssetAbundance:
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;

                    if (this.specialAsset != null)
                    {
                        this.specialAsset.Abundance.PropertyChanged -= this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetValuables:
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;

                    if (this.specialAsset != null)
                    {
                        this.specialAsset.Valuables.PropertyChanged -= this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetMechanics:
                    if (this.includeChallengeValues)
                    {
                        this.patch.PropertyChanged[PatchProperties.Challenge] -= this.OnSpecialAssetChanged;

                        if (this.challenge != null)
                        {
                            this.challenge.Mechanics.PropertyChanged -= this.OnValueChainChanged;
                        }
                    }
                    else
                    {
                        this.patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;

                        if (this.specialAsset != null)
                        {
                            this.specialAsset.Mechanics.PropertyChanged -= this.OnValueChainChanged;
                        }
                    }
                    break;

                case ReadStatType.AssetFlora:
                {
                    this.patch.PropertyChanged[PatchProperties.FloraAsset] -= this.OnSpecialAssetChanged;

                    if (this.specialAsset != null)
                    {
                        ((FloraAsset) this.specialAsset).Flora.PropertyChanged -= this.OnValueChainChanged;
                    }
                }
                    break;

                case ReadStatType.AssetDanger:
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;

                    if (this.specialAsset != null)
                    {
                        this.specialAsset.Danger.PropertyChanged -= this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AssetApathyRR:
                    this.patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;

                    if (this.specialAsset != null)
                    {
                        this.specialAsset.ApathyRR.PropertyChanged -= this.OnValueChainChanged;
                    }
                    break;

                case ReadStatType.AnimalAbundance:
                case ReadStatType.AnimalValuables:
                case ReadStatType.AnimalMechanics:
                case ReadStatType.AnimalDanger:
                    this.patch.InfluencingAnimalSources.CollectionChanged -= this.OnInfluencingAnimalsChanged;
                    this.patch.InfluencingAnimalSources.Foreach(s => this.GetAnimalChain(s).PropertyChanged -= this.OnValueChainChanged);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // InitializeValueAndListener sets this again only if the patch has an asset.
            this.specialAsset = null;
        }

        /// <summary>
        /// Handles the Flora patch property set up for ReadStatType.Flora.
        /// </summary>
        private void OnPatchPropertyChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            this.Value = this.valueGetter();
        }

        /// <summary>
        /// Rebuilds instead of updating in place, because the chain to listen to belongs to the
        /// asset that was just replaced.
        /// </summary>
        private void OnSpecialAssetChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            this.UninitializeListener();
            this.InitializeValueAndListener();
        }

        /// <summary>
        /// Shared by every value-chain subscription, whichever chain raised it.
        /// </summary>
        private void OnValueChainChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Value = this.valueGetter();
        }

        private void OnValueChanged(EventArgs e)
        {
            // Copies the delegate before the null check, so a handler removed between the check
            // and the call cannot leave a null.
            var handler = this.ValueChanged;
            if (handler != null) handler(this, e);
        }

        public void Dispose()
        {
            // Detaches every listener set up for the type, then releases the match handle created
            // in the constructor.
            this.UninitializeListener();
            this.matcher.Dispose();
        }
    }
}
