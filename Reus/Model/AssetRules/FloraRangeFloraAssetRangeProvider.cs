/*
 * Builds, for a patch, a range handle covering the patches in that patch's flora asset's flora
 * range, with or without the asset's own patch. The handle caches the range array and rebuilds it
 * lazily on the next GetRange call after the flora range raises PropertyChanged, then forwards
 * that change as RangeChanged. The handle subscribes in its constructor and unsubscribes only in
 * Dispose, so each handle needs disposing to release the listener.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.Model.AssetRules {
    internal class FloraRangeFloraAssetRangeProvider : IFloraAssetRangeProvider {
        [ContentSerializer(Optional = true)]
        public bool IncludeSelf { get; private set; }

        public FloraRangeFloraAssetRangeProvider() {
            // IncludeSelf is optional in content, so a rule that omits it excludes the asset's own
            // patch.
            IncludeSelf = false;
        }

        public IRangeProviderHandle CreateHandle(Patch patch) {
            return new Handle(patch.FloraAsset, IncludeSelf);
        }

        private class Handle : IRangeProviderHandle {
            private readonly FloraAsset asset;
            private readonly bool includeSelf;
            private bool isRangeValid;
            private Patch[] range;

            public Handle(FloraAsset asset, bool includeSelf) {
                this.asset = asset;
                this.includeSelf = includeSelf;
                isRangeValid = false;
                // Source is taken from the asset, so it is the asset's patch and not necessarily
                // the patch passed to CreateHandle.
                Source = asset.Patch;
                asset.FloraRange.PropertyChanged += OnFloraRangeChanged;
            }

            private void OnFloraRangeChanged(object sender, PropertyChangedEventArgs e) {
                // Marking the cache stale before raising RangeChanged means a handler that calls
                // GetRange straight away gets the rebuilt range.
                isRangeValid = false;
                EventHandler handler = RangeChanged;
                if(handler != null) handler(this, EventArgs.Empty);
            }

            public void Dispose() {
                asset.FloraRange.PropertyChanged -= OnFloraRangeChanged;
            }

            public Patch Source { get; private set; }

            public Patch[] GetRange() {
                if(!isRangeValid) {
                    if(includeSelf) range = asset.GetFloraRange();
                    else range = asset.GetFloraRange().Where(p => p != asset.Patch).ToArray();
                    isRangeValid = true;
                }
                return range;
            }

            public event EventHandler RangeChanged;
        }
    }
}
