/*
 * Tests model rules: value-chain ordering, flora requirements and death, in-range bonus rules,
 * foreach totals, evolution by aspects, animal and plant aspects driven by evolutions or village
 * stats, and patch serialization. Definitions are built in code, with non-public members filled
 * through Set, which returns its target so calls can chain. Internal types come from Make, and
 * most tests start from a new planet from NewPlanet.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.AssetRules;
using Reus.Model.AssetRules.Foreach;
using Reus.Model.Aspects;
using Reus.Model.Aspects.Plants;
using Reus.Model.Civilizations;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class WorldModelTests
    {
        #region Content, set up the way the content reader fills it

        /// <summary>
        /// This is the assembly holding Planet, from which Make loads types by full name.
        /// </summary>
        private static readonly Assembly Model = typeof(Planet).Assembly;

        private static object Make(string typeName)
        {
            // throwOnError true makes a misspelt type name throw, and the second true lets a
            // non-public parameterless constructor run.
            return Activator.CreateInstance(Model.GetType(typeName, true), true);
        }

        private static FloraAssetDefinition SpecialFlora(string name, params IAssetRequirement[] requirements)
        {
            // These definitions use the Fruits specialization and FloraRange 1. The bonus test
            // expects that range to reach patch 11 from patch 10, but not patch 13.
            var definition = new FloraAssetDefinition { Name = name, Specialization = AssetSpecialization.Fruits, FloraRange = 1 };
            return Set(definition, "Requirements", requirements);
        }

        private static FloraAsset Plant(Planet planet, FloraAssetDefinition definition, Patch patch, Asset replacing = null)
        {
            // The last flag is true exactly when an asset is passed as replacing, as in the
            // evolution test.
            return planet.Flora.SpawnFloraAsset(definition, patch, null, replacing, null, replacing != null);
        }

        private static void MakeForest(Patch patch)
        {
            // Sets Water 1 and the fertile type Forest. The flora test expects setting Water back
            // to 0 to make its forest requirement fail.
            patch.Water = 1;
            patch.FertileType = PatchType.Forest;
        }

        #endregion

        [Fact]
        public void ValueChainAppliesModifiersInPriorityOrder()
        {
            var chain = new ValueChain(10);
            chain.Add(new RangeValueChainModifier(0, 25));
            chain.Add(new MultiplyValueChainModifier(2, ValueChainModifierPriority.AspectMul));
            var bonus = new AdditiveValueChainModifier(5, ValueChainModifierPriority.Aspect);
            chain.Add(bonus);

            // From base 10, GetValueAfter(Aspect) stops after the +5 and gives 15. Value goes on
            // to ×2 at AspectMul for 30, and the range 0 to 25 caps that at 25.
            Assert.Equal(15, chain.GetValueAfter(ValueChainModifierPriority.Aspect));
            Assert.Equal(25, chain.Value);

            bonus.Value = -2;
            // Changing the modifier's Value updates the chain in place: (10 - 2) × 2 = 16, which
            // is below the cap.
            Assert.Equal(16, chain.Value);
            chain.Remove(bonus);
            // Without the bonus, 10 × 2 = 20.
            Assert.Equal(20, chain.Value);
        }

        [Fact]
        public void FloraGrowsOnlyWhereItsRequirementsHoldAndDiesWhenTheyFail()
        {
            var planet = NewPlanet();
            var forest = planet.Surface[3];
            MakeForest(forest);
            var definition = SpecialFlora("Oak", new PatchTypeRequirement { Type = PatchType.Forest });

            Assert.False(planet.Flora.AssetMeetsRequirements(out var reasons, definition, planet.Surface[10], false));
            // Patch 10 is not a forest, and the reasons list records why. The overload without
            // reasons gives true on the forest patch.
            Assert.Contains(FailureReason.IsNotPatchType, reasons);
            Assert.True(planet.Flora.AssetMeetsRequirements(definition, forest, false));

            var oak = Plant(planet, definition, forest);
            // Planting puts the oak in the patch's special asset slot.
            Assert.Same(oak, forest.SpecialAsset);
            Assert.True(oak.DeathConnector.IsValid);

            forest.Water = 0;
            // Drying the patch invalidates the death connector at once, with no update step in
            // between.
            Assert.False(oak.DeathConnector.IsValid);
        }

        [Fact]
        public void RuleBonusReachesAssetsInRangeAndLeavesWithItsProvider()
        {
            var planet = NewPlanet();
            var bonus = new BonusSet { Abundance = 3 };
            // The rule gives Abundance 3 to matching flora within the provider's FloraRange, with
            // an empty matcher list, and boosts the matching asset.
            var rule = Set(Set(Set(new FloraAssetInRangeBonusProvider(), "Bonus", bonus), "AssetMatches", new IAssetMatcher[0]),
                "Range", Make("Reus.Model.AssetRules.FloraRangeFloraAssetRangeProvider"));
            Set(rule, "BoostReceiver", AssetInRangeBoostReceiver.MatchingAsset);
            var ruleSet = Set(new RuleSet<IFloraAssetRuleProvider>(), "Rules", new IFloraAssetRuleProvider[] { rule });
            // Only the provider definition carries the rule set; the near and far assets have no
            // rules.
            var provider = Set(SpecialFlora("Provider"), "FloraRules", new[] { ruleSet });

            var inRange = Plant(planet, SpecialFlora("Near"), planet.Surface[11]);
            var outOfRange = Plant(planet, SpecialFlora("Far"), planet.Surface[13]);
            // The provider is planted last, so its rule must reach assets already standing: patch
            // 11 is one away and patch 13 is three away.
            var source = Plant(planet, provider, planet.Surface[10]);

            var synergy = source.RuleHandles.Single();
            Assert.Equal(3, inRange.Abundance.Value);
            Assert.Equal(0, outOfRange.Abundance.Value);
            Assert.True(synergy.IsActive);
            // The bonus set's Abundance 3 is expected to show as 3 Food in the handle's provided
            // bonus.
            Assert.Equal(3, synergy.ProvidedBonusSet[BonusProperty.Food]);

            // Removing the source ends its rule. The bonus leaves the asset on patch 11, the
            // handle goes inactive and patch 10's slot becomes empty.
            source.Remove();

            Assert.Equal(0, inRange.Abundance.Value);
            Assert.False(synergy.IsActive);
            Assert.Null(planet.Surface[10].SpecialAsset);
        }

        [Fact]
        public void MaxTotalOverAnEmptyRangeCountsNoMatch()
        {
            var max = Set(Set(new TotalForeachExpression(), "Operation", TotalOperation.Max), "Reference", 1f);

            var handle = max.CreateHandle(new Patch[0]);

            // With no patches there is nothing to match, so MatchCount must read 0.
            Assert.Equal(0, handle.MatchCount);
        }

        [Fact]
        public void AssetEvolvesOnceItsAspectsMeetTheNextDefinition()
        {
            var planet = NewPlanet();
            var patch = planet.Surface[5];
            var aspect = (PatchAspect)Make("Reus.Model.Aspects.BasicPlantAspect");
            aspect.Name = "Fertile";
            var grown = SpecialFlora("Grown");
            // This is the evolution into Grown. Its requirement, set next, names the aspect called
            // Fertile above.
            var evolution = Set(Set(new NatureAssetEvolution<FloraAssetDefinition>("Grown", 1f), "Asset", grown), "Advertise", 0);
            Set(evolution, "Requirements", new IAssetRequirement[] { Set((AssetRequirement)Make("Reus.Model.Requirements.AspectRequirement"), "Aspects", new[] { "Fertile" }) });
            var young = SpecialFlora("Young");
            Set(young.Evolutions, "SerializableEvolutions", new[] { evolution });

            var sapling = Plant(planet, young, patch);
            Assert.False(sapling.HasEnabledAdvertisedEvolution);

            var gene = new Aspect(patch, aspect, planet.GameTime);
            sapling.Aspects.Add(gene);
            // Adding and activating the aspect meets the Fertile requirement, so the advertised
            // evolution becomes enabled with no update step.
            gene.Activate(planet);
            Assert.True(sapling.HasEnabledAdvertisedEvolution);

            // Passing the sapling as replacing puts the tree in its slot and takes the sapling off
            // the patch. The active aspect moves over to the tree.
            var tree = Plant(planet, sapling.AdvertisedEvolutions.Single().EvolutionDefinition as FloraAssetDefinition, patch, sapling);

            Assert.Same(tree, patch.SpecialAsset);
            Assert.Null(sapling.Patch);
            Assert.Same(gene, tree.Aspects.Single());
            Assert.True(gene.IsActive);
        }

        [Fact]
        public void EvolutionDependingAspectGivesItsBonusSetToAnAnimalThatGrowsFromAspects()
        {
            var planet = NewPlanet();
            var chicken = ModelSettings.Instance.AnimalDefinitions["Chicken"];
            // MemberwiseClone makes a shallow copy of the shared Chicken definition, so assigning
            // Requirements on the copy leaves the definition in ModelSettings as it was.
            var grown = (AnimalDefinition)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chicken, null);
            Set(grown, "Requirements", new IAssetRequirement[] { Set((AssetRequirement)Make("Reus.Model.Requirements.AspectRequirement"), "Aspects", new[] { "Tame" }) });
            var logic = (IAspectHandleProvider)Make("Reus.Model.Aspects.Animals.EvolutionDependingAspect");
            // Each stat gets a base of 1 and a bonus of 5.
            foreach (var stat in new[] { "Abundance", "Valuables", "Mechanics", "Danger", "HP" })
            {
                Set(logic, stat, 1f);
                Set(logic, stat + "Bonus", 5f);
            }
            var source = planet.Animals.SpawnAnimalSource(grown, planet.Surface[10], null);
            var health = source.Health;
            var neighbour = planet.Surface[11];
            var valuables = neighbour.Valuables.Value;

            var gene = new Aspect(planet.Surface[10], logic, planet.GameTime);
            source.Aspects.Add(gene);
            gene.Activate(planet);

            // Health, and the valuables on neighbouring patch 11, are expected to rise by the
            // bonus value 5, not the base 1.
            Assert.Equal(health + 5, source.Health);
            Assert.Equal(valuables + 5, neighbour.Valuables.Value);
        }

        [Fact]
        public void StatDependingAnimalAspectSwitchesSetWhenItsVillagesApathyRRPassesLow()
        {
            var planet = NewPlanet();
            // The village stands on patch 10, two patches from the animal on patch 12.
            var village = new Civilization(planet, planet.Surface[10], 10f, "Ur");
            planet.Civilizations.Add(village);
            var logic = (IAspectHandleProvider)Make("Reus.Model.Aspects.Animals.StatDependingAspect");
            // The test expects the HP of 1 before ApathyRR changes, and HPBonus 5 once ApathyRR
            // has had 10 added against Low 5.
            Set(Set(Set(Set(logic, "Stat", StatType.ApathyRR), "Low", 5f), "HP", 1f), "HPBonus", 5f);
            var source = planet.Animals.SpawnAnimalSource(ModelSettings.Instance.AnimalDefinitions["Chicken"], planet.Surface[12], null);
            var health = source.Health;
            var gene = new Aspect(planet.Surface[12], logic, planet.GameTime);
            source.Aspects.Add(gene);
            gene.Activate(planet);
            Assert.Equal(health + 1, source.Health);

            // Adding to the village's ApathyRR chain is expected to change the animal's health at
            // once, with no update step.
            village.ApathyRR.Add(new AdditiveValueChainModifier(10, ValueChainModifierPriority.Aspect));

            Assert.Equal(health + 5, source.Health);
        }

        [Fact]
        public void PlantAspectOnAVillageStatWaitsOnAnUnownedPatchForAVillage()
        {
            var planet = NewPlanet();
            var logic = (IAspectHandleProvider)Make("Reus.Model.Aspects.Plants.StatDependingAspect");
            // The test expects Abundance 1 while the planet has no village, and AbundanceBonus1's
            // 5 once one is added on patch 10.
            Set(Set(Set(Set(logic, "Stat", StatType.Population), "Low", 0f), "Abundance", 1f), "AbundanceBonus1", 5f);
            var bush = Plant(planet, SpecialFlora("Bush"), planet.Surface[12]);
            var gene = new Aspect(planet.Surface[12], logic, planet.GameTime);
            bush.Aspects.Add(gene);

            // The aspect is activated with no civilization on the planet.
            gene.Activate(planet);
            Assert.Equal(1, bush.Abundance.Value);

            planet.Civilizations.Add(new Civilization(planet, planet.Surface[10], 10f, "Ur"));
            // Adding the civilization reaches the already active aspect without activating it
            // again.
            Assert.Equal(5, bush.Abundance.Value);
        }

        [Fact]
        public void PatchStateSurvivesTheTokenTree()
        {
            // A surface of 5 patches is built with no planet. Index 2 is used on both sides, so
            // the loaded patch sits in the same place.
            var patch = new Surface(5, null)[2];
            patch.Elevation = 3.5f;
            MakeForest(patch);
            patch.AmbassadorLevelUpgrade = AmbassadorLevelUpgrade.Blue;
            patch.LastEvolutionTime = TimeSpan.FromSeconds(42);

            Token read;
            using (var stream = new MemoryStream())
            using (var serializer = new TokenSerializer())
            {
                serializer.Serialize(stream, patch.Serialize());
                // Rewinding lets Deserialize read from the start of what Serialize wrote, not from
                // the end of the stream.
                stream.Position = 0;
                read = serializer.Deserialize(stream);
            }
            var loaded = new Surface(5, null)[2];
            loaded.Deserialize(read);

            Assert.Equal(3.5f, loaded.Elevation);
            Assert.Equal(1, loaded.Water);
            // Type is written only indirectly, through Water and FertileType, and must still read
            // back as Forest.
            Assert.Equal(PatchType.Forest, loaded.Type);
            Assert.Equal(AmbassadorLevelUpgrade.Blue, loaded.AmbassadorLevelUpgrade);
            Assert.Equal(TimeSpan.FromSeconds(42), loaded.LastEvolutionTime);
        }
    }
}
