/*
 * A plant aspect that adds additive modifiers to a patch's Abundance, Valuables, Mechanics,
 * ApathyRR, GreedRR and ToxicityRR chains and to its flora asset's Flora chain. It holds three
 * sets of seven modifiers: a default set and two bonus sets, each bonus set tied to a patch type.
 * The content properties write straight into the modifiers that the constructor creates. Each
 * handle from CreateHandle adds the set that matches its patch's current type and listens for type
 * changes so it can swap sets. Destroy takes the active set back out.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;
using QuaviBex;
using System;
using System.Collections.Generic;

namespace Reus.Model.Aspects.Plants
{
    internal class PatchTypeInfluencedAspect : PatchAspect, IPlantAspectHandleProvider
    {
        #region default values
        /// <summary>
        /// The initializer runs before the constructor body, so all 21 modifiers start at this
        /// priority unless content later sets Priority.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;

        /// <summary>
        /// Default set, used when the patch type matches neither BonusType1 nor BonusType2. Each
        /// field is one modifier object, and every handle of this aspect adds that same object to
        /// its own chains.
        /// </summary>
        private AdditiveValueChainModifier abundanceModifier;
        private AdditiveValueChainModifier valuablesModifier;
        private AdditiveValueChainModifier mechanicsModifier;
        private AdditiveValueChainModifier apathyRRModifier;
        private AdditiveValueChainModifier greedRRModifier;
        private AdditiveValueChainModifier toxicityRRModifier;
        private AdditiveValueChainModifier floraModifier;

        /// <summary>
        /// The property is only a view onto its modifier, so the modifier must already exist when
        /// content sets it. The constructor guarantees this by creating every modifier first.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Abundance
        {
            get
            {
                return abundanceModifier.Value;
            }
            private set
            {
                abundanceModifier.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Valuables
        {
            get
            {
                return valuablesModifier.Value;
            }
            private set
            {
                valuablesModifier.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Mechanics
        {
            get
            {
                return mechanicsModifier.Value;
            }
            private set
            {
                mechanicsModifier.Value = value;
            }
        }
        /// <summary>
        /// The setter stores the int as the modifier's float value. The getter casts back with
        /// truncation toward zero, so a value set here reads back unchanged, while a stored 2.7
        /// would read as 2.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ApathyRR
        {
            get
            {
                return (int)apathyRRModifier.Value;
            }
            private set
            {
                apathyRRModifier.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int GreedRR
        {
            get
            {
                return (int)greedRRModifier.Value;
            }
            private set
            {
                greedRRModifier.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ToxicityRR
        {
            get
            {
                return (int)toxicityRRModifier.Value;
            }
            private set
            {
                toxicityRRModifier.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float Flora
        {
            get
            {
                return floraModifier.Value;
            }
            private set
            {
                floraModifier.Value = value;
            }
        }
        #endregion

        #region boost 1
        /// <summary>
        /// Compared with the patch's Type when a handle selects its set. This type is tested before
        /// BonusType2, so if both bonus types equal the patch type, set 1 wins.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public PatchType BonusType1 { get; private set; }
        private AdditiveValueChainModifier abundanceModifier1;
        private AdditiveValueChainModifier valuablesModifier1;
        private AdditiveValueChainModifier mechanicsModifier1;
        private AdditiveValueChainModifier apathyRRModifier1;
        private AdditiveValueChainModifier greedRRModifier1;
        private AdditiveValueChainModifier toxicityRRModifier1;
        private AdditiveValueChainModifier floraModifier1;

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float AbundanceBonus1
        {
            get
            {
                return abundanceModifier1.Value;
            }
            private set
            {
                abundanceModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float ValuablesBonus1
        {
            get
            {
                return valuablesModifier1.Value;
            }
            private set
            {
                valuablesModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float MechanicsBonus1
        {
            get
            {
                return mechanicsModifier1.Value;
            }
            private set
            {
                mechanicsModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ApathyRR1
        {
            get
            {
                return (int)apathyRRModifier1.Value;
            }
            private set
            {
                apathyRRModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int GreedRR1
        {
            get
            {
                return (int)greedRRModifier1.Value;
            }
            private set
            {
                greedRRModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ToxicityRR1
        {
            get
            {
                return (int)toxicityRRModifier1.Value;
            }
            private set
            {
                toxicityRRModifier1.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float FloraBonus1
        {
            get
            {
                return floraModifier1.Value;
            }
            private set
            {
                floraModifier1.Value = value;
            }
        }
        #endregion

        #region boost 2
        /// <summary>
        /// Only consulted when the patch type does not equal BonusType1.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public PatchType BonusType2 { get; private set; }
        private AdditiveValueChainModifier abundanceModifier2;
        private AdditiveValueChainModifier valuablesModifier2;
        private AdditiveValueChainModifier mechanicsModifier2;
        private AdditiveValueChainModifier apathyRRModifier2;
        private AdditiveValueChainModifier greedRRModifier2;
        private AdditiveValueChainModifier toxicityRRModifier2;
        private AdditiveValueChainModifier floraModifier2;

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float AbundanceBonus2
        {
            get
            {
                return abundanceModifier2.Value;
            }
            private set
            {
                abundanceModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float ValuablesBonus2
        {
            get
            {
                return valuablesModifier2.Value;
            }
            private set
            {
                valuablesModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float MechanicsBonus2
        {
            get
            {
                return mechanicsModifier2.Value;
            }
            private set
            {
                mechanicsModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ApathyRR2
        {
            get
            {
                return (int)apathyRRModifier2.Value;
            }
            private set
            {
                apathyRRModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int GreedRR2
        {
            get
            {
                return (int)greedRRModifier2.Value;
            }
            private set
            {
                greedRRModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public int ToxicityRR2
        {
            get
            {
                return (int)toxicityRRModifier2.Value;
            }
            private set
            {
                toxicityRRModifier2.Value = value;
            }
        }
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public float FloraBonus2
        {
            get
            {
                return floraModifier2.Value;
            }
            private set
            {
                floraModifier2.Value = value;
            }
        }
        #endregion

        /// <summary>
        /// Setting this copies the new priority onto all 21 modifiers, both those in use and those
        /// not. Chains that already hold a modifier see the new priority on the same object.
        /// </summary>
        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority
        {
            get
            {
                return priority;
            }
            private set
            {
                priority = value;
                abundanceModifier.Priority = priority;
                abundanceModifier1.Priority = priority;
                abundanceModifier2.Priority = priority;
                valuablesModifier.Priority = priority;
                valuablesModifier1.Priority = priority;
                valuablesModifier2.Priority = priority;
                mechanicsModifier.Priority = priority;
                mechanicsModifier1.Priority = priority;
                mechanicsModifier2.Priority = priority;
                floraModifier.Priority = priority;
                floraModifier1.Priority = priority;
                floraModifier2.Priority = priority;
                apathyRRModifier.Priority = priority;
                apathyRRModifier1.Priority = priority;
                apathyRRModifier2.Priority = priority;
                greedRRModifier.Priority = priority;
                greedRRModifier1.Priority = priority;
                greedRRModifier2.Priority = priority;
                toxicityRRModifier.Priority = priority;
                toxicityRRModifier1.Priority = priority;
                toxicityRRModifier2.Priority = priority;
            }
        }

        /// <summary>
        /// Creates each modifier with value 0 and the default priority before any content property
        /// is set. That order makes a property missing from content leave its modifier at 0.
        /// </summary>
        public PatchTypeInfluencedAspect()
            : base()
        {
            this.abundanceModifier = new AdditiveValueChainModifier(0, priority);
            this.abundanceModifier1 = new AdditiveValueChainModifier(0, priority);
            this.abundanceModifier2 = new AdditiveValueChainModifier(0, priority);

            this.valuablesModifier = new AdditiveValueChainModifier(0, priority);
            this.valuablesModifier1 = new AdditiveValueChainModifier(0, priority);
            this.valuablesModifier2 = new AdditiveValueChainModifier(0, priority);

            this.mechanicsModifier = new AdditiveValueChainModifier(0, priority);
            this.mechanicsModifier1 = new AdditiveValueChainModifier(0, priority);
            this.mechanicsModifier2 = new AdditiveValueChainModifier(0, priority);

            this.floraModifier = new AdditiveValueChainModifier(0, priority);
            this.floraModifier1 = new AdditiveValueChainModifier(0, priority);
            this.floraModifier2 = new AdditiveValueChainModifier(0, priority);

            this.apathyRRModifier = new AdditiveValueChainModifier(0, priority);
            this.apathyRRModifier1 = new AdditiveValueChainModifier(0, priority);
            this.apathyRRModifier2 = new AdditiveValueChainModifier(0, priority);

            this.greedRRModifier = new AdditiveValueChainModifier(0, priority);
            this.greedRRModifier1 = new AdditiveValueChainModifier(0, priority);
            this.greedRRModifier2 = new AdditiveValueChainModifier(0, priority);

            this.toxicityRRModifier = new AdditiveValueChainModifier(0, priority);
            this.toxicityRRModifier1 = new AdditiveValueChainModifier(0, priority);
            this.toxicityRRModifier2 = new AdditiveValueChainModifier(0, priority);
        }

        /// <summary>
        /// The aspect's Asset is cast to FloraAsset. Any other non-null type throws
        /// InvalidCastException, and a null Asset passes through as null. The new handle adds its
        /// boost to aspect.Patch before this returns.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new PatchTypeInfluencedAspectHandle(this, aspect.Patch, (FloraAsset)aspect.Asset);
        }

        /// <summary>
        /// One handle per placed aspect. It tracks which of the three modifier sets it has added to
        /// its patch and asset so it can later remove that exact set.
        /// </summary>
        private class PatchTypeInfluencedAspectHandle : IAspectHandle
        {
            FloraAsset asset;
            PatchTypeInfluencedAspect aspect;
            Patch patch;
            /// <summary>
            /// At most one of these is true. Both false means the default set is the active one.
            /// </summary>
            bool useSet1, useSet2;

            public PatchTypeInfluencedAspectHandle(PatchTypeInfluencedAspect aspect, Patch patch, FloraAsset asset)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;

                // SelectBoosts only ever sets a flag to true, so both must start false or a stale
                // flag could select the wrong set.
                this.useSet1 = false;
                this.useSet2 = false;

                // The set is added before subscribing. A type change therefore always finds a set
                // already in place to remove.
                SelectBoosts();

                // Fires OnPatchChanged on each change of the patch's Type, keeping the active set
                // matched to the current type.
                patch.PropertyChanged[PatchProperties.Type] += OnPatchChanged;
            }

            /// <summary>
            /// Unsubscribes first so no type change can re-add a set after the removal. It then
            /// removes whichever set is currently active.
            /// </summary>
            public void Destroy()
            {
                patch.PropertyChanged[PatchProperties.Type] -= OnPatchChanged;
                RemoveBoosts();
            }

            /// <summary>
            /// Picks a set from the current patch type and adds it. Example: if the patch type
            /// equals BonusType2 but not BonusType1, useSet2 becomes true and AddBoost adds the
            /// seven modifiers ending in 2. If neither matches, both flags stay false and the
            /// default set is added. This relies on both flags being false on entry.
            /// </summary>
            private void SelectBoosts()
            {
                if (patch.Type == aspect.BonusType1)
                {
                    this.useSet1 = true;
                }
                else if (patch.Type == aspect.BonusType2)
                {
                    this.useSet2 = true;
                }

                AddBoost();
            }

            /// <summary>
            /// RemoveBoost must run before the flags are cleared, since it reads useSet1 and useSet2 to
            /// pick the set that AddBoost added. Clearing first would remove the default set
            /// instead and leave the boost set in the chains.
            /// </summary>
            private void RemoveBoosts()
            {
                RemoveBoost();

                // After this, both flags are false again, which is the state SelectBoosts expects.
                if (this.useSet1)
                {
                    this.useSet1 = false;
                }
                else if (this.useSet2)
                {
                    this.useSet2 = false;
                }
            }

            /// <summary>
            /// Order matters: the old set is removed while the flags still describe it. Only then
            /// is a new set chosen from the new type. If the type changes but keeps the same match,
            /// the same set is removed and added again.
            /// </summary>
            private void OnPatchChanged(Object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                RemoveBoosts();
                SelectBoosts();
            }

            /// <summary>
            /// Adds exactly one set: its flora modifier goes to the asset's Flora chain and its six
            /// patch modifiers go to the patch's matching chains. The useSet1 check comes first, so
            /// useSet1 takes precedence even if both flags were true.
            /// </summary>
            private void AddBoost()
            {
                // Unlike RemoveBoost, this branch uses asset without a null check.
                if (useSet1)
                {
                    asset.Flora.Add(aspect.floraModifier1);
                    
                    patch.Abundance.Add(aspect.abundanceModifier1);
                    patch.Valuables.Add(aspect.valuablesModifier1);
                    patch.Mechanics.Add(aspect.mechanicsModifier1);
                    patch.ApathyRR.Add(aspect.apathyRRModifier1);
                    patch.GreedRR.Add(aspect.greedRRModifier1);
                    patch.ToxicityRR.Add(aspect.toxicityRRModifier1);
                }
                else if (useSet2)
                {
                    asset.Flora.Add(aspect.floraModifier2);

                    patch.Abundance.Add(aspect.abundanceModifier2);
                    patch.Valuables.Add(aspect.valuablesModifier2);
                    patch.Mechanics.Add(aspect.mechanicsModifier2);
                    patch.ApathyRR.Add(aspect.apathyRRModifier2);
                    patch.GreedRR.Add(aspect.greedRRModifier2);
                    patch.ToxicityRR.Add(aspect.toxicityRRModifier2);
                }
                else
                {
                    asset.Flora.Add(aspect.floraModifier);

                    patch.Abundance.Add(aspect.abundanceModifier);
                    patch.Valuables.Add(aspect.valuablesModifier);
                    patch.Mechanics.Add(aspect.mechanicsModifier);
                    patch.ApathyRR.Add(aspect.apathyRRModifier);
                    patch.GreedRR.Add(aspect.greedRRModifier);
                    patch.ToxicityRR.Add(aspect.toxicityRRModifier);
                }
            }

            /// <summary>
            /// This must see the same useSet1 and useSet2 values that AddBoost saw, or it removes
            /// modifiers from the wrong set. A null asset skips only the flora removal; the patch
            /// values are still removed.
            /// </summary>
            private void RemoveBoost()
            {
                // Uses the same branch order as AddBoost, so with unchanged flags it removes
                // exactly the objects that were added.
                if (useSet1)
                {
                    if (asset != null)
                    {
                        asset.Flora.Remove(aspect.floraModifier1);
                    }

                    patch.Abundance.Remove(aspect.abundanceModifier1);
                    patch.Valuables.Remove(aspect.valuablesModifier1);
                    patch.Mechanics.Remove(aspect.mechanicsModifier1);
                    patch.ApathyRR.Remove(aspect.apathyRRModifier1);
                    patch.GreedRR.Remove(aspect.greedRRModifier1);
                    patch.ToxicityRR.Remove(aspect.toxicityRRModifier1);
                }
                else if (useSet2)
                {
                    if (asset != null)
                    {
                        asset.Flora.Remove(aspect.floraModifier2);
                    }

                    patch.Abundance.Remove(aspect.abundanceModifier2);
                    patch.Valuables.Remove(aspect.valuablesModifier2);
                    patch.Mechanics.Remove(aspect.mechanicsModifier2);
                    patch.ApathyRR.Remove(aspect.apathyRRModifier2);
                    patch.GreedRR.Remove(aspect.greedRRModifier2);
                    patch.ToxicityRR.Remove(aspect.toxicityRRModifier2);
                }
                else
                {
                    if (asset != null)
                    {
                        asset.Flora.Remove(aspect.floraModifier);
                    }

                    patch.Abundance.Remove(aspect.abundanceModifier);
                    patch.Valuables.Remove(aspect.valuablesModifier);
                    patch.Mechanics.Remove(aspect.mechanicsModifier);
                    patch.ApathyRR.Remove(aspect.apathyRRModifier);
                    patch.GreedRR.Remove(aspect.greedRRModifier);
                    patch.ToxicityRR.Remove(aspect.toxicityRRModifier);
                }
            }

            /// <summary>
            /// Returns a new empty array on each call, so this handle reports no active bonuses
            /// through this method.
            /// </summary>
            public KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new KeyValuePair<NatureProperties, float>[0];
            }
        }
    }
}
