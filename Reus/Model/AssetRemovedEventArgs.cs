using System;

namespace Reus.Model
{
    /// <summary>
    /// Raised when an asset leaves its slot, possibly replaced by another.
    /// </summary>
    public class AssetRemovedEventArgs : EventArgs
    {
        public Asset Asset { get; private set; }

        /// <summary>
        /// The asset taking the slot, or null for a plain removal.
        /// </summary>
        public Asset NewAsset { get; private set; }

        public bool IsReplacement { get { return NewAsset != null; } }

        public AssetRemovedEventArgs(Asset removedAsset, Asset newAsset)
        {
            Asset = removedAsset;
            NewAsset = newAsset;
        }
    }
}
