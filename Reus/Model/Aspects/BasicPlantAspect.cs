/*
 * Supplies a plant aspect whose content-loaded values become fixed boosts on the flora asset it is
 * attached to. Aspect activation calls CreateHandle, and the handle's constructor wraps each of
 * the eight values in a new AdditiveValueChainModifier at the configured priority. It adds each
 * one to the asset's matching value chain. The handle keeps those instances, so Destroy, called on
 * deactivation, removes exactly what it added. Each handle builds its own modifiers, so several
 * aspects sharing this provider each contribute separately.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Plants;
using Reus.Model.Civilizations;
using QuaviBex;
using BelreTra;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// Provides basic logic for a plant aspect. This include bonusses to flora, range etc.
    /// </summary>
    class BasicPlantAspect : PatchAspect, IPlantAspectHandleProvider
    {
        /// <summary>
        /// Filled in by the content loader through the private setters; a value left out of the
        /// content stays at zero, and its modifier then carries 0.
        /// </summary>
        private float abundance;
        private float valuables;
        private float flora;
        private float mechanics;
        private int apathyRR;
        private int toxicityRR;
        private int greedRR;
        private int floraRange;

        [ContentSerializer(Optional = true)]
        public float Abundance
        {
            get { return abundance;}
            private set { abundance = value; }

        }

        [ContentSerializer(Optional = true)]
        public float Valuables
        {
            get { return valuables; }
            private set { valuables = value; }
        }

        [ContentSerializer(Optional = true)]
        public float Mechanics
        {
            get { return mechanics;}
            private set { mechanics = value; }
        }

        [ContentSerializer(Optional = true)]
        public int ApathyRR
        {
            get { return apathyRR; }
            private set { apathyRR = value; }
        }

        [ContentSerializer(Optional = true)]
        public int GreedRR
        {
            get { return greedRR; }
            private set { greedRR = value; }
        }

        [ContentSerializer(Optional = true)]
        public int ToxicityRR
        {
            get { return toxicityRR;}
            private set { toxicityRR = value; }
        }

        [ContentSerializer(Optional = true)]
        public float Flora
        {
            get { return flora; }
            private set { flora = value; }
        }

        [ContentSerializer(Optional = true)]
        public int FloraRange
        {
            get { return floraRange; }
            private set { floraRange = value; }
        }

        /// <summary>
        /// Defaults to the aspect priority when content omits it; it is read each time a handle is
        /// created and given to all eight modifiers that handle builds.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;
        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority
        {
            get{ return priority; }
            private set { priority = value; }
        }

        /// <summary>
        /// The attached asset must be a FloraAsset, or the cast throws InvalidCastException;
        /// Aspect.Asset must also be set before activation, because the handle reads the asset's
        /// value chains at once.
        /// </summary>
        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new BasicPlantAspectHandle(this, aspect.Patch, (FloraAsset)aspect.Asset);
        }

        private class BasicPlantAspectHandle : IAspectHandle
        {
            private readonly BasicPlantAspect aspect;
            private readonly FloraAsset asset;
            private readonly Patch patch;
            private Civilization owner;
            /// <summary>
            /// The exact modifier instances added to the asset, kept so removal takes out those
            /// objects rather than new ones with equal values.
            /// </summary>
            private AdditiveValueChainModifier apathyRRBonus;
            private AdditiveValueChainModifier greedRRBonus;
            private AdditiveValueChainModifier toxicityRRBonus;
            private AdditiveValueChainModifier floraModifier;
            private AdditiveValueChainModifier floraRangeModifier;
            private AdditiveValueChainModifier abundanceModifier;
            private AdditiveValueChainModifier valuablesModifier;
            private AdditiveValueChainModifier mechanicsModifier;

            public BasicPlantAspectHandle(BasicPlantAspect aspect, Patch patch, FloraAsset asset)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
                this.owner = patch.Owner;
                // Boosts apply as soon as the handle exists, since Aspect.Activate treats creating
                // the handle as activation.
                AddBoost();
            }

            private void AddBoost()
            {
                // Example: Flora 1.5 and ApathyRR 2 give a modifier holding 1.5 in asset.Flora and
                // one holding 2 in asset.ApathyRR, both at the configured priority.
                asset.Flora.Add(floraModifier = new AdditiveValueChainModifier(aspect.Flora, aspect.Priority));
                asset.FloraRange.Add(floraRangeModifier = new AdditiveValueChainModifier(aspect.FloraRange, aspect.Priority));
                asset.Abundance.Add(abundanceModifier = new AdditiveValueChainModifier(aspect.Abundance, aspect.Priority));
                asset.Valuables.Add(valuablesModifier = new AdditiveValueChainModifier(aspect.Valuables, aspect.Priority));
                asset.Mechanics.Add(mechanicsModifier = new AdditiveValueChainModifier(aspect.Mechanics, aspect.Priority));
                asset.ApathyRR.Add(apathyRRBonus = new AdditiveValueChainModifier(aspect.ApathyRR, aspect.Priority));
                asset.GreedRR.Add(greedRRBonus = new AdditiveValueChainModifier(aspect.GreedRR, aspect.Priority));
                asset.ToxicityRR.Add(toxicityRRBonus = new AdditiveValueChainModifier(aspect.ToxicityRR, aspect.Priority));
            }

            public void RemoveBoost()
            {
                // Each chain is touched only for a modifier this handle recorded.
                if (floraModifier != null)
                    asset.Flora.Remove(floraModifier);
                if (floraRangeModifier != null)
                    asset.FloraRange.Remove(floraRangeModifier);
                if (abundanceModifier != null)
                    asset.Abundance.Remove(abundanceModifier);
                if (valuablesModifier != null)
                    asset.Valuables.Remove(valuablesModifier);
                if (mechanicsModifier != null)
                    asset.Mechanics.Remove(mechanicsModifier);
                if (apathyRRBonus != null)
                    asset.ApathyRR.Remove(apathyRRBonus);
                if (greedRRBonus != null)
                    asset.GreedRR.Remove(greedRRBonus);
                if (toxicityRRBonus != null)
                    asset.ToxicityRR.Remove(toxicityRRBonus);
            }

            /// <summary>
            /// Called by Aspect.Deactivate before it drops the handle; afterwards the asset's
            /// chains hold none of this handle's modifiers.
            /// </summary>
            public void Destroy()
            {
                RemoveBoost();
            }

            /// <summary>
            /// Reports no bonusses, whatever values were applied.
            /// </summary>
            public KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new KeyValuePair<NatureProperties, float>[0];
            }
        }
    }
}
