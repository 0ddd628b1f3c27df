/*
 * Keeps a flat list of every tickable rule handle that belongs to a nature asset on the planet's
 * patches, and ticks each one on every update. The constructor seeds the list from assets already
 * in slots, then follows later slot changes through the patches' AssetAdded and AssetRemoved
 * events. Update compacts the list in place as it ticks, so removals that arrive while it runs are
 * parked in a set and applied after the loop.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.AssetRules;
using Reus.View;
using QuaviBex;
using QuaviBex.Extensions;
using System;

namespace Reus.Controller
{
    class TickRulesController : IController
    {
        /// <summary>
        /// One entry per asset and handle pair, so an asset with three tickable handles has three
        /// entries that share the same key.
        /// </summary>
        private readonly List<KeyValuePair<NatureAsset, ITickableAssetRuleHandle>> tickableRules = new List<KeyValuePair<NatureAsset, ITickableAssetRuleHandle>>();
        private readonly Planet planet;
        private readonly HashSet<NatureAsset> removedDuringUpdate = new HashSet<NatureAsset>();
        private Boolean updating;

        public TickRulesController(Planet planet)
        {
            this.planet = planet;
            // Keeps only slots whose asset reports that same slot as its Slot, so an asset reached
            // from more than one slot is collected once; the result is expanded into one pair per
            // tickable handle.
            tickableRules.AddRange(planet.Surface.SelectMany(p => p.Slots.GetAllSlots()
                                                                       .Where(s => s.Asset != null && s.Asset.Slot == s)
                                                                       .Select(s => s.Asset)
                                                                       .NotNull()
                                                                       .OfType<NatureAsset>()).SelectMany(a => a.RuleHandles.OfType<ITickableAssetRuleHandle>().Select(r => new KeyValuePair<NatureAsset, ITickableAssetRuleHandle>(a, r))));
            foreach (Patch p in planet.Surface) {
                p.Slots.AssetAdded += OnAssetAdded;
                p.Slots.AssetRemoved += OnAssetRemoved;
            }
        }

        private void OnAssetAdded(object sender, AssetAddedEventArgs e)
        {
            NatureAsset a = e.Asset as NatureAsset;
            if (a == null) {
                return;
            }
            tickableRules.AddRange(a.RuleHandles.OfType<ITickableAssetRuleHandle>().Select(r => new KeyValuePair<NatureAsset, ITickableAssetRuleHandle>(a, r)));
        }

        private void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            NatureAsset a = e.Asset as NatureAsset;
            if (a == null) {
                return;
            }
            // While Update is walking and compacting the list, RemoveAll here would shift entries
            // under its indices, so the asset is recorded and removed after the loop.
            if (updating) {
                removedDuringUpdate.Add(a);
                return;
            }
            tickableRules.RemoveAll(r => r.Key == a);
        }

        public void Update(GameTime gameTime)
        {
            updating = true;
            Int32 i = 0;
            // In-place compaction: c reads and i writes. With A, B, C where B's Tick returns
            // false, A is written to 0, C to 1, and i ends at 2, so the tail from 2 is cut. Count
            // is re-read on each pass, so handles appended by OnAssetAdded during a tick are still
            // ticked in this pass.
            for (Int32 c = 0; c < tickableRules.Count; c++) {
                KeyValuePair<NatureAsset, ITickableAssetRuleHandle> kv = tickableRules[c];
                if (removedDuringUpdate.Contains(kv.Key)) {
                    continue;
                }
                // Tick receives the asset's age (planet time minus spawn time); a false result
                // drops the handle by not copying it forward.
                if (kv.Value.Tick(planet.GameTime - kv.Key.SpawnTime)) { 
                    tickableRules[i++] = kv;
                }
            }
            updating = false;
            if (i < tickableRules.Count) {
                tickableRules.RemoveRange(i, tickableRules.Count - i);
            }
            if (removedDuringUpdate.Count > 0) {
                // Entries skipped above were never copied forward, but entries of the same asset
                // ticked before its removal was recorded were kept, so they are cleared here.
                tickableRules.RemoveAll(r => removedDuringUpdate.Contains(r.Key));
                removedDuringUpdate.Clear();
            }
        }
    }
}
