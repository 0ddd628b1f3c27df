/*
 * Base for tasks that gather from one nature asset. It listens for that asset's removal. A
 * replacement of the same asset type takes its place and the task carries on; any other removal
 * voids the task. CleanUp stops listening.
 */
using Microsoft.Xna.Framework;
using Reus.IO;


namespace Reus.Model.Civilizations.Tasks
{
    public abstract class CollectFromNatureTask : AbstractTask
    {
        public NatureAsset Asset { get; set; }

        public CollectFromNatureTask(NatureAsset asset)
            : base(asset.Planet)
        {
            Asset = asset;
            Asset.Removed += OnAssetRemoved;
        }
        protected virtual void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            if(e.NewAsset != null)
            {
                var newAsset = e.NewAsset as NatureAsset;
                if(newAsset != null && newAsset.AssetType == Asset.AssetType)
                {
                    // Moves the listener to the replacement so that its own removal is still
                    // noticed.
                    Asset.Removed -= OnAssetRemoved;
                    Asset = newAsset;
                    Asset.Removed += OnAssetRemoved;
                    return;
                }
            }
            Progress = TaskProgress.Voided;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            Asset.Removed -= OnAssetRemoved;
        }
    }
}
