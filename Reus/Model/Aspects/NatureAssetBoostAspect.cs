using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Aspects.Requirements;
using QuaviBex;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// Defines an abstract base class for aspects that alter <see cref="NatureAsset"/>.
    /// </summary>
    abstract class NatureAssetBoostAspect : IAspectHandleProvider, INamedObject
    {
        /// <summary>
        /// Adds the boost to the specified <see cref="NatureAsset"/>.
        /// </summary>
        protected abstract void AddBoost(NatureAsset asset, Patch patch, Planet planet);

        /// <summary>
        /// Removes the boost from the specified <see cref="NatureAsset"/>.
        /// </summary>
        protected abstract void RemoveBoost(NatureAsset asset, Patch patch, Planet planet);

        #region IAspectHandleProvider Members
        /// <summary>
        /// Gets the name of the this logic provider.
        /// </summary>
        public string Name { get; set; }

        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            // The handle binds to the aspect's current asset and its patch; changing the asset
            // later does not move the boost.
            return new Handle(this, aspect.Asset, planet);
        }

        public AspectRarity Rarity { get; set; }

        [ContentSerializer(Optional = true)]
        public IAspectRequirement[] Requirements { get; private set; }
        #endregion

        /// <summary>
        /// One handle per active aspect: it adds the boost when constructed and removes the same
        /// boost through the same patch on Destroy.
        /// </summary>
        protected class Handle : IAspectHandle
        {
            private readonly NatureAsset asset;
            private readonly NatureAssetBoostAspect aspect;
            private readonly Planet planet;
            private readonly Patch patch;

            public Handle(NatureAssetBoostAspect aspect, NatureAsset asset, Planet planet)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.planet = planet;
                // The patch is captured now, so RemoveBoost targets the patch the boost was added
                // to even if the asset moves.
                this.patch = asset.Patch;
                aspect.AddBoost(asset, patch, planet);
            }

            public void Destroy()
            {
                aspect.RemoveBoost(asset, patch, planet);
            }

            public KeyValuePair<NatureProperties, float>[] GetActiveBonusses()
            {
                return new KeyValuePair<NatureProperties, float>[0];
            }
        }
    }
}
