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
        private Asset asset;

        public override void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd)
        {
            // Assets present at load get no handler, so a full unload does not fire actions for
            // them.
            if (!isRuntimeAdd) { return; }

            representation.Unloaded += OnRepresentationUnloaded;
        }

        private void OnRepresentationUnloaded(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.Fire(asset, (NatureAssetRepresentation)sender);
            }
        }
    }
}
