/*
 * Boosts a single mine. Each handle created for an aspect adds six modifiers to the value chains
 * of the aspect's mine asset, built from this aspect's content-loaded amounts and priority, and
 * takes them off again when the handle is told to remove its boost or is destroyed. The class
 * lists IAspectHandleProvider again, so calls through that interface reach the hiding CreateHandle
 * below and build this handle. Calls through a PatchAspect reference still get the base Handle
 * with its patch and civilization hooks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Minerals;
using Reus.Model.Civilizations;
using Reus.Model.Mines;
using QuaviBex;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// An aspect that boosts mines.
    /// </summary>
    internal class BasicMineAspect : PatchAspect, IMineralAspectHandleProvider, IAspectHandleProvider, INamedObject
    {
        #region IAspectHandleProvider Members

        /// <summary>
        /// Hides PatchAspect.CreateHandle rather than overriding it, and ignores the planet. The
        /// patch comes from the aspect itself, and the asset is cast to MineAsset, so an aspect
        /// whose asset is not a mine throws InvalidCastException here. The handle's constructor
        /// applies the boost at once.
        /// </summary>
        public new IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            return new BasicMineAspectHandle(this, aspect.Patch, (MineAsset)aspect.Asset);
        }

        private class BasicMineAspectHandle : IAspectHandle
        {
            #region IAspectHandle Members

            /// <summary>
            /// Passes each stored modifier instance back to the chain it was added to. The fields
            /// keep their references afterwards.
            /// </summary>
            public void RemoveBoost()
            {
                if (abundanceBonus != null)
                {
                    asset.Abundance.Remove(abundanceBonus);
                }

                if (valuablesBonus != null)
                {
                    asset.Valuables.Remove(valuablesBonus);
                }

                if (mechanicsBonus != null)
                {
                    asset.Mechanics.Remove(mechanicsBonus);
                }

                if (apathyRRBonus != null)
                {
                    asset.ApathyRR.Remove(apathyRRBonus);
                }

                if (greedRRBonus != null)
                {
                    asset.GreedRR.Remove(greedRRBonus);
                }

                if (toxicityRRBonus != null)
                {
                    asset.ToxicityRR.Remove(toxicityRRBonus);
                }
            }

            /// <summary>
            /// Destroying only undoes the modifiers, because this handle attaches no event
            /// handlers.
            /// </summary>
            public void Destroy()
            {
                RemoveBoost();
            }

            /// <summary>
            /// Always returns an empty array, so the six modifiers this handle applies are not
            /// reported through this call.
            /// </summary>
            public KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new KeyValuePair<NatureProperties, float>[0];
            }

            #endregion

            /// <summary>
            /// The fields are assigned before AddBoost runs, because AddBoost reads the aspect and
            /// the asset. The patch's owner is read once here and is not followed afterwards.
            /// </summary>
            public BasicMineAspectHandle(BasicMineAspect aspect, Patch patch, MineAsset asset)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;

                owner = patch.Owner;

                AddBoost();
            }

            /// <summary>
            /// Each modifier is stored in its field inside the Add call, so RemoveBoost can pass
            /// the same instance back later. All six share the aspect's priority. For example,
            /// Abundance 2 in content puts a modifier built from 2 on the asset's Abundance chain.
            /// </summary>
            private void AddBoost()
            {
                asset.Abundance.Add(abundanceBonus = new AdditiveValueChainModifier(aspect.Abundance, aspect.Priority));
                asset.Valuables.Add(valuablesBonus = new AdditiveValueChainModifier(aspect.Valuables, aspect.Priority));
                asset.Mechanics.Add(mechanicsBonus = new AdditiveValueChainModifier(aspect.Mechanics, aspect.Priority));

                asset.ApathyRR.Add(apathyRRBonus = new AdditiveValueChainModifier(aspect.ApathyRR, aspect.Priority));
                asset.GreedRR.Add(greedRRBonus = new AdditiveValueChainModifier(aspect.GreedRR, aspect.Priority));
                asset.ToxicityRR.Add(toxicityRRBonus = new AdditiveValueChainModifier(aspect.ToxicityRR, aspect.Priority));
            }

            private readonly BasicMineAspect aspect;

            private readonly MineAsset asset;

            private readonly Patch patch;

            private AdditiveValueChainModifier abundanceBonus;

            private AdditiveValueChainModifier mechanicsBonus;

            private AdditiveValueChainModifier valuablesBonus;
            private AdditiveValueChainModifier apathyRRBonus;
            private AdditiveValueChainModifier greedRRBonus;
            private AdditiveValueChainModifier toxicityRRBonus;

            private Civilization owner;
        }

        #endregion

        /// <summary>
        /// These amounts are optional in content, and an omitted amount keeps the default 0.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float Abundance { get; private set; }

        [ContentSerializer(Optional = true)]
        public float Valuables { get; private set; }

        [ContentSerializer(Optional = true)]
        public float Mechanics { get; private set; }

        /// <summary>
        /// The three RR amounts are whole numbers, unlike the float amounts above.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int ApathyRR { get; private set; }

        [ContentSerializer(Optional = true)]
        public int GreedRR { get; private set; }

        [ContentSerializer(Optional = true)]
        public int ToxicityRR { get; private set; }

        /// <summary>
        /// The backing field starts at Aspect, so content that omits Priority keeps that value
        /// rather than the enum's default.
        /// </summary>
        private ValueChainModifierPriority priority = ValueChainModifierPriority.Aspect;

        [ContentSerializer(Optional = true)]
        public ValueChainModifierPriority Priority { get { return priority; } private set { priority = value; } }
    }
}
