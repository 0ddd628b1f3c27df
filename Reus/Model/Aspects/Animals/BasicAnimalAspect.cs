/*
 * Defines an animal aspect, loaded through the XNA content pipeline, that adds fixed amounts to
 * the stats of the nature asset it sits on. Each stat setter stores its value and wraps it in an
 * additive value-chain modifier at the current priority. CreateHandle builds a handle that
 * attaches the abundance, mechanics, valuables and danger modifiers to the asset and adds HP to
 * its health. Destroying the handle detaches those same modifier objects and subtracts the HP
 * again. The modifier objects are shared by every handle this aspect creates.
 */
using System.Collections.Generic;
using QuaviBex;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Requirements;
using Reus.Settings.Model;

namespace Reus.Model.Aspects.Animals {
    internal class BasicAnimalAspect : IAnimalAspectHandleProvider, IAspectHandleProvider, INamedObject {

        #region Priority
        /// <summary>
        /// Defaults to the aspect priority, so content that omits Priority still gets modifiers at
        /// that level.
        /// </summary>
        ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;

        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority {
            get { return this.priority; }
            // Rebuilds these modifiers with the new priority. Each stat setter also builds from
            // the current priority, so stats and Priority can load in either order and still end
            // with the same modifiers here.
            private set { 
                this.priority = value;

                this.abundanceModifier = new AdditiveValueChainModifier(this.abundance, this.priority);
                this.apathyRRModifier = new AdditiveValueChainModifier(this.apathyRR, this.priority);
                this.valuablesModifier = new AdditiveValueChainModifier(this.valuables, this.priority);
                this.greedRRModifier = new AdditiveValueChainModifier(this.greedRR, this.priority);
                this.mechanicsModifier = new AdditiveValueChainModifier(this.mechanics, this.priority);
                this.toxicityRRModifier = new AdditiveValueChainModifier(this.toxicityRR, this.priority);
                this.dangerModifier = new AdditiveValueChainModifier(this.danger, this.priority);


            }
        }        
        #endregion

        public string Name { get; set; }
        public AspectRarity Rarity { get; set; }
        /// <summary>
        /// Optional in content, so it stays null when the entry lists no requirements.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public IAspectRequirement[] Requirements { get; private set; }

        #region IAspectHandleProvider Members

        /// <summary>
        /// Only the aspect's asset is passed on; this handle does not use the planet argument.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet) {
            return new StatDependingAspectHandle(this, aspect.Asset);            
        }

        #endregion

        /// <summary>
        /// Applies the aspect to one asset for the handle's lifetime: the constructor attaches and
        /// Destroy detaches, with no range or event listeners involved.
        /// </summary>
        private class StatDependingAspectHandle : IAspectHandle {
            private readonly NatureAsset asset;
            private readonly BasicAnimalAspect aspect;

            public StatDependingAspectHandle(BasicAnimalAspect aspect, NatureAsset asset) {
                this.aspect = aspect;
                this.asset = asset;
                
                asset.Abundance.Add(aspect.abundanceModifier);        
                asset.Mechanics.Add(aspect.mechanicsModifier);
                asset.Valuables.Add(aspect.valuablesModifier);
                asset.Danger.Add(aspect.dangerModifier);
                // HP goes straight onto Health rather than through a modifier, so Destroy must
                // subtract the same amount; for example, Health 10 with HP 3 becomes 13 here and
                // returns to 10 on Destroy.
                asset.Health += aspect.HP;
            }

            public void Destroy() {
                // Removal goes by object reference, so these must be the same modifier objects the
                // constructor added; a stat setter run between the two would replace the field and
                // leave the earlier modifier attached.
                asset.Abundance.Remove(aspect.abundanceModifier);
                asset.Mechanics.Remove(aspect.mechanicsModifier);
                asset.Valuables.Remove(aspect.valuablesModifier);
                asset.Danger.Remove(aspect.dangerModifier);
                asset.Health -= aspect.HP;
            }
        }

        #region IAnimalAspectHandleProvider Members

        float abundance;
        [ContentSerializer(Optional = true)]
        public float Abundance {
            get { return this.abundance; }
            // Setting a stat replaces the modifier object rather than changing it, so value chains
            // that already hold the old object keep it.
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

        float apathyRR;
        [ContentSerializer(Optional = true)]
        public float ApathyRR {
            get { return this.apathyRR; }
            set {
                this.apathyRR = value;
                this.apathyRRModifier = new AdditiveValueChainModifier(this.apathyRR, this.priority);
            }
        }

        float greedRR;
        [ContentSerializer(Optional = true)]
        public float GreedRR {
            get { return this.greedRR; }
            set {
                this.greedRR = value;
                this.greedRRModifier = new AdditiveValueChainModifier(this.greedRR, this.priority);
            }
        }

        float toxicityRR;
        [ContentSerializer(Optional = true)]
        public float ToxicityRR {
            get { return this.toxicityRR; }
            set {
                this.toxicityRR = value;
                this.toxicityRRModifier = new AdditiveValueChainModifier(this.toxicityRR, this.priority);
            }
        }

        /// <summary>
        /// Each field stays null until its stat's setter runs, or, for all but hpModifier, until
        /// Priority is set.
        /// </summary>
        AdditiveValueChainModifier abundanceModifier;
        AdditiveValueChainModifier apathyRRModifier;
        AdditiveValueChainModifier valuablesModifier;
        AdditiveValueChainModifier greedRRModifier;
        AdditiveValueChainModifier mechanicsModifier;
        AdditiveValueChainModifier toxicityRRModifier;
        AdditiveValueChainModifier dangerModifier;
        AdditiveValueChainModifier hpModifier;

        [ContentSerializer(Optional = true)]
        public PatchType PatchType {
            get;
            set;
        }
        #endregion
    }
}
