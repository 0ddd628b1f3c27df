/*
 * Range provider that gives rule handles the patches covered by a patch's animal source. Each
 * Handle caches that range and drops the source patch unless IncludeSelf is set. On any
 * PropertyChanged from the source's Range, it marks the cache stale and raises RangeChanged;
 * Dispose detaches that listener. IncludeSelf is false unless content sets it.
 */
using Microsoft.Xna.Framework.Content;
using System;
using System.ComponentModel;
using System.Linq;
using Reus.Model.Animals;

namespace Reus.Model.AssetRules
{
    internal class AnimalRangeAssetRangeProvider : IAnimalAssetRangeProvider
    {
        private class Handle : IRangeProviderHandle
        {
            private readonly AnimalSourceAsset asset;
            private readonly bool includeSelf;
            private bool isRangeValid;
            private Patch[] range;

            public event EventHandler RangeChanged;

            public Handle(AnimalSourceAsset asset, bool includeSelf)
            {
                this.asset = asset;
                this.includeSelf = includeSelf;
                isRangeValid = false;

                Source = asset.Patch;
                asset.Range.PropertyChanged += OnRangeChanged;
            }

            private void OnRangeChanged(object sender, PropertyChangedEventArgs e)
            {
                isRangeValid = false;
                // Copying the delegate first means that a handler removed between the null check
                // and the call cannot cause a null invocation.
                var changed = RangeChanged;
                if (changed != null) changed(this, EventArgs.Empty);
            }

            public void Dispose()
            {
                asset.Range.PropertyChanged -= OnRangeChanged;
            }

            public Patch Source { get; private set; }

            public Patch[] GetRange()
            {
                // Recomputed only on first use or after a change; the same cached array is
                // returned until then.
                if (!isRangeValid)
                {
                    range = includeSelf
                        ? asset.GetRange()
                        : asset.GetRange().Where(p => p != Source).ToArray();
                    isRangeValid = true;
                }
                return range;
            }
        }

        [ContentSerializer(Optional = true)]
        public bool IncludeSelf { get; private set; }

        public AnimalRangeAssetRangeProvider()
        {
            IncludeSelf = false;
        }

        public IRangeProviderHandle CreateHandle(Patch patch)
        {
            return new Handle(patch.AnimalSource, IncludeSelf);
        }
    }
}
