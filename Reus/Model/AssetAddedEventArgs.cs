/*
 * Event data for an added asset; PreviousAsset is the asset it replaced, and a non-null one marks
 * the addition as a replacement.
 */
using System;

namespace Reus.Model
{
    public class AssetAddedEventArgs : EventArgs
    {
        public Asset Asset { get; private set; }

        public Asset PreviousAsset { get; private set; }

        public bool IsReplacement { get { return PreviousAsset != null; } }

        public AssetAddedEventArgs(Asset addedAsset, Asset previousAsset)
        {
            Asset = addedAsset;
            PreviousAsset = previousAsset;
        }
    }
}
