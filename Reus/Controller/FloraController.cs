using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Microsoft.Xna.Framework;
using Reus.Model.Flora;
using Reus.Model.Civilizations;
using Reus.Actions;
using System.Threading;
using Reus.Settings.Model;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller {
    /// <summary>
    /// Controller for the Flora assets. This controller will spawn new assets if there is still room on the patch.  It will also
    /// manage the evolution of assets.
    /// </summary>
    public class FloraController : StepController {
        /// <summary>
        /// Structure to track flora spawn operations.
        /// </summary>
        private struct SpawnOperation {
            public FloraAssetDefinition Definition;
            public Patch Patch;
            public FloraAsset PreviousAsset;
        }

        /// <summary>
        /// Structure to track flora kill operations.
        /// </summary>
        private struct KillOperation {
            public FloraAsset Asset;
        }

        private readonly Planet planet;
        private readonly Random rnd = new Random();

        private readonly FloraAssetDefinition[] spawnSortedDefinitions;
        private TimeSpan[] lastSpawnTime;

        /// <summary>
        /// Delay (for a single Flora batch) at which new Flora gets spawned on a patch
        /// when it has room.
        /// </summary>
        private double[] currentSpawnDelay;
        private int nextBatch;
        private TimeSpan lastUpdateDelta;

        private volatile SpawnOperation[] spawnOperations;
        private int nextSpawnOperation;

        private volatile KillOperation[] killOperations;
        private int nextKillOperation;

        /// <summary>
        /// Gets the global settings for the Flora.
        /// </summary>
        public Parameters Parameters {
            get {
                return planet.Parameters;
            }
        }

        /// <summary>
        /// Gets the database containing all known types of Flora assets.
        /// </summary>
        public FloraAssetDefinitionDatabase FloraAssets {
            get {
                return planet.Flora.Assets;
            }
        }

        /// <summary>
        /// Gets the logic model that handles the rules of Flora.
        /// </summary>
        public FloraLogic Logic {
            get {
                return planet.Flora;
            }
        }

        /// <summary>
        /// Initializes a new instance of the FloraController class.
        /// </summary>
        /// <param name="planet">
        /// The Planet on which the Flora to control leaves.
        /// </param>
        /// <param name="actionPump">
        /// The ActionPump used to respond to evolution assets.
        /// </param>
        public FloraController(Planet planet, UserActionPump actionPump) {
            this.planet = planet;
            this.spawnSortedDefinitions = FloraAssets.Definitions
                .ParallelSort((a, b) => SortFloraForSpawn(a, b), 256).ToArray();

            lastSpawnTime = new TimeSpan[planet.Surface.Count];
            this.currentSpawnDelay = new double[this.planet.Surface.Count];

            for(int i = 0; i < planet.Surface.Count; ++i) {
                this.currentSpawnDelay[i] = RandomHelper.Variation(Parameters.Flora.SpawnDelay, Parameters.Flora.SpawnDelayVariation);
            }

            // Each buffer holds ten operations per patch for a single tick. This relies on each
            // patch queuing at most a few spawns or kills per tick.
            this.spawnOperations = new SpawnOperation[planet.PlanetPatchCount * 10];
            this.killOperations = new KillOperation[planet.PlanetPatchCount * 10];


            actionPump.AddSink<EvolveAssetAction>(OnEvolveAsset, a => a.Asset is FloraAsset);
        }

        private void OnEvolveAsset(EvolveAssetAction evolution) {
            FloraAsset asset = (FloraAsset)evolution.Asset;

            if(asset.Patch == null) {
                return;
            }

            // A second evolution for an asset that already has a spawn queued this tick is
            // ignored, so one asset is never replaced twice.
            for(int i = 0; i < nextSpawnOperation; ++i) {
                if(spawnOperations[i].PreviousAsset == asset) {
                    return;
                }
            }

            // Mark the asset as being in its state of evolution
            evolution.Asset.HasPendingEvolution = true;

            // Interlocked.Increment returns the new count, so subtracting one gives this caller a
            // unique slot even when patches tick concurrently. For example, a count of 3 becomes 4
            // and slot 3 is written.
            int index = Interlocked.Increment(ref nextSpawnOperation) - 1;
            spawnOperations[index].Definition = (FloraAssetDefinition)evolution.EvolutionAdvertiser.EvolutionDefinition;
            spawnOperations[index].Patch = evolution.Asset.Patch;
            spawnOperations[index].PreviousAsset = asset;

        }


        private int SortFloraForSpawn(FloraAssetDefinition a, FloraAssetDefinition b) {
            // First sort on ranking
            if (a.Ranking > b.Ranking) {
                return 1;
            }

            if (a.Ranking < b.Ranking) {
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Processes this controller's logic on each Patch in the Planet.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        protected override void Tick(GameTime gameTime) {
            lastUpdateDelta = gameTime.ElapsedGameTime;

            // Patches are ticked in parallel, so TickFlora never removes or spawns assets
            // directly. It only reserves slots in the kill and spawn buffers, and those are
            // applied serially below.
            Parallel.ForEach(this.planet.Surface, TickFlora);

            // Kills are applied before spawns so that a dead asset's slot is already free when new
            // flora is placed this tick.
            for (int i = 0; i < nextKillOperation; ++i) {
                this.killOperations[i].Asset.Remove();
            }

            for (int i = 0; i < nextSpawnOperation; ++i) {
                this.Logic.SpawnFloraAsset(this.spawnOperations[i].Definition, this.spawnOperations[i].Patch,
                    null, this.spawnOperations[i].PreviousAsset, null, this.spawnOperations[i].PreviousAsset != null);
            }

            // Resetting both counters after the drain reuses the same buffers next tick; the
            // evolve sink checks only the first nextSpawnOperation entries for duplicates.
            this.nextSpawnOperation = this.nextKillOperation = 0;

            foreach (var asset in planet.Flora.FloraAssets) {
                // Soldiers are hurt if their civilization is in any danger state, if the patch has
                // no owner, or if the patch belongs to another civilization. Only an owner at
                // peace on its own patch is spared.
                foreach (var guy in asset.Planet.Civilizations.Where(c => c.DangerState != CivilizationDangerStates.None ||
                    asset.Patch.Owner == null ||
                    asset.Patch.Owner != c)
                    .SelectMany(c => c.MilitaryUnits)) {
                    if (asset.Patch.Index == guy.PatchIndex) {
                        // Damage is scaled by TickRate, so an asset's Damage works as a per-second
                        // rate. At Damage 3 each tick deals 0.1.
                        guy.Hurt((float)asset.Damage * TickRate, false);
                    }
                }
            }
        }

        /// <summary>
        /// Processes the Flora logic on the given patch
        /// </summary>
        /// <param name="patch">The patch to perform the Flora logic on.</param>
        private void TickFlora(Patch patch) {
            // Increase the lifetime of all assets
            foreach (Asset asset in patch.Slots) {
                FloraAsset floraAsset = asset as FloraAsset;

                if (floraAsset != null) {
                    floraAsset.Lifetime += this.lastUpdateDelta;

                    if (floraAsset.Lifetime.TotalSeconds > floraAsset.Definition.MaximumLifetime ||
                        floraAsset.DeathConnector != null && !floraAsset.DeathConnector.IsValid) {
                        var killIndex = Interlocked.Increment(ref nextKillOperation) - 1;
                        killOperations[killIndex].Asset = floraAsset;

                        // Once one asset on the patch expires, the rest of the patch's work
                        // (spawning and evolution) is skipped until the next tick.
                        return;
                    }
                }
            }

            // Evolve special assets if we are not able to spawn new assets
            if (EvolveSpecialAsset(patch)) {
                patch.LastEvolutionTime = this.planet.GameTime;

                return;
            }

            // Check if we have the ability to spawn new Flora
            int assetsOnPatch = patch.Slots.OfType<FloraAsset>().Count();

            if (Logic.GetTotalSlots(patch) != assetsOnPatch) {
                if (!patch.IsCityCenter && patch.GrowthSpeed > 0) {
                    // Faster growth shortens the wait. With a delay of 6 seconds and GrowthSpeed
                    // 2, a spawn is due 3 seconds after the last one. A GrowthSpeed of 0 or less
                    // never spawns, which also avoids dividing by zero.
                    TimeSpan currentDelay = TimeSpan.FromSeconds(this.currentSpawnDelay[patch.Index] / patch.GrowthSpeed);

                    if (this.lastSpawnTime[patch.Index] + currentDelay < planet.GameTime && (Logic.GetTotalSlots(patch) != assetsOnPatch)) {
                        // Check if we were able to spawn assets
                        if (SpawnFlora(patch)) {
                            // On success the timer advances by exactly one delay rather than
                            // jumping to now, so growth that fell behind catches up over later
                            // ticks.
                            this.lastSpawnTime[patch.Index] += currentDelay;
                            this.currentSpawnDelay[patch.Index] = RandomHelper.Variation(Parameters.Flora.SpawnDelay, Parameters.Flora.SpawnDelayVariation);
                        } else {
                            // On failure the timer restarts from now with a short retry delay of
                            // about 1.3 seconds, instead of the normal spawn delay.
                            this.lastSpawnTime[patch.Index] = this.planet.GameTime;
                            this.currentSpawnDelay[patch.Index] = RandomHelper.Variation(1.3f, 0.5f);
                        }
                    }
                }
            } else {
                // Check if we can evolve a Flora asset
                if (patch.LastEvolutionTime + TimeSpan.FromSeconds(Parameters.Flora.EvolutionDelay) <= this.planet.GameTime) {
                    if (Evolve(patch)) {
                        patch.LastEvolutionTime = this.planet.GameTime;
                    }
                }
            }
        }

        /// <summary>
        /// Evolves a Flora asset to a higher level.
        /// </summary>
        /// <param name="patch">The patch for which to attempt the evoluation of Flora assets.</param>
        /// <returns>
        /// True if the Flora evolved, otherwise false.
        /// </returns>
        private bool Evolve(Patch patch) {
            ICollection<FloraAsset> distinctFloraAssets = patch.Slots.GetDistinctFloraAssets();

            // A special asset tries to evolve first with an unlimited budget, before any regular
            // asset is considered.
            if (patch.FloraAsset != null && EvolveAsset(patch, patch.FloraAsset, Single.PositiveInfinity)) {
                return true;
            }

            // Only the lowest-level assets compete to evolve, so a patch levels up its weakest
            // plants first. Min throws if the patch has no distinct flora assets.
            int lowestLevel = (int)distinctFloraAssets.Min(f => f.Level);

            FloraAsset assetToEvolve = distinctFloraAssets
                .Where(f => (int)f.Level == lowestLevel).Shuffle(RandomHelper.Random)
                .FirstOrDefault(a => a.Definition.Evolutions.Chance >= RandomHelper.NextFloat());

            if (assetToEvolve == null) {
                return false;
            }

            int usedAwesomeness = GetUsedAwesomeness(patch);
            // The budget is the patch's Flora value plus 4, minus the awesomeness already in use.
            // For example, Flora 2 with three basic assets leaves 2 + 4 - 3 = 3.
            float availableAwesomeness = patch.Flora + 4 - usedAwesomeness;
            return EvolveAsset(patch, assetToEvolve, availableAwesomeness);
        }

        /// <summary>
        /// Attempts to evolve the given Flora asset into a higher level.
        /// </summary>
        /// <param name="patch">The patch the Flora asset is on.</param>
        /// <param name="assetToEvolve">The asset to evolve.</param>
        /// <param name="availableAwesomeness">The amount of available awesomeness on the patch.</param>
        /// <returns>
        /// True if the asset evolved, otherwise false.
        /// </returns>
        private bool EvolveAsset(Patch patch, FloraAsset assetToEvolve, float availableAwesomeness) {
            FloraAssetDefinition newLevel = null;
            float rng = RandomHelper.NextFloat();

            // Only evolutions with a negative Advertise value are eligible here.
            foreach (var evolution in assetToEvolve.Definition.Evolutions.Where(e => e.Advertise < 0)) {
                if (evolution.Asset.IsGloballyLocked) {
                    continue;
                }

                // Check if the asset fits the requirements
                if (!Logic.AssetMeetsRequirements(evolution.Asset, patch, false, true, assetToEvolve)) {
                    continue;
                }

                // Check if the asset meets the growth requirements of the evolution
                if (evolution.Requirements != null &&
                    evolution.Requirements.Length > 0 &&
                    !evolution.Requirements.All(r => r.CheckGrowthRequirements(evolution.Asset, this.planet, patch, assetToEvolve) == 0)) {
                    continue;
                }

                // Check if the asset is awesome enough
                float awesomeness = GetAssetAwesomeness(evolution.Asset);

                if (awesomeness > availableAwesomeness) {
                    continue;
                }

                // Check if the evolution is possible
                if (evolution.Chance >= rng) {
                    newLevel = evolution.Asset;
                    break;
                }

                // Each failed candidate subtracts its chance from the single roll, so the
                // candidates share one draw as cumulative bands. With chances of 0.3 and 0.5, a
                // roll of 0.6 skips the first and takes the second, because 0.6 - 0.3 = 0.3 <=
                // 0.5.
                rng -= evolution.Chance;
            }

            if (newLevel == null) {
                return false;
            }

            int index = Interlocked.Increment(ref nextSpawnOperation) - 1;
            spawnOperations[index].Definition = newLevel;
            spawnOperations[index].Patch = patch;
            spawnOperations[index].PreviousAsset = assetToEvolve;

            return true;
        }

        /// <summary>
        /// Evolves the special asset on the specified patch.
        /// </summary>
        /// <param name="patch">The patch.</param>
        /// <returns>
        /// True if the special asset evolved, otherwise false.
        /// </returns>
        private bool EvolveSpecialAsset(Patch patch) {
            if (patch.FloraAsset != null) {
                return this.EvolveAsset(patch, patch.FloraAsset, Single.PositiveInfinity);
            }

            return false;
        }

        /// <summary>
        /// Spawns Flora on the given Patch.
        /// </summary>
        /// <param name="patch">The Patch on which to spawn Flora.</param>
        /// <returns>
        /// True if Flora was spawned, otherwise false.
        /// </returns>
        private bool SpawnFlora(Patch patch) {
            int usedAwesomeness = GetUsedAwesomeness(patch);
            float availableAwesomeness = patch.Flora + 4 - usedAwesomeness;

            // Every ordinary spawn costs awesomeness 1, so a budget under 1 cannot fit one.
            if(availableAwesomeness < 1) {
                return false;
            }

            var possibleFlora = spawnSortedDefinitions.Where(def =>
                !def.IsSpecial &&
                !def.IsGloballyLocked &&
                def.Specialization == AssetSpecialization.NoneSmall &&
                Logic.AssetMeetsRequirements(def, patch, false, true, null)
            ).ToArray();

            if (possibleFlora.Length == 0) {
                return false;
            }

            var nextIndex = Interlocked.Increment(ref nextSpawnOperation) - 1;
            // Candidates come from the definitions sorted by Ranking, and the pick is weighted by
            // SelectionChance.
            spawnOperations[nextIndex].Definition = RandomHelper.NextWeighted(possibleFlora, p => p.SelectionChance);
            spawnOperations[nextIndex].Patch = patch;
            spawnOperations[nextIndex].PreviousAsset = null;


            return true;
        }

        /// <summary>
        /// Gets the amount of awesomeness used on the given Patch.
        /// </summary>
        /// <param name="patch">The Patch.</param>
        /// <returns>
        /// The amount of awesomeness used on the given Patch.
        /// </returns>
        private static int GetUsedAwesomeness(Patch patch) {
            return patch.Slots.GetDistinctFloraAssets().Select(GetAssetAwesomeness).Sum();
        }

        /// <summary>
        /// Gets the awesomeness of the given Asset.
        /// </summary>
        /// <param name="asset">The Asset.</param>
        /// <returns>
        /// The awesomeness of the Asset.
        /// </returns>
        private static int GetAssetAwesomeness(FloraAsset asset) {
            return GetAssetAwesomeness(asset.Definition);
        }

        /// <summary>
        /// Gets the awesomeness of the given Asset.
        /// </summary>
        /// <param name="asset">The Asset.</param>.
        /// <returns>
        /// The awesomeness of the Asset.
        /// </returns>
        private static int GetAssetAwesomeness(FloraAssetDefinition asset) {
            // Any specialization not listed here costs nothing toward the patch's awesomeness
            // budget.
            switch (asset.Specialization) {
                case AssetSpecialization.NoneSmall:
                    return 1;

                case AssetSpecialization.NoneMedium:
                    return 3;

                case AssetSpecialization.NoneLarge:
                    return 6;
            }

            return 0;
        }

        /// <summary>
        /// Gets the amount of times this controller is updated per second.
        /// </summary>
        public override float TickRate {
            get {
                // This value is used as the time step when scaling damage in Tick.
                return 1f / 30f;
            }
        }
    }
}
