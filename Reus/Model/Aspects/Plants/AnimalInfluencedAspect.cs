/*
 * Supplies a plant aspect with two sets of bonusses and chooses between them by how many animal
 * sources influence the patch. The provider holds fourteen modifiers, a base set and a set marked
 * 1, and every handle made from it adds those same shared instances. A handle applies the base set
 * while the patch's animal source count is below NrAnimals and set 1 once it reaches it. The flora
 * modifier goes on the asset and the rest on the patch. Each change to the patch's influencing
 * animal sources removes the current set and selects again, until Destroy unsubscribes.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Civilizations;
using QuaviBex;

namespace Reus.Model.Aspects.Plants
{
    /// <summary>
    /// Provides the logic for a plant aspect whose bonusses depend on the number of animals influencing its patch.
    /// </summary>
    class AnimalInfluencedAspect : PatchAspect, IPlantAspectHandleProvider
    {
        /// <summary>
        /// Modifiers live on the provider rather than on the handle, so each value is stored once
        /// and the getters report it by reading the modifier's Value.
        /// </summary>
        private AdditiveValueChainModifier abundanceModifier;
        private AdditiveValueChainModifier abundanceModifier1;
        private AdditiveValueChainModifier apathyRRModifier;
        private AdditiveValueChainModifier apathyRRModifier1;
        private AdditiveValueChainModifier floraModifier;
        private AdditiveValueChainModifier floraModifier1;
        private AdditiveValueChainModifier greedRRModifier;
        private AdditiveValueChainModifier greedRRModifier1;
        private AdditiveValueChainModifier mechanicsModifier;
        private AdditiveValueChainModifier mechanicsModifier1;
        private AdditiveValueChainModifier toxicityRRModifier;
        private AdditiveValueChainModifier toxicityRRModifier1;
        private AdditiveValueChainModifier valuablesModifier;
        private AdditiveValueChainModifier valuablesModifier1;

        /// <summary>
        /// Threshold for set 1; when omitted from content it is 0, and because a collection count
        /// is never below 0, every handle then uses set 1.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int NrAnimals { get; private set; }

        [ContentSerializer(Optional = true)]
        public float Abundance
        {
            get
               { return abundanceModifier.Value; }
           // Setting a value swaps in a new modifier at the current priority instead of changing
           // the old one. Values must therefore be set before any handle exists, since removal
           // takes out whatever instance the field holds at that time.
           private set
           {
                abundanceModifier = new AdditiveValueChainModifier(value, priority);
           }
        }

        [ContentSerializer(Optional = true)]
        public float Valuables
        { get { return valuablesModifier.Value; }
          private set
          {
              valuablesModifier = new AdditiveValueChainModifier(value, priority);
          }
        }

        [ContentSerializer(Optional = true)]
        public float Mechanics
        { get { return mechanicsModifier.Value; }
          private set
          {
              mechanicsModifier = new AdditiveValueChainModifier(value, priority);
          }
        }



        [ContentSerializer(Optional = true)]
        public int ApathyRR
        {
           // The cast truncates the modifier's value toward zero; a value set from an int reads
           // back unchanged, for example 2 stays 2.
           get { return (int)apathyRRModifier.Value; }
           private set
           {
               apathyRRModifier = new AdditiveValueChainModifier(value, priority);
           }
        }


        /// <summary>
        /// Read and set the same way as ApathyRR.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int GreedRR
        { get { return (int)greedRRModifier.Value; }
          private set
          {
              greedRRModifier = new AdditiveValueChainModifier(value, priority);
          }
        }

        [ContentSerializer(Optional = true)]
        public int ToxicityRR
        { get { return (int)toxicityRRModifier.Value; }
          private set
          {
              toxicityRRModifier = new AdditiveValueChainModifier(value, priority);
          }
        }

        [ContentSerializer(Optional = true)]
        public float Flora
        { get { return floraModifier.Value; }
          private set { floraModifier = new AdditiveValueChainModifier(value, priority); }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the zero-valued modifiers made
        /// there already carry the aspect priority.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;
        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority
        {
            get { return priority;}
            // Pushes the new priority onto all fourteen existing modifiers. The result is the same
            // whether the loader sets Priority before the values, when new modifiers pick up the
            // field, or after them, when existing ones are updated.
            private set
            {
                priority = value;
                abundanceModifier.Priority = priority;
                abundanceModifier1.Priority = priority;
                valuablesModifier.Priority = priority;
                valuablesModifier1.Priority = priority;
                mechanicsModifier.Priority = priority;
                mechanicsModifier1.Priority = priority;
                floraModifier.Priority = priority;
                floraModifier1.Priority = priority;
                apathyRRModifier.Priority = priority;
                greedRRModifier.Priority = priority;
                toxicityRRModifier.Priority = priority;
                apathyRRModifier1.Priority = priority;
                greedRRModifier1.Priority = priority;
                toxicityRRModifier1.Priority = priority;

            }
        }

        /// <summary>
        /// Creates every modifier at zero so the getters and the Priority setter never meet a null
        /// field when content leaves values out, and an omitted bonus still has an instance to add
        /// and remove.
        /// </summary>
        public AnimalInfluencedAspect()
        {
            abundanceModifier = new AdditiveValueChainModifier(0.0f, priority);
            abundanceModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            mechanicsModifier = new AdditiveValueChainModifier(0.0f, priority);
            mechanicsModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            valuablesModifier = new AdditiveValueChainModifier(0.0f, priority);
            valuablesModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            floraModifier = new AdditiveValueChainModifier(0.0f, priority);
            floraModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            apathyRRModifier = new AdditiveValueChainModifier(0.0f, priority);
            greedRRModifier = new AdditiveValueChainModifier(0.0f, priority);
            toxicityRRModifier = new AdditiveValueChainModifier(0.0f, priority);
            apathyRRModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            greedRRModifier1 = new AdditiveValueChainModifier(0.0f, priority);
            toxicityRRModifier1 = new AdditiveValueChainModifier(0.0f, priority);
        }

        /// <summary>
        /// Set 1 counterparts, applied in place of the base values once the animal threshold is
        /// met; each setter likewise swaps in a new modifier.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float AbundanceBonus1
        {
            get
            { return abundanceModifier1.Value; }
            private set
            {
                abundanceModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }
 
        [ContentSerializer(Optional = true)]
        public float ValuablesBonus1
        {
            get
            { return valuablesModifier1.Value; }
            private set
            {
                valuablesModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public float MechanicsBonus1
        {
            get
            { return mechanicsModifier1.Value; }
            private set
            {
                mechanicsModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }



        [ContentSerializer(Optional = true)]
        public int ApathyRR1
        {
            get
            { return (int)apathyRRModifier1.Value; }
            private set
            {
                apathyRRModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }


        [ContentSerializer(Optional = true)]
        public int GreedRR1
        {
            get
            { return (int)greedRRModifier1.Value; }
            private set
            {
                greedRRModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public int ToxicityRR1
        {
            get
            { return (int)toxicityRRModifier1.Value; }
            private set
            {
                toxicityRRModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }

        [ContentSerializer(Optional = true)]
        public float FloraBonus1
        {
            get
            { return floraModifier1.Value; }
            private set
            {
                floraModifier1 = new AdditiveValueChainModifier(value, priority);
            }
        }

        /// <summary>
        /// The attached asset must be a FloraAsset, or the cast throws InvalidCastException; the
        /// aspect's own patch is passed on, and its animal count decides which set applies.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new AnimalInfluencedAspectHandle(this, aspect.Patch, (FloraAsset)aspect.Asset);
        }

        /// <summary>
        /// Handle for one activation; it borrows the provider's modifiers instead of creating its
        /// own.
        /// </summary>
        private class AnimalInfluencedAspectHandle : IAspectHandle
        {
            private readonly FloraAsset asset;

            private readonly AnimalInfluencedAspect aspect;

            private readonly Patch patch;

            /// <summary>
            /// Names the set currently added, so removal takes out the same instances that AddBoost
            /// used.
            /// </summary>
            private bool useSet1;

            private Civilization owner;

            public AnimalInfluencedAspectHandle(AnimalInfluencedAspect aspect, Patch patch, FloraAsset asset)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                // Starts from the base set, because SelectBoosts can only turn the flag on.
                this.useSet1 = false;
                this.owner = patch.Owner;
                SelectBoosts();
                // Listens only to the influencing animal sources property, so other patch changes
                // leave the chosen set in place.
                patch.PropertyChanged[PatchProperties.InfluencingAnimalSources] +=
                        OnInfluenceChanged;
            }


            public void Destroy()
            {
                // Unsubscribes before removing, so a later change to the patch cannot re-add
                // boosts for a handle that Aspect.Deactivate has dropped.
                patch.PropertyChanged[PatchProperties.InfluencingAnimalSources] -=
                        OnInfluenceChanged;
                RemoveBoosts();
            }

            /// <summary>
            /// Reports no bonusses, whichever set is applied.
            /// </summary>
            public System.Collections.Generic.KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new System.Collections.Generic.KeyValuePair<NatureProperties, float>[0];
            }

            private void SelectBoosts()
            {
                // Example with NrAnimals 2: one animal source leaves useSet1 false and adds the
                // base set; two or three sources set it true and add set 1.
                if (patch.InfluencingAnimalSources.Count >= aspect.NrAnimals)
                    useSet1 = true;
                AddBoost();
            }

            private void RemoveBoosts()
            {
                // useSet1 still reflects the set that was added, so the matching modifiers are
                // removed before the flag is reset.
                RemoveBoost();
                // Clearing the flag is what lets SelectBoosts fall back to the base set when the
                // animal count drops below NrAnimals.
                if (useSet1)
                   useSet1 = false;
            }

            /// <summary>
            /// Every change takes out the current set and selects again, even when the count stays
            /// on the same side of NrAnimals. The removal must come first, while useSet1 still
            /// names the set that was added.
            /// </summary>
            private void OnInfluenceChanged(object sender,
                PropertyChangedEventArgs<PatchProperties> e)
            {
                RemoveBoosts();
                SelectBoosts();
            }

            private void AddBoost()
            {
                if (useSet1)
                {
                    // Flora goes on the asset's chain, but the other six bonusses go on the
                    // patch's chains.
                    asset.Flora.Add(aspect.floraModifier1);
                    patch.Abundance.Add(aspect.abundanceModifier1);
                    patch.Valuables.Add(aspect.valuablesModifier1);
                    patch.Mechanics.Add(aspect.mechanicsModifier1);
                    patch.ApathyRR.Add(aspect.apathyRRModifier1);
                    patch.GreedRR.Add(aspect.greedRRModifier1);
                    patch.ToxicityRR.Add(aspect.toxicityRRModifier1);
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

            private void RemoveBoost()
            {
               // Mirrors AddBoost chain for chain, choosing the set by the same flag.
               if (useSet1)
               {
                   asset.Flora.Remove(aspect.floraModifier1);
                   patch.Abundance.Remove(aspect.abundanceModifier1);
                   patch.Valuables.Remove(aspect.valuablesModifier1);
                   patch.Mechanics.Remove(aspect.mechanicsModifier1);
                   patch.ApathyRR.Remove(aspect.apathyRRModifier1);
                   patch.GreedRR.Remove(aspect.greedRRModifier1);
                   patch.ToxicityRR.Remove(aspect.toxicityRRModifier1);
               }
               else
               {
                   asset.Flora.Remove(aspect.floraModifier);
                   patch.Abundance.Remove(aspect.abundanceModifier);
                   patch.Valuables.Remove(aspect.valuablesModifier);
                   patch.Mechanics.Remove(aspect.mechanicsModifier);
                   patch.ApathyRR.Remove(aspect.apathyRRModifier);
                   patch.GreedRR.Remove(aspect.greedRRModifier);
                   patch.ToxicityRR.Remove(aspect.toxicityRRModifier);
               }
            }
        }
    }
}
