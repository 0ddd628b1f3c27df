namespace Reus.Model.Aspects.Animals
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;
    using Reus.Model.Aspects.Requirements;
    using Reus.Model.Civilizations;
    using Reus.Settings;
    using Reus.Settings.Model;
    using QuaviBex.Extensions;

    /// <summary>
    /// Animal aspect whose settings come from content files. It stores a flat and a bonus amount
    /// for abundance, valuables, mechanics, danger and health. Setters rebuild the matching
    /// additive modifier so that every handle reads one shared instance per stat. The nested handle
    /// applies the bonus set instead of the flat set on patches whose type equals PatchType.
    /// </summary>
    internal class PatchDependingAspect : IAnimalAspectHandleProvider
    {
        /// <summary>
        /// Backing amounts for the properties below. The Bonus variants are chosen per patch by
        /// terrain type rather than being summed with the flat ones.
        /// </summary>
        private float abundance, valuables, flora, mechanics, abundanceBonus, valuablesBonus, mechanicsBonus, floraBonus, danger, dangerBonus, hp, hpBonus;
        /// <summary>
        /// Used when the content omits Priority, and baked into every modifier built by the setters
        /// below.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;

        /// <summary>
        /// Every handle created from this aspect adds and later removes these same instances,
        /// reading the fields at the time of each call.
        /// </summary>
        private AdditiveValueChainModifier
            abundanceModifier,
            abundanceModifierBonus,
            mechanicsModifier,
            mechanicsModifierBonus,
            valuablesModifier,
            valuablesModifierBonus,
            dangerModifier,
            dangerModifierBonus,
            hpModifier,
            hpModifierBonus;

        private PatchType patchType;

        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority { get
        {
            return priority;
        } private set
        {
                priority = value;
            abundanceModifier = new AdditiveValueChainModifier(abundance, priority);
            abundanceModifierBonus = new AdditiveValueChainModifier(abundanceBonus, priority);
            valuablesModifier = new AdditiveValueChainModifier(valuables, priority);
            valuablesModifierBonus = new AdditiveValueChainModifier(valuablesBonus, priority);
            mechanicsModifier = new AdditiveValueChainModifier(mechanics, priority);
            mechanicsModifierBonus = new AdditiveValueChainModifier(mechanicsBonus, priority);
        } }

        public string Name { get; set; }

        public AspectRarity Rarity { get; set; }

        [ContentSerializer(Optional = true)]
        public IAspectRequirement[] Requirements { get; private set; }

        [ContentSerializer(Optional = true)]
        public float Abundance
        {
            get
            {
                return abundance;
            }
            set
            {
                abundance = value;
                abundanceModifier = new AdditiveValueChainModifier(abundance, priority);

            }
        }

        [ContentSerializer(Optional = true)]
        public float Valuables
        {
            get
            {
                return valuables;
            }
            set
            {
                valuables = value;
                valuablesModifier = new AdditiveValueChainModifier(valuables, priority);

            }
        }

        [ContentSerializer(Optional = true)]
        public float Mechanics
        {
            get
            {
                return mechanics;
            }
            set
            {
                mechanics = value;
                mechanicsModifier = new AdditiveValueChainModifier(mechanics, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public float Danger
        {
            get
            {
                return danger;
            }
            set
            {
                danger = value;
                dangerModifier = new AdditiveValueChainModifier(danger, priority);

            }
        }

        [ContentSerializer(Optional = true)]
        public float HP
        {
            get
            {
                return hp;
            }
            set
            {
                hp = value;
            }
        }

        [ContentSerializer(Optional = true)]
        public PatchType PatchType
        {
            get
            {
                return patchType;
            }
            set
            {
                patchType = value;
            }
        }

        [ContentSerializer(Optional = true)]
        public float AbundanceBonus
        {
            get { return abundanceBonus; }
            set
            {
                abundanceBonus = value;
                abundanceModifierBonus = new AdditiveValueChainModifier(abundanceBonus, priority);

            }
        }

        [ContentSerializer(Optional = true)]
        public float ValuablesBonus
        {
            get { return valuablesBonus; }
            set
            {
                valuablesBonus = value;
                valuablesModifierBonus = new AdditiveValueChainModifier(valuablesBonus, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public float MechanicsBonus
        {
            get { return mechanicsBonus; }
            set
            {
                mechanicsBonus = value;
                mechanicsModifierBonus = new AdditiveValueChainModifier(mechanicsBonus, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public float DangerBonus
        {
            get { return dangerBonus; }
            set
            {
                dangerBonus = value;
                dangerModifierBonus = new AdditiveValueChainModifier(dangerBonus, priority);

            }
        }

        [ContentSerializer(Optional = true)]
        public float HPBonus
        {
            get { return hpBonus; }
            set
            {
                hpBonus = value;
                hpModifierBonus = new AdditiveValueChainModifier(hpBonus, priority);

            }
        }


        /// <summary>
        /// The handle takes its patch and asset from the aspect instance. Its constructor applies
        /// the boosts and range influence at once, so creating a handle already changes the planet.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new StatDependingAspectHandle(this, aspect, aspect.Patch, aspect.Asset);
        }

        
        /// <summary>
        /// Live application of one aspect instance. It keeps the host boost and the range influence
        /// in step with terrain and owner changes through event handlers until Destroy.
        /// </summary>
        private class StatDependingAspectHandle : AnimalRangeAspectHandle
        {
            private readonly PatchDependingAspect aspect;
            private readonly NatureAsset asset;
            private readonly Patch patch;
            /// <summary>
            /// Captured once at construction; UpdateRange re-applies influence to this value.
            /// </summary>
            private Civilization owner;
            /// <summary>
            /// Health this handle last added to the asset. Removal subtracts exactly this amount,
            /// even if terrain changed in between. Example: HP 10 and HPBonus 5 on matching terrain
            /// add 15. After the terrain changes, removal takes back 15 and re-adding gives 10.
            /// </summary>
            private float addedHealth;

            public StatDependingAspectHandle(PatchDependingAspect aspect, Aspect superAspect, Patch patch, NatureAsset asset)
                : base(superAspect, patch.Planet)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                owner = patch.Owner;
                // The boost is applied before the range is computed. The type-change subscriptions
                // then cover the range as it stands at this point.
                AddAssetBoost();
                InvalidateRange();
              Range.Foreach((p) => { p.PropertyChanged[PatchProperties.Type] += OnPatchTypeChanged; });


                // Owner and terrain changes on the host patch both trigger a full refresh of range
                // influence and boost.
                patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
                patch.PropertyChanged[PatchProperties.Type] += OnPatchChanged;
            }

            /// <summary>
            /// Adds either the bonus set or the flat set, never both. On a patch whose Type equals
            /// PatchType, the three Bonus modifiers go in; otherwise the plain ones do. Danger is
            /// not part of range influence.
            /// </summary>
            protected override void AddInfluence(Patch patch)
            {
                if (!IsBonusPatchType(patch))
                {
                    patch.Abundance.Add(aspect.abundanceModifier);
                    patch.Mechanics.Add(aspect.mechanicsModifier);
                    patch.Valuables.Add(aspect.valuablesModifier);
                }
                else
                {
                    patch.Abundance.Add(aspect.abundanceModifierBonus);
                    patch.Valuables.Add(aspect.valuablesModifierBonus);
                    patch.Mechanics.Add(aspect.mechanicsModifierBonus);
                }
            }

            /// <summary>
            /// Removes both sets, so it undoes AddInfluence whichever branch that call took. This
            /// lets callers re-add after a terrain change without knowing the old type.
            /// </summary>
            protected override void RemoveInfluence(Patch patch)
            {
                patch.Abundance.Remove(aspect.abundanceModifier);
                patch.Mechanics.Remove(aspect.mechanicsModifier);
                patch.Valuables.Remove(aspect.valuablesModifier);

                patch.Abundance.Remove(aspect.abundanceModifierBonus);
                patch.Valuables.Remove(aspect.valuablesModifierBonus);
                patch.Mechanics.Remove(aspect.mechanicsModifierBonus);
            }

            /// <summary>
            /// The flat danger and HP always apply. The bonus danger and HPBonus are added on top
            /// when the asset's own patch matches PatchType; danger goes onto the handle's patch.
            /// </summary>
            public void AddAssetBoost()
            {
                patch.Danger.Add(aspect.dangerModifier);
                asset.Health += aspect.HP;
                addedHealth = aspect.HP;

                if (IsBonusPatchType(asset.Patch))
                {
                    patch.Danger.Add(aspect.dangerModifierBonus);
                    asset.Health += aspect.HPBonus;                
                    addedHealth += aspect.HPBonus;
                }
            }

            /// <summary>
            /// Both danger modifiers are removed regardless of terrain. The health taken back is
            /// the amount added by the last AddAssetBoost.
            /// </summary>
            public void RemoveAssetBoost()
            {
                patch.Danger.Remove(aspect.dangerModifier);
                patch.Danger.Remove(aspect.dangerModifierBonus);

                // Zeroing makes a repeated call subtract nothing more.
                asset.Health -= addedHealth;
                addedHealth = 0;

            }

            private bool IsBonusPatchType(Patch patch)
            {
                if (patch.Type == aspect.PatchType)
                    return true;

                return false;
            }

            /// <summary>
            /// Re-evaluates influence, then removes the boost before adding it back so the health
            /// and danger are not applied twice.
            /// </summary>
            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                UpdateRange();
                RemoveAssetBoost();
                AddAssetBoost();
            }

            private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                UpdateRange();
                RemoveAssetBoost();
                AddAssetBoost();
            }

            /// <summary>
            /// Raised by any patch that was in range when the handle was built. A terrain change
            /// there can switch that patch between the flat and bonus sets.
            /// </summary>
            private void OnPatchTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {

                UpdateRange();
                RemoveAssetBoost();
                AddAssetBoost();
            }

            /// <summary>
            /// Remove-then-add on each patch re-runs the bonus check against current terrain.
            /// Modifiers left from the previous type are dropped and the right set is applied once.
            /// </summary>
            public void UpdateRange()
            {
                foreach (var p in Range)
                {
                    RemoveInfluence(p);
                    AddInfluence(p);                  
                }

                RemoveInfluence(owner);
                AddInfluence(owner);
            }

            /// <summary>
            /// Destroy undoes the host boost, removes range influence and drops event subscriptions.
            /// </summary>
            public override void Destroy()
            {
                // The boost is undone first, then the handlers are detached from the same range
                // and host patch they were attached to. base.Destroy runs last.
                RemoveAssetBoost();
                Range.Foreach((p) => { p.PropertyChanged[PatchProperties.Type] -= OnPatchTypeChanged; });
                patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
                patch.PropertyChanged[PatchProperties.Type] -= OnPatchChanged;
                base.Destroy();
            }


        }
    }
}
