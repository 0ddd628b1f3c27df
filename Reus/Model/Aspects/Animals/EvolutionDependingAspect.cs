/*
 * Defines an animal aspect whose stats apply in two tiers: a base set, and a bonus set used when
 * the asset it sits on is an animal whose definition requires aspects. Its handle builds on the
 * animal range handle. Every patch in the asset's range gets abundance, mechanics and valuables
 * modifiers, while the host patch gets a danger modifier and the asset gets HP added to its
 * health. When the host patch's owner or type changes, the handle strips and reapplies all of
 * this, so the tier is chosen afresh. Each stat setter wraps its value in an additive modifier at
 * the current priority, and those objects are shared by every handle the aspect creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuaviBex;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Requirements;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Model.Requirements;

namespace Reus.Model.Aspects.Animals {
    internal class EvolutionDependingAspect : IAnimalAspectHandleProvider, IAspectHandleProvider, INamedObject {

        #region Priority
        ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;

        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority {
            get { return this.priority; }
            // Rebuilds the abundance, valuables and mechanics modifiers of both tiers with the new
            // priority. The stat setters use the current priority, so for these six the loading
            // order between stats and Priority does not matter.
            private set { 
                this.priority = value;

                this.abundanceModifier = new AdditiveValueChainModifier(this.abundance, this.priority);
                this.abundanceModifierBonus = new AdditiveValueChainModifier(this.abundanceBonus, this.priority);
                this.valuablesModifier = new AdditiveValueChainModifier(this.valuables, this.priority);
                this.valuablesModifierBonus = new AdditiveValueChainModifier(this.valuablesBonus, this.priority);
                this.mechanicsModifier = new AdditiveValueChainModifier(this.mechanics, this.priority);
                this.mechanicsModifierBonus = new AdditiveValueChainModifier(this.mechanicsBonus, this.priority);
            }
        }        
        #endregion

        public string Name { get; set; }
        public AspectRarity Rarity { get; set; }
        [ContentSerializer(Optional = true)]
        public IAspectRequirement[] Requirements { get; private set; }

        #region IAspectHandleProvider Members

        public IAspectHandle CreateHandle(Aspect aspect, Planet planet) {
            // The host patch and asset both come from the placed aspect; the planet is taken from
            // that patch, not from the planet argument.
            return new StatDependingAspectHandle(this, aspect, aspect.Patch, aspect.Asset);            
        }

        #endregion

        private class StatDependingAspectHandle : AnimalRangeAspectHandle {
            private readonly EvolutionDependingAspect aspect;
            private readonly NatureAsset asset;
            private readonly Patch patch;
            private Civilization owner;

            public StatDependingAspectHandle(EvolutionDependingAspect aspect, Aspect superAspect, Patch patch, NatureAsset asset)
                : base(superAspect, patch.Planet) {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                // Captured once here; UpdateRange passes it to the Civilization overloads.
                this.owner = patch.Owner;

                // Puts danger on the host patch and HP on the asset before the range pass.
                this.AddAssetBoost();
                // The fields above must already be set, because this diff calls the AddInfluence
                // override, which reads them. If Initialize runs later, it repeats the diff but
                // finds no new patches, so nothing is added twice.
                this.InvalidateRange();
                // An owner change and a type change both lead to a full UpdateRange; Destroy
                // detaches these same two handlers.
                this.patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
                this.patch.PropertyChanged[PatchProperties.Type] += OnPatchChanged;
            }

            protected override void AddInfluence(Patch patch) {
                // The tier is decided on each call, so a patch gets whichever set IsEvolution
                // returns when it enters the range or is refreshed.
                if (!IsEvolution()) {
                    
                    patch.Abundance.Add(aspect.abundanceModifier);
                    patch.Mechanics.Add(aspect.mechanicsModifier);
                    patch.Valuables.Add(aspect.valuablesModifier);
                } else {
                    patch.Abundance.Add(aspect.abundanceModifierBonus);
                    patch.Valuables.Add(aspect.valuablesModifierBonus);
                    patch.Mechanics.Add(aspect.mechanicsModifierBonus);
                }
                
            }

            /// <summary>
            /// Removes both tiers, so this undoes an earlier add whichever tier was chosen then.
            /// </summary>
            protected override void RemoveInfluence(Patch patch) {                
                patch.Abundance.Remove(aspect.abundanceModifier);
                patch.Mechanics.Remove(aspect.mechanicsModifier);
                patch.Valuables.Remove(aspect.valuablesModifier);
                patch.Abundance.Remove(aspect.abundanceModifierBonus);
                patch.Valuables.Remove(aspect.valuablesModifierBonus);
                patch.Mechanics.Remove(aspect.mechanicsModifierBonus);
            }



            /// <summary>
            /// Danger goes on the host patch only, not on the range patches, and HP goes straight
            /// onto the asset's health; for example, with HP 2 and HPBonus 5, an evolved animal
            /// gains 5 health and any other asset gains 2.
            /// </summary>
            public void AddAssetBoost() {
                if (!IsEvolution()) {
                    patch.Danger.Add(aspect.dangerModifier);
                    asset.Health += aspect.HP;
                } else {
                    patch.Danger.Add(aspect.dangerModifierBonus);
                    asset.Health += aspect.HPBonus;
                }
            }

            public void RemoveAssetBoost() {
                // Both danger modifiers are removed whatever the tier.
                patch.Danger.Remove(aspect.dangerModifier);
                patch.Danger.Remove(aspect.dangerModifierBonus);

                // Health is lowered by the tier IsEvolution reports now, so this matches the
                // earlier add only while that answer has not changed.
                if (!IsEvolution()) {
                    asset.Health -= aspect.HP;                    
                } else {
                    asset.Health -= aspect.HPBonus;
                }
            }

            /// <summary>
            /// True only for animal assets whose definition has an aspect requirement, so they can
            /// only grow from an asset carrying those aspects; every other asset gets the base values.
            /// </summary>
            private bool IsEvolution() {
                // Any asset that is not of the animal type takes the base tier.
                if (asset.AssetType == NatureAssetType.Animals) {
                    // Matching uses the exact runtime type, so a requirement whose type derives
                    // from AspectRequirement does not count; one or more exact matches select the
                    // bonus tier.
                    if (asset.Definition.Requirements.Count(req => req.GetType() == typeof(AspectRequirement)) > 0) {
                        return true;
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            }

            /// <summary>
            /// Both handlers ignore which property changed and rerun the whole update.
            /// </summary>
            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
                this.UpdateRange();
            }

            private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
                this.UpdateRange();
            }

            /// <summary>
            /// Refreshes every applied effect in place. The asset boost comes off first and goes
            /// back last, and each patch in the stored Range has both tiers removed before one is
            /// added, so a tier switch leaves no stale modifier. The range itself is not recomputed
            /// here.
            /// </summary>
            public void UpdateRange() {
                this.RemoveAssetBoost();
                foreach (var patch in Range) {
                    this.RemoveInfluence(patch);
                    this.AddInfluence(patch);
                }
                // owner is a Civilization, so these call the Civilization overloads with the owner
                // captured in the constructor.
                this.RemoveInfluence(owner);
                this.AddInfluence(owner);
                this.AddAssetBoost();
            }

            /// <summary>
            /// Overrides the base Destroy, so the asset boost and the host tile's listeners are
            /// dropped before the base removes range influence.
            /// </summary>
            public override void Destroy() {
                this.RemoveAssetBoost();
                this.patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
                this.patch.PropertyChanged[PatchProperties.Type] -= OnPatchChanged;
                // The base chain then unhooks the source asset's range listener and removes
                // influence from every patch and owner in the last computed range.
                base.Destroy();
            }
        }

        #region IAnimalAspectHandleProvider Members


        float abundance;
        [ContentSerializer(Optional = true)]
        public float Abundance {
            get { return this.abundance; }
            // Base-tier stat: the setter replaces the shared modifier, so value chains that
            // already hold the old object keep it.
            set {
                this.abundance = value;
                this.abundanceModifier = new AdditiveValueChainModifier(this.abundance, this.priority);
            }
        }

        float valuables;
        [ContentSerializer(Optional = true)]
        public float Valuables {
            get { return this.valuables; }
            set {
                this.valuables = value;
                this.valuablesModifier = new AdditiveValueChainModifier(this.valuables, this.priority);
            }
        }

        

        float mechanics;
        [ContentSerializer(Optional = true)]
        public float Mechanics {
            get { return this.mechanics; }
            set {
                this.mechanics = value;
                this.mechanicsModifier = new AdditiveValueChainModifier(this.mechanics, this.priority);
            }
        }

        float danger;
        [ContentSerializer(Optional = true)]
        public float Danger {
            get { return this.danger; }
            set {
                this.danger = value;
                this.dangerModifier = new AdditiveValueChainModifier(this.danger, this.priority);
            }
        }

        private float hp;
        [ContentSerializer(Optional = true)]
        public float HP {
            get { return this.hp; }
            set {
                this.hp = value;
                this.hpModifier = new AdditiveValueChainModifier(this.hp, this.priority);
            }
        }

        /// <summary>
        /// Bonus-tier counterparts, used by the handle when IsEvolution is true; HPBonus is added
        /// to health directly, as HP is.
        /// </summary>
        float abundanceBonus;
        [ContentSerializer(Optional = true)]
        public float AbundanceBonus {
            get { return this.abundanceBonus; }
            set {
                this.abundanceBonus = value;
                this.abundanceModifierBonus = new AdditiveValueChainModifier(this.abundanceBonus, this.priority);
            }
        }

        float valuablesBonus;
        [ContentSerializer(Optional = true)]
        public float ValuablesBonus {
            get { return this.valuablesBonus; }
            set {
                this.valuablesBonus = value;
                this.valuablesModifierBonus = new AdditiveValueChainModifier(this.valuablesBonus, this.priority);
            }
        }

        float mechanicsBonus;
        [ContentSerializer(Optional = true)]
        public float MechanicsBonus {
            get { return this.mechanicsBonus; }
            set {
                this.mechanicsBonus = value;
                this.mechanicsModifierBonus = new AdditiveValueChainModifier(this.mechanicsBonus, this.priority);
            }
        }

        float dangerBonus;
        [ContentSerializer(Optional = true)]
        public float DangerBonus {
            get { return this.dangerBonus; }
            set {
                this.dangerBonus = value;
                this.dangerModifierBonus = new AdditiveValueChainModifier(this.dangerBonus, this.priority);
            }
        }

        float hpBonus;
        [ContentSerializer(Optional = true)]
        public float HPBonus {
            get { return this.hpBonus; }
            set {
                this.hpBonus = value;
                this.hpModifierBonus = new AdditiveValueChainModifier(this.hpBonus, this.priority);
            }
        }

        /// <summary>
        /// These stay null until the matching setter runs, or, for the abundance, valuables and
        /// mechanics pairs, until Priority is set.
        /// </summary>
        AdditiveValueChainModifier abundanceModifier;
        AdditiveValueChainModifier abundanceModifierBonus;
        AdditiveValueChainModifier mechanicsModifier;
        AdditiveValueChainModifier mechanicsModifierBonus;
        AdditiveValueChainModifier valuablesModifier;
        AdditiveValueChainModifier valuablesModifierBonus;        
        AdditiveValueChainModifier dangerModifier;
        AdditiveValueChainModifier dangerModifierBonus;
        AdditiveValueChainModifier hpModifier;
        AdditiveValueChainModifier hpModifierBonus;

        private PatchType patchType;
        [ContentSerializer(Optional = true)]
        public PatchType PatchType {
            get {
                return this.patchType;
            }
            set {
                this.patchType = value;
            }
        }
        #endregion
    }
}
