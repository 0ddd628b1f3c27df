/*
 * Keeps each surface patch's list of influencing animal sources in step with the planet's sources
 * and their ranges, evolves sources, and drives animal behavior. Sources are registered on
 * construction and through collection-change events, and a per-patch array remembers the range
 * last applied so a range change adds or removes only the difference. Update spawns evolutions
 * queued by evolve actions, removes sources whose death connector is invalid, ticks spawn
 * policies, switches dangerous sources' animals into or out of attack, then ticks every animal's
 * behavior. Tick separately tries random natural evolution on patches whose evolution delay has
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Animals.Behaviors;
using Reus.Model.Civilizations;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller
{
    internal class AnimalController : StepController
    {
        /// <summary>
        /// Indexed by the source patch's Index, one slot per surface patch; holds the range last
        /// applied to patch influence lists, so a later range change can work out which patches to
        /// add or remove.
        /// </summary>
        private readonly int[] sourceRanges;
        private readonly Planet planet;

        /// <summary>
        /// One shared modifier with multiplier 2 at RuleMul priority. It is added to an animal's
        /// MaxSpeed when it attacks random population, and this same instance is removed when the
        /// owner is no longer hostile.
        /// </summary>
        private readonly MultiplierValueChainModifier panicSpeedBoost = new MultiplierValueChainModifier
            (2, ValueChainModifierPriority.RuleMul);

        public AnimalController(Planet planet, UserActionPump actionPump)
        {
            this.planet = planet;

            sourceRanges = new int[planet.Surface.Count];

            // Clear the influencing source list, so we don't pick up
            // saved-and-reloaded stuff twice.
            planet.Surface.Foreach(p => p.InfluencingAnimalSources.Clear());

            // Add animal sources
            planet.Animals.Sources.Foreach(AddSource);
            // Subscribed after the existing sources are added, so sources present at construction
            // are not added a second time.
            planet.Animals.Sources.CollectionChanged += OnAnimalSourceCollectionChanged;

            // Evolve sources if they fancy the idea
            actionPump.AddSink<EvolveAssetAction>(OnEvolveAsset,
                a => a.Asset is AnimalSourceAsset);
        }

        /// <summary>
        /// Only AnimalSourceAsset items are handled: new items get registered and old items get
        /// unregistered.
        /// </summary>
        private void OnAnimalSourceCollectionChanged(object sender,
                                                     NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                e.NewItems.OfType<AnimalSourceAsset>().Foreach(AddSource);
            }

            if (e.OldItems != null)
            {
                e.OldItems.OfType<AnimalSourceAsset>().Foreach(RemoveSource);
            }
        }

        /// <summary>
        /// Adds the source to every patch within its range, records that range and listens for
        /// range changes, so the influence area follows later changes.
        /// </summary>
        private void AddSource(AnimalSourceAsset source)
        {
            planet.Surface.GetRange(source.Patch, (int) source.Range).Foreach(p => p.InfluencingAnimalSources.Add(source));
            sourceRanges[source.Patch.Index] = (int) source.Range;
            source.PropertyChanged[AnimalSourceProperties.Range] += OnAnimalSourceRangeChanged;
        }

        /// <summary>
        /// Applies only the difference between the old and new range. With an old range of 3 and a
        /// new range of 1, patches in range 3 but not in range 1 lose the source. Growing the range
        /// adds the outer ring instead, and an equal range touches nothing.
        /// </summary>
        private void OnAnimalSourceRangeChanged(object sender, PropertyChangedEventArgs<AnimalSourceProperties> e)
        {
            var source = (AnimalSourceAsset) sender;

            int oldRange = sourceRanges[source.Patch.Index];
            var newRange = (int) source.Range;

            if (oldRange > newRange)
            {
                planet.Surface.GetRange(source.Patch, oldRange).Except(
                    planet.Surface.GetRange(source.Patch, newRange)).Foreach(
                        p => p.InfluencingAnimalSources.Remove(source));
            }
            else if (oldRange < newRange)
            {
                planet.Surface.GetRange(source.Patch, newRange).Except(
                    planet.Surface.GetRange(source.Patch, oldRange)).Foreach(
                        p => p.InfluencingAnimalSources.Add(source));
            }

            // Stored so the next change is diffed against this range.
            sourceRanges[source.Patch.Index] = (int) source.Range;
        }

        /// <summary>
        /// Uses the current Range, which matches the patches that hold the source as long as the
        /// range handler has kept them in step. Unsubscribing stops a removed source from editing
        /// patches.
        /// </summary>
        private void RemoveSource(AnimalSourceAsset source)
        {
            planet.Surface.GetRange(source.Patch, (int) source.Range).Foreach(p => p.InfluencingAnimalSources.Remove(source));
            source.PropertyChanged[AnimalSourceProperties.Range] -= OnAnimalSourceRangeChanged;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Spawn evolved sources
            foreach (var evolution in pendingEvolutions)
            {
                // Queued evolutions spawn with the definition chosen by the action, at the start
                // of the frame, before any source is ticked.
                Logic.SpawnAnimalSource(evolution.Value, evolution.Key.Patch, null, null, true);
            }
            pendingEvolutions.Clear();

            // Tick sources
            foreach (var source in planet.Animals.Sources.ToArray())
            {
                // Sources are iterated over a copy because Remove changes Sources, which raises
                // the collection change that strips the source from patch influence lists.
                if (!source.DeathConnector.IsValid)
                {
                    source.Remove();
                }
                else
                {
                    source.SpawnPolicy.Tick(planet);
                }
            }

            // Animal behaviors
            int agroRange = ModelSettings.Instance.CivParams.Danger.AnimalAgroRange;
            // Only sources with positive Danger take part in aggression.
            List<AnimalSourceAsset> dangerSources =
                planet.Animals.Sources.Where(a => a.Danger > 0).ToList();

            foreach (AnimalSourceAsset asset in dangerSources)
            {
                // Owner is the source patch's owner or, failing that, the first owned patch found
                // in the source's range, since the inner check keeps the first match.
                Civilization owner = asset.Patch.Owner;

                // Ownership Check
                if (owner == null)
                    asset.GetRange().Foreach(p =>
                    {
                        if (p.Owner != null && owner == null)
                            owner = p.Owner;
                    });

                // Look for enemies close enough to get attacked
                bool enemyNearby = false;
                // A civilization's units count when its danger state is not None, when the
                // source's patch is unowned, or when the patch belongs to another civilization. So
                // only an owning civilization in state None is skipped.
                foreach (MilitaryGuy unit in
                    from civ in
                        asset.Planet.Civilizations
                    where
                        civ.DangerState != CivilizationDangerStates.None ||
                        asset.Patch.Owner == null || asset.Patch.Owner != civ
                    from unit in civ.MilitaryUnits
                    select unit)
                {
                    // Only a military unit of a matching civilization within agroRange patch
                    // indices counts as nearby and makes the animals attack.
                    if (asset.Patch.Index > unit.PatchIndex - agroRange &&
                        asset.Patch.Index < unit.PatchIndex + agroRange)
                    {
                        // With agroRange 3 and a unit at index 10, only sources at indices 8 to 12
                        // pass the strict comparisons.
                        enemyNearby = true;

                        // Animals already attacking keep their target, and animals with no
                        // behavior are untouched. If several units are near, the first one claims
                        // the animals, because later units find them already attacking.
                        asset.Animals.Where(a => a.Behavior != null && a.Behavior.GetType() != typeof (AttackBehavior)).
                            ToList().ForEach(a => a.Behavior = new AttackBehavior(a, unit));
                    }
                }

                // No enemy units around, attack random pop
                if (!enemyNearby && owner != null && owner.DangerState == CivilizationDangerStates.Hostile &&
                    owner.Guys.Count(g => g.GetType() != typeof (MilitaryGuy)) > 0)
                {
                    // Each non-attacking animal targets a random member of owner.Guys from a fresh
                    // shuffle and gets the panic speed boost.
                    asset.Animals.Where(a => a.Behavior != null && a.Behavior.GetType() != typeof (AttackBehavior)).
                        ToList().ForEach(a => { a.Behavior = new AttackBehavior(a, owner.Guys.Shuffle(RandomHelper.Random).First()); a.MaxSpeed.Add(panicSpeedBoost); });
                }

                // It's not hostile towards us anymore
                if (!enemyNearby && owner != null && owner.DangerState != CivilizationDangerStates.Hostile)
                    asset.Animals.Where(a => a.Behavior != null && a.Behavior.GetType() == typeof (AttackBehavior)).
                        ToList().ForEach(a =>
                        {
                            // Returns the animal to the definition's default behavior and drops
                            // the panic boost.
                            a.Behavior = asset.Definition.BehaviorFactory.CreateBehavior(a, null);
                            a.MaxSpeed.Remove(panicSpeedBoost);
                        });
            }

            // Tick all animals
            planet.Animals.Animals.ToArray().Foreach(a =>
            {
                // Animals are ticked over a copy, so the loop stays valid if a behavior changes
                // the animal collection.
                if (a.Behavior != null)
                {
                    a.Behavior.Tick(planet);
                }
            });
        }

        public AnimalLogic Logic
        {
            get
            {
                return planet.Animals;
            }
        }

        /// <summary>
        /// A patch is eligible once EvolutionDelay seconds (a flora parameter) have passed since
        /// its last evolution. With a delay of 30 and a last evolution at 100s, it is eligible
        /// after 130s. The timestamp resets only on success, so a failed patch retries on every
        /// tick.
        /// </summary>
        protected override void Tick(GameTime gameTime)
        {
            foreach (Patch patch in planet.Surface)
            {
                if (patch.AnimalSource != null
                    && patch.LastEvolutionTime + TimeSpan.FromSeconds(planet.Parameters.Flora.EvolutionDelay) < gameTime.TotalGameTime
                    && Evolve(patch.AnimalSource))
                {
                    patch.LastEvolutionTime = gameTime.TotalGameTime;
                }
            }
        }

        /// <summary>
        /// Picks an evolution by roulette over the candidates' Chance values. Candidates are
        /// entries with negative Advertise that are not globally locked and that pass both
        /// AnimalLogic requirements and all growth requirements. With chances 0.2 and 0.3 and a
        /// draw of 0.45, the first fails and leaves 0.25, so the second wins. If the draw exceeds
        /// the chance total, nothing evolves and false is returned. Unlike the action path, this
        /// spawns immediately.
        /// </summary>
        private bool Evolve(AnimalSourceAsset assetToEvolve)
        {
            AnimalDefinition evolution = null;
            float p = RandomHelper.NextFloat();

            var fittingEvolutions = assetToEvolve.Definition.Evolutions.Where(
                (NatureAssetEvolution<AnimalDefinition> e) => e.Advertise < 0
                    && !e.Asset.IsGloballyLocked
                    && AnimalLogic.MeetsRequirements(e.Asset, assetToEvolve.Patch, assetToEvolve) == FailureReason.None
                    && (e.Requirements == null
                        || e.Requirements.Length == 0
                        || e.Requirements.All(r => r.CheckGrowthRequirements(e.Asset, planet,
                            assetToEvolve.Patch, assetToEvolve) == FailureReason.None))
                    );

            foreach (var entry in fittingEvolutions)
            {
                if (entry.Chance >= p)
                {
                    evolution = entry.Asset;
                    break;
                }
                p -= entry.Chance;
            }

            if (evolution == null)
            {
                return false;
            }

            Logic.SpawnAnimalSource(evolution, assetToEvolve.Patch, null, null, true);
            return true;
        }

        /// <summary>
        /// Filled by OnEvolveAsset and drained at the start of Update.
        /// </summary>
        private readonly List<KeyValuePair<AnimalSourceAsset, AnimalDefinition>> pendingEvolutions =
            new List<KeyValuePair<AnimalSourceAsset, AnimalDefinition>>();

        /// <summary>
        /// A source that is already pending or queued is ignored. The cast is backed by the sink
        /// filter, which only passes AnimalSourceAsset assets, and the target definition comes from
        /// the evolution advertiser.
        /// </summary>
        private void OnEvolveAsset(EvolveAssetAction evolution)
        {
            if (evolution.Asset.HasPendingEvolution ||
                pendingEvolutions.Any(e => e.Key == evolution.Asset))
            {
                return;
            }

            // Evolve in next tick instead of doing it immediately to avoid
            // modifying planet state between Controller-Ticks.
            evolution.Asset.HasPendingEvolution = true;
            pendingEvolutions.Add(new KeyValuePair<AnimalSourceAsset, AnimalDefinition>(
                (AnimalSourceAsset)evolution.Asset, (AnimalDefinition)evolution.EvolutionAdvertiser.EvolutionDefinition));
        }

        public override float TickRate
        {
            get
            {
                return 0.1f;
            }
        }
    }
}
