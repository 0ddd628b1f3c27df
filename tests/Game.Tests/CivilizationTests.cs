/*
 * Builds small planets through ModelFixture and checks the civilization model. The cases cover
 * villages founded by a giant's ability and by settling nomads, the food and patch ownership that
 * follow a village's reach, and requirement handles that track village stats. They also cover
 * danger and housing policies, wars and truces, villager tasks, and a token round trip of
 * civilization state. Found and PlantFood set up content directly, and Run drives a task's
 * coroutine while updating its worker in step with the planet clock. Most tests assert straight
 * after changing a value, with no time step between the change and the check.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Coroutines;
using Reus.Controller.Civilizations;
using Reus.Controller.Civilizations.High_Level;
using Reus.Controller.Civilizations.Policies;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.Model.Wars;
using Reus.Settings.Model;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class CivilizationTests
    {
        #region Content, set up the way the content reader fills it

        /// <summary>
        /// Creates a civilization centred on the given patch and adds it to the planet's list. The
        /// 10f matches the population of 10 asserted after the round trip below.
        /// </summary>
        private static Civilization Found(Planet planet, int center, string name)
        {
            var civ = new Civilization(planet, planet.Surface[center], 10f, name);
            planet.Civilizations.Add(civ);
            return civ;
        }

        private static void PlantFood(Planet planet, int patch, float abundance)
        {
            var definition = new FloraAssetDefinition { Name = "Berries", Specialization = AssetSpecialization.Fruits, FloraRange = 1, Abundance = abundance };
            // The definition's Requirements are set to an empty array through Set, and its
            // Abundance is the food amount the reach test sums.
            planet.Flora.SpawnFloraAsset(Set(definition, "Requirements", new IAssetRequirement[0]), planet.Surface[patch], null);
        }

        /// <summary>
        /// Runs a task as the settlement does, moving its worker and the clock a tenth of a second
        /// per tick.
        /// </summary>
        private static void Run(Planet planet, AbstractTask task)
        {
            // The loop stops after 2000 ticks, 200 s of game time, even if the task has not
            // finished, and callers assert afterwards. Each tick advances the clock and the
            // worker's mind, speed and state before the coroutine resumes.
            var coroutine = new Coroutine(task.Execute());
            for (int i = 0; i < 2000 && !coroutine.IsDone; i++)
            {
                var step = TimeSpan.FromSeconds(0.1);
                planet.GameTime += step;
                task.Worker.UpdateMind(step);
                task.Worker.UpdateSpeed(step);
                task.Worker.UpdateState(step);
                coroutine.Tick();
            }
        }

        #endregion

        [Fact]
        public void CreateVillageAbilityFoundsAVillageOnThePatchForEachCharge()
        {
            var planet = NewPlanet();
            // The giant stands on the centre of patch 8 and casts on patch 12.
            var giant = new Giant(planet, GiantType.Rock, false) { Position = planet.Surface[8].RelativeCenterIndex };
            planet.Giants.Add(giant);
            giant.Abilities.Add(Ability.CreateVillage);
            var ability = (IActivePatchAbility)AbilityReflectory.Instance[Ability.CreateVillage];

            // Each cast installs a fresh state and processes it in 0.1 s steps, up to 200 of them,
            // until State clears. After two casts there is one village centred on patch 12, which
            // owns that patch, and the ability has no charges left.
            for (var cast = 0; cast < 2; cast++)
            {
                giant.State = ability.CreateState(giant, planet.Surface[12]);
                for (int i = 0; i < 200 && giant.State != null; i++)
                    giant.ProcessState(planet.GameTime, TimeSpan.FromSeconds(0.1));
            }

            var village = Assert.Single(planet.Civilizations);
            Assert.Same(planet.Surface[12], village.Center);
            Assert.Same(village, planet.Surface[12].Owner);
            Assert.False(giant.Abilities[Ability.CreateVillage].HasCharges);
        }

        [Fact]
        public void NomadsSettleAtTheirGoalOnlyWhereTheCoreIsFertile()
        {
            var planet = NewPlanet();
            // Every patch is made forest, then patch 30 a mountain, and only patches 14 and 33 get
            // abundance 1. Of the two groups, heading for 12 and 31, only one village results, at
            // 12, and one of the two available nomads is left.
            for (var i = 0; i < planet.PlanetPatchCount; i++)
                planet.Surface[i].DebugLockPatchType(PatchType.Forest);
            planet.Surface[30].DebugLockPatchType(PatchType.Mountain);
            planet.Surface[14].Abundance.InitialValue = 1;
            planet.Surface[33].Abundance.InitialValue = 1;
            planet.AvailableNomads = 2;
            planet.Nomads.Add(new Nomads(planet.Surface[5], planet.Surface[12]));
            planet.Nomads.Add(new Nomads(planet.Surface[25], planet.Surface[31]));
            var controller = new NomadController(planet, ModelSettings.Instance.CivParams.Nomad);

            for (int i = 0; i < 200 && planet.Nomads.Any(); i++)
            {
                // The clock is advanced first, so the controller's GameTime carries the new total
                // along with 0.1 s elapsed.
                planet.GameTime += TimeSpan.FromSeconds(0.1);
                controller.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(0.1)));
            }

            Assert.Empty(planet.Nomads);
            var village = Assert.Single(planet.Civilizations);
            Assert.Same(planet.Surface[12], village.Center);
            Assert.Equal(1, planet.AvailableNomads);
        }

        [Fact]
        public void VillageSumsTheResourcesOfTheAssetsInItsReach()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            PlantFood(planet, 12, 3f);
            PlantFood(planet, 14, 5f);

            // A village centred on 10 reaches patches 8 to 12, so only the 3f food on patch 12
            // counts.
            Assert.Equal(new[] { 8, 9, 10, 11, 12 }, civ.Reach.Select(p => p.Index));
            Assert.Same(civ, planet.Surface[12].Owner);
            Assert.Equal(3f, civ.TotalFood);

            // A left span of 3 extends the reach to patch 14, so the total becomes 3 + 5 = 8.
            civ.ReachLeft.Span = 3;

            Assert.Same(civ, planet.Surface[14].Owner);
            Assert.Equal(8f, civ.TotalFood);

            // An additive efficiency modifier of 1 doubles the total to 16.
            civ.PopulationEfficiency.Add(new AdditiveValueChainModifier(1f, ValueChainModifierPriority.Initial));
            Assert.Equal(16f, civ.TotalFood);
        }

        [Fact]
        public void ProjectRequirementFollowsTheVillageStat()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            // Food in use must lie between 50 and 1000. With Found's population of 10 the handle
            // is inactive. Adding 45 population activates it, and setting population to 20
            // deactivates it again.
            var requirement = new RangeRequirement { Target = CivilizationVariable.FoodInUse, Min = 50, Max = 1000 };
            var handle = requirement.CreateHandle(new CivChallenge(civ, new CivChallengeDescription(), planet.Surface[11]));

            Assert.False(handle.IsActive);
            civ.IncreaseStatInstantly(CivMainStat.Population, 45, false);
            Assert.True(handle.IsActive);
            Assert.True(requirement.RequirementMet(civ));

            civ.Population = 20;
            Assert.False(handle.IsActive);
        }

        [Fact]
        public void MineReachRequirementFollowsTheVillageReach()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            var mine = planet.Mines.PlaceMine(Gold, planet.Surface[12], null);
            // Set returns its target, so the calls chain. Min is the current left and right spans
            // plus one, so CouldActivate is false until the left span grows by one, and that
            // growth raises the listener's event exactly once.
            var requirement = Set(Set(new CivStatActivationRequirement(), "Stat", CivStatActivationRequirement.StatType.Reach), "Min", civ.ReachLeft.Span + civ.ReachRight.Span + 1f);
            var changes = 0;
            requirement.CreateListener(mine).ActivationStateChanged += (s, e) => changes++;
            Assert.False(requirement.CouldActivate(mine));

            civ.ReachLeft.Span++;
            Assert.True(requirement.CouldActivate(mine));
            Assert.Equal(1, changes);
        }

        [Fact]
        public void OtherCivRequirementsCompareWithTheOtherVillages()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            var rival = Found(planet, 30, "Kish");
            // Only neighbours are compared, here the rival centred on 30. The rival's 40 wealth
            // keeps the handle inactive until the village reaches 50. The StatRequirement with
            // StatValue 40 is then met by 50.
            var requirement = new BetterThanRequirement { BetterThan = true, CivilizationVariable = CivilizationVariable.WealthInUse, OnlyNeighbours = true };
            var handle = requirement.CreateHandle(new CivChallenge(civ, new CivChallengeDescription(), planet.Surface[11]));

            rival.Wealth = 40;
            Assert.False(handle.IsActive);
            civ.Wealth = 50;
            Assert.True(handle.IsActive);
            Assert.Equal(new[] { rival }, ((OtherCivRequirementHandle)handle).OtherCivilizations);
            Assert.True(new StatRequirement { CivilizationVariable = CivilizationVariable.WealthInUse, BetterThan = true, StatValue = 40, Amount = 1 }.RequirementMet(civ));
        }

        [Fact]
        public void GreedApathyAndToxicityMakeTheIrresponsibility()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            var raised = 0;
            civ.PropertyChanged[CivilizationProperties.Irrisponsibility] += (s, e) => raised++;

            // Each InitialValue change raises the irresponsibility notification once, so two in
            // all. The sum 30 + 10 gives 40, with a ratio of 0.4, and WealthGreed reads the greed
            // of 30.
            civ.Greed.InitialValue = 30;
            civ.Apathy.InitialValue = 10;

            Assert.Equal(2, raised);
            Assert.Equal(40, civ.Irresponsibility);
            Assert.Equal(0.4f, civ.IrresponsibilityRatio);
            Assert.Equal(30, civ[CivilizationVariable.WealthGreed]);
        }

        [Fact]
        public void DangerAboveTheAcceptanceSetsPatrollingAndStopsGreedGrowing()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            civ.DangerAcceptance = 2;
            civ.DangerPatrollingLevel = 10;
            civ.GreedGrowth.InitialValue = 3;
            var policy = new DangerPolicy(civ);
            // The elapsed time is TickRate plus 0.2 s, and the same tick is passed to both
            // updates.
            var tick = new GameTime(planet.GameTime, TimeSpan.FromSeconds(policy.TickRate + 0.2));

            // Danger 2 on patch 11 is no more than the acceptance of 2, so the state is Accepting
            // and greed growth stays at 3.
            planet.Surface[11].Danger.InitialValue = 2;
            policy.Update(tick);
            Assert.Equal(CivilizationDangerStates.Accepting, civ.DangerState);
            Assert.Equal(3, civ.GreedGrowth.Value);

            // Danger 5 exceeds the acceptance, which gives Patrolling and drops greed growth to 0.
            planet.Surface[11].Danger.InitialValue = 5;
            policy.Update(tick);
            Assert.Equal(CivilizationDangerStates.Patrolling, civ.DangerState);
            Assert.Equal(0, civ.GreedGrowth.Value);
        }

        [Fact]
        public void WealthAndTechnologyAskForBetterHousesButNoMoreWhileTheyUseNoHouseSlots()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            // Every building whose property is not None becomes LargeHouse1, and then wealth and
            // technology are both set to 500.
            foreach (var house in civ.MyRealEstate.Where(b => b.BuildingProperty != BuildingProperties.None))
                house.BuildingProperty = BuildingProperties.MainBuildings.LargeHouse1;
            civ.Wealth = civ.Technology = 500;

            // After one 5.2 s update exactly one building has left NormalOperation, and its
            // property is still LargeHouse1.
            new HousingPolicy(civ).Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(5.2)));

            var building = Assert.Single(civ.MyRealEstate, b => b.State != BlockState.NormalOperation);
            Assert.Same(BuildingProperties.MainBuildings.LargeHouse1, building.BuildingProperty);
        }

        [Fact]
        public void WarIsDeclaredAndEndsInATruce()
        {
            var planet = NewPlanet();
            var ur = Found(planet, 10, "Ur");
            var kish = Found(planet, 30, "Kish");
            War added = null;
            planet.Wars.WarAdded += (s, e) => added = e.War;

            // WarAdded is raised during RequestWar with the returned war. Kish lists the war, and
            // Ur is its offensive side.
            var war = planet.Wars.RequestWar(ur, kish, true, false, "Border War");

            Assert.Same(war, added);
            Assert.Same(war, kish.Wars.Single());
            Assert.True(war.IsDefensive);
            Assert.True(war.IsOffensive(ur));
            Assert.Same(kish, war.OtherCivilization(ur));

            // Removal leaves a truce on both sides: Ur's is keyed by Kish, and Kish's ends 30 s
            // after the current game time. Requesting another war during the truce throws.
            planet.Wars.Remove(war);

            Assert.Empty(ur.Wars);
            Assert.Equal(kish, ur.Truces.Single().Key);
            Assert.Equal(planet.GameTime + TimeSpan.FromSeconds(30), kish.Truces.Single().Value);
            Assert.Throws<Exception>(() => planet.Wars.RequestWar(ur, kish, false, false, "None"));
        }

        [Fact]
        public void FallenSoldierIsReportedByHisWar()
        {
            var planet = NewPlanet();
            var ur = Found(planet, 10, "Ur");
            var war = planet.Wars.RequestWar(ur, Found(planet, 30, "Kish"), true, true, "Border War");
            var soldier = new MilitaryGuy(ur, 0.3f);
            war.MilitaryUnits.Add(soldier);
            MilitaryGuy fallen = null;
            war.UnitDied += (s, e) => fallen = e.Unit;

            Assert.Same(soldier, war.GetFightingUnit(ur));
            // UnitDied is raised at once, with no time step, and the war then returns no fighting
            // unit for Ur.
            soldier.StartDyingSlowly();

            Assert.Same(soldier, fallen);
            Assert.Null(war.GetFightingUnit(ur));
        }

        [Fact]
        public void VillagerFinishesHisTaskAndTakesTheNext()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            // Horizontal positions are fractions of the patch count, so 10.5 over the count is the
            // middle of patch 10 and the drop point is the middle of patch 11.
            var guy = new Guy(civ, 10.5f / planet.PlanetPatchCount, 0.5f, false);
            civ.Guys.Add(guy);
            var drop = new DropJunkLocationTask(planet, new Vector2(11.5f / planet.PlanetPatchCount, 0.5f));

            // Run reads task.Worker, so the task is handed to the villager before it runs.
            guy.ReplaceTask(drop);
            Run(planet, drop);

            Assert.Equal(AbstractTask.TaskProgress.Finished, drop.Progress);
            Assert.Equal(drop.Destination, civ.Junk.Single().Location);
            Assert.Equal(drop.Destination, guy.Position);

            // Replacing the finished task makes the new one current, and TaskList keeps both in
            // order. Running it removes the villager from the village.
            var leave = new LeaveCivilizationTask(planet);
            guy.ReplaceTask(leave);

            Assert.Same(leave, guy.Task);
            Assert.Equal(new AbstractTask[] { drop, leave }, civ.TaskList);
            Run(planet, leave);
            Assert.DoesNotContain(guy, civ.Guys);
        }

        [Fact]
        public void CivilizationStateSurvivesTheTokenTree()
        {
            var planet = NewPlanet();
            var civ = Found(planet, 10, "Ur");
            civ.Wealth = 25;
            civ.Greed.InitialValue = 7;
            civ.ReachRight.Span = 2;
            civ.AddWarMark(Found(planet, 30, "Kish"));
            civ.Guys.Add(new Guy(civ, 10.25f / planet.PlanetPatchCount, 0.5f, false));

            Token read;
            using (var stream = new MemoryStream())
            using (var serializer = new TokenSerializer())
            {
                serializer.Serialize(stream, planet.Civilizations.Serialize());
                // Writing leaves the stream at its end, so it is rewound before the token is read
                // back.
                stream.Position = 0;
                read = serializer.Deserialize(stream);
            }
            var loaded = NewPlanet();
            // The token is loaded into a fresh planet, and the copy is found by name.
            loaded.Civilizations.Deserialize(read);
            var copy = loaded.Civilizations.First(c => c.Name == "Ur");

            // Wealth, population and greed are restored, as are the reach indices and ownership of
            // patch 7 on the loaded planet. The war mark still names Kish, and the villager keeps
            // his position with a back-reference to the copy.
            Assert.Equal((25f, 10f, 7f), (copy.Wealth, copy.Population, copy.Greed.Value));
            Assert.Equal(civ.Reach.Select(p => p.Index), copy.Reach.Select(p => p.Index));
            Assert.Same(copy, loaded.Surface[7].Owner);
            Assert.Equal("Kish", copy.WarMarks.Single().Loser);
            Assert.Equal(civ.Guys.Single().Position, copy.Guys.Single().Position);
            Assert.Same(copy, copy.Guys.Single().Civilization);
        }
    }
}
