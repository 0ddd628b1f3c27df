/*
 * Mine placed on a patch whose stats switch between normal and "in use" values, depending on
 * whether its definition's activation requirements hold. When added to a patch it registers itself
 * as the patch's mine and follows owner changes. While the patch has an owner it keeps an
 * activation listener whose events toggle InUse, and the InUse setter then rewrites the base stats
 * and turns synergies on or off. Removal undoes the subscriptions and disposes the listener and
 * the death connector. Saving stores only the definition name, which loading resolves through
 * ModelSettings.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Reus.IO;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using QuaviBex.Collections;

namespace Reus.Model.Mines {
    [Guid("1302F15d-EE18-43DC-A6CC-F6F5D4CC792A")]
    public class MineAsset : NatureAsset, INotifyPropertyChanged<MineProperties> {
        /// <summary>
        /// Created in OnAdded and disposed in OnRemoved; it is null before the mine is placed and
        /// after it is removed.
        /// </summary>
        private IDeathConnector assetDeathConnector;
        private bool inUse;
        /// <summary>
        /// Exists only while the patch has an owner; its events are treated as flips of InUse, so
        /// InUse must match its state around the time it is created.
        /// </summary>
        private IMineActivationListener activationListener;

        public IDeathConnector DeathConnector {
            get { return assetDeathConnector; }
        }

        public MineDefinition Definition {
            get { return (MineDefinition) base.Definition; }
        }

        public MineAsset(MineDefinition definition, ScalableAssetStatWrapper levelBonusses, IEnumerable<IAspectHandleProvider> genesToAdd = null, bool isEvolution = false)
            : base(NatureAssetType.Mines, definition, levelBonusses, genesToAdd, isEvolution) {
        }

        protected MineAsset()
            : base(NatureAssetType.Mines) {
        }

        /// <summary>
        /// Only the definition name is added to the base token; Deserialize needs it to look the
        /// definition up again.
        /// </summary>
        public override Token Serialize() {
            var token = (TokenDictionary) base.Serialize();
            token.Add("Definition", Definition.Name);
            return token;
        }

        public override void Deserialize(Token token, Planet planet) {
            base.Deserialize(token, planet);
            // The lookup goes through the static ModelSettings.Instance, so settings must be
            // constructed before any mine is loaded; the definition is applied before genes, and
            // OnDeserialized runs last.
            string definitionName = token["Definition"].GetValue<string>();
            MineDefinition definition = ModelSettings.Instance.MineDefinitions[definitionName];
            InitializeFromDefinition(definition);
            DeserializeGenes(token);
            OnDeserialized();
        }

        protected override bool CanHaveGenes {
            get { return true; }
        }

        /// <summary>
        /// On an ownerless patch no listener is made and InUse keeps its value; OnOwnerChanged
        /// creates the listener once an owner appears.
        /// </summary>
        protected internal override void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset) {
            base.OnAdded(patch, slot, previousAsset);

            patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
            patch.Mine = this;
            if (patch.Owner != null) {
                InUse = Definition.ActivationRequirements.CouldActivate(this);
                activationListener = Definition.ActivationRequirements.CreateListener(this);
                activationListener.ActivationStateChanged += OnActivationStateChanged;
            }
            assetDeathConnector = new NatureAssetDeathConnector(this, Planet, patch);

            // Computed once on placement: only evolutions with a non-negative Advertise value
            // whose target asset is not globally locked get an advertiser.
            AdvertisedEvolutions = (from e in Definition.Evolutions
                                    where e.Advertise >= 0 && !e.Asset.IsGloballyLocked
                                    select (INatureAssetEvolutionAdvertiser) new MineEvolutionAdvertiser(this, e)).ToArray();
        }

        /// <summary>
        /// Losing the owner tears the listener down and forces InUse to false; gaining or switching
        /// owner replaces any listener with a new one and recomputes InUse from the requirements
        /// directly.
        /// </summary>
        private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
            if (Patch.Owner == null) {
                activationListener.ActivationStateChanged -= OnActivationStateChanged;
                activationListener.Dispose();
                activationListener = null;
                InUse = false;
            } else {
                if (activationListener != null) {
                    activationListener.ActivationStateChanged -= OnActivationStateChanged;
                    activationListener.Dispose();
                }
                activationListener = Definition.ActivationRequirements.CreateListener(this);
                activationListener.ActivationStateChanged += OnActivationStateChanged;
                InUse = Definition.ActivationRequirements.CouldActivate(this);
            }
        }

        /// <summary>
        /// The event carries no state, so this relies on the listener firing exactly once per real
        /// change; a missed or repeated event would leave InUse inverted.
        /// </summary>
        private void OnActivationStateChanged(object sender, EventArgs e) {
            InUse = !InUse;
        }

        protected internal override void OnRemoved(Asset newAsset) {
            Patch patch = Patch;
            if (patch != null) {
                // A patch pointing at a different mine means adding and removing were not paired,
                // so removal stops with an exception.
                if (patch.Mine != this)
                    throw new InvalidOperationException();
                patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
                if (activationListener != null) {
                    activationListener.ActivationStateChanged -= OnActivationStateChanged;
                    activationListener.Dispose();
                    activationListener = null;
                }
                patch.Mine = null;
                base.OnRemoved(newAsset);
            }
            // Disposed even when the asset is no longer on a patch.
            if (assetDeathConnector != null) {
                assetDeathConnector.Dispose();
                assetDeathConnector = null;
            }
        }

        public bool InUse {
            get { return inUse; }
            protected set {
                // Same-value assignments return early, so stats and synergies are recomputed, and
                // the change announced, only on a real transition.
                if (inUse == value)
                    return;
                inUse = value;
                OnInUseChanged();
            }
        }

        private readonly PropertyChangedEventCollection<MineProperties> properties = new PropertyChangedEventCollection<MineProperties>();
        public IPropertyChangedEventCollection<MineProperties> PropertyChanged {
            get { return properties; }
        }

        private void OnInUseChanged() {
            // Each stat takes its in-use value only while in use and only if that value is
            // nonzero; zero means keep the normal value. Example: HP 100 and InUseHP 150 give 150
            // in use, while InUseHP 0 leaves it at 100.
            MaxHealth.InitialValue = (InUse && Definition.InUseHP != 0f) ? Definition.InUseHP : Definition.HP;
            Abundance.InitialValue = (InUse && Definition.InUseAbundance != 0f) ? Definition.InUseAbundance : Definition.Abundance;
            Mechanics.InitialValue = (InUse && Definition.InUseMechanics != 0f) ? Definition.InUseMechanics : Definition.Mechanics;
            Valuables.InitialValue = (InUse && Definition.InUseValuables != 0f) ? Definition.InUseValuables : Definition.Valuables;
            Danger.InitialValue = (InUse && Definition.InUseDanger != 0f) ? Definition.InUseDanger : Definition.Danger;
            ApathyRR.InitialValue = (InUse && Definition.InUseApathyRR != 0f) ? Definition.InUseApathyRR : Definition.ApathyRR;
            ToxicityRR.InitialValue = (InUse && Definition.InUseToxicityRR != 0f) ? Definition.InUseToxicityRR : Definition.ToxicityRR;
            GreedRR.InitialValue = (InUse && Definition.InUseGreedRR != 0f) ? Definition.InUseGreedRR : Definition.GreedRR;
            if (InUse)
                ActivateSynergies();
            else
                DeactivateSynergies();
            // Listeners are notified only after stats and synergies have been updated.
            properties.InvokePropertyChanged(this, MineProperties.InUse);
        }
    }
}
