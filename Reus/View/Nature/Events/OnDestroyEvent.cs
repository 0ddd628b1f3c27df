using System;
using Reus.View.Nature.Events.Actions;
using Reus.Model;
using QuaviBex.Game;

namespace Reus.View.Nature.Events
{
    /// <summary>
    /// Fires its actions when a representation unloads, and only for representations that were
    /// added at runtime.
    /// </summary>
    class OnDestroyEvent : Event
    {
        public override void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd)
        {
            // Assets present at load get no handler, so a full unload does not fire actions for
            // them.
            if (!isRuntimeAdd) { return; }

            // One event instance serves every child of every representation, so the asset and
            // the child are captured per subscription, as OnSpawnEvent does.
            representation.Unloaded += (s, e) => this.OnRepresentationUnloaded(asset, representation);
        }

        private void OnRepresentationUnloaded(Asset asset, GameObject representation)
        {
            foreach (var action in Actions)
            {
                action.Fire(asset, representation);
            }
        }
    }
}
