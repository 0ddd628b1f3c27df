/*
 * Checks giant abilities on a fresh fixture planet. Each test changes the settings object that
 * AbilityReflectory holds for an ability and places a giant on a numbered patch. It casts by
 * installing the ability's state and stepping game time until the giant has no state. It then
 * checks patch types, mines, flora, charges, ambassadors or village HP. The last test writes the
 * giant collection through the token serializer and runs the copy it reads back.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Controller.Giants;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class GiantTests
    {
        /// <summary>
        /// Each simulated step is a tenth of a second, so Run's cap of 1000 steps allows 100
        /// seconds of game time.
        /// </summary>
        private static readonly TimeSpan Step = TimeSpan.FromSeconds(0.1);

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own planet and
        /// giants.
        /// </summary>
        private readonly Planet planet = NewPlanet();

        /// <summary>
        /// Puts the giant at the centre index of the given patch and registers it with the planet,
        /// returning it so tests can cast with it.
        /// </summary>
        private Giant NewGiant(int patch, GiantType type = GiantType.Rock)
        {
            var giant = new Giant(planet, type, false) { Position = planet.Surface[patch].RelativeCenterIndex };
            planet.Giants.Add(giant);
            return giant;
        }

        /// <summary>
        /// The type argument must be the settings container type the ability uses, or the cast
        /// throws InvalidCastException. Changes made through the result alter that settings object
        /// in place.
        /// </summary>
        private static TContainer Settings<TContainer>(Ability ability)
        {
            return (TContainer)AbilityReflectory.Instance[ability].Settings;
        }

        /// <summary>
        /// Runs the giant's state to its end, each animation ending as soon as it is played.
        /// </summary>
        private void Run(Giant giant)
        {
            // Stops once the state is null or after 1000 steps; reaching the cap does not fail the
            // test, so only the later asserts catch an unfinished state.
            for (int i = 0; i < 1000 && giant.State != null; i++)
            {
                // Game time moves before ProcessState, so the state sees the new time together
                // with the matching elapsed Step.
                planet.GameTime += Step;
                giant.ProcessState(planet.GameTime, Step);
                // Reports the latest played animation as ended straight away, so no step waits on
                // an animation's length.
                if (giant.Animation.LastAnimationEvent != null)
                    giant.Animation.LastAnimationEvent.Context.OnAnimationEnded(new AnimationEndEventArgs(false));
            }
        }

        private void Cast(Giant giant, Ability ability, Patch patch)
        {
            // The ability builds the state for the target patch and it is installed directly. Cast
            // checks neither effectiveness nor charges, so any refusal the tests observe comes
            // from running that state.
            giant.State = ((IActivePatchAbility)AbilityReflectory.Instance[ability]).CreateState(giant, patch);
            Run(giant);
        }

        [Fact]
        public void RaiseMountainTurnsThePatchesInItsRangeIntoMountainsAndIsRefusedWhereAllAreMountains()
        {
            // With radius 1 around patch 12, patches 11 to 13 are expected to turn to mountain
            // while patch 15 stays as it was.
            Settings<AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>>(Ability.RaiseMountain).Settings.Radius = 1;
            var giant = NewGiant(10);
            var target = planet.Surface[12];
            var ability = (IActivePatchAbility)AbilityReflectory.Instance[Ability.RaiseMountain];

            Assert.Equal(AbilityEffectiveness.Effective, ability.CalculateEffectiveness(giant, target));
            Cast(giant, Ability.RaiseMountain, target);

            Assert.Equal(target, giant.Patch);
            Assert.All(new[] { 11, 12, 13 }, i => Assert.Equal(PatchType.Mountain, planet.Surface[i].Type));
            Assert.NotEqual(PatchType.Mountain, planet.Surface[15].Type);
            // Once every patch in range is a mountain, the same cast is rated NoEffect.
            Assert.Equal(AbilityEffectiveness.NoEffect, ability.CalculateEffectiveness(giant, target));
        }

        [Fact]
        public void CreateForestTurnsTheLandInItsRangeIntoForestAndLeavesTheMountain()
        {
            Settings<AbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings>>(Ability.CreateForest).Levels[0].Range = 1;
            var giant = NewGiant(10, GiantType.Forest);
            // Lifting patch 13 above the mountain threshold makes it a mountain, which the cast
            // must leave alone.
            planet.Surface[13].Elevation = Patch.MountainHeightThreshold + 1;

            Cast(giant, Ability.CreateForest, planet.Surface[12]);

            Assert.All(new[] { 11, 12 }, i => Assert.Equal(PatchType.Forest, planet.Surface[i].Type));
            Assert.Equal(PatchType.Mountain, planet.Surface[13].Type);
            Assert.Equal(0, giant.Abilities[Ability.CreateForest].NumCharges);
        }

        [Fact]
        public void CreateMineAbilityPlacesTheMineralOfItsLevel()
        {
            // Only Gold is listed, so the new mine must use the fixture's Gold definition.
            Settings<AbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings>>(Ability.PreciousMetals).Levels[0].MineTypes = new[] { "Gold" };
            var giant = NewGiant(10);

            Cast(giant, Ability.PreciousMetals, planet.Surface[10]);

            Assert.Same(Gold, planet.Surface[10].Mine.Definition);
            Assert.Equal(0, giant.Abilities[Ability.PreciousMetals].NumCharges);
        }

        [Fact]
        public void PlantAbilityCastOnAPatchWithAMineTakesTheMinesPlace()
        {
            Settings<AbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings>>(Ability.PreciousMetals).Levels[0].MineTypes = new[] { "Gold" };
            Settings<AbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings>>(Ability.PlantFruitTree).Levels[0].Unlocks = new[] { "Blueberry" };
            Cast(NewGiant(10), Ability.PreciousMetals, planet.Surface[10]);

            // A second giant plants on the patch the first one mined, and the flora is expected to
            // replace the mine.
            Cast(NewGiant(10, GiantType.Forest), Ability.PlantFruitTree, planet.Surface[10]);

            Assert.Same(Blueberry, planet.Surface[10].SpecialAsset.Definition);
            Assert.Null(planet.Surface[10].Mine);
        }

        [Fact]
        public void SpentChargeStopsASecondCastUntilTheCooldownHasRun()
        {
            // Radius 0 limits each cast to its target patch, so patch 20 alone shows whether a
            // cast took effect.
            Settings<AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>>(Ability.RaiseMountain).Settings.Radius = 0;
            var giant = NewGiant(10);
            // The controller's Update is used below to let time pass for the ability's cooldown.
            var controller = new GiantController(planet, giant, new UserActionPump());
            Cast(giant, Ability.RaiseMountain, planet.Surface[10]);

            // Right after the first cast the charge is spent, so this cast is expected to change
            // nothing.
            Cast(giant, Ability.RaiseMountain, planet.Surface[20]);
            Assert.NotEqual(PatchType.Mountain, planet.Surface[20].Type);

            // Each update passes an elapsed 0.1 s while the total game time stays put. The 51
            // updates give 5.1 s in all, which the test expects to restore the charge.
            for (int i = 0; i < 51; i++)
                controller.Update(new GameTime(planet.GameTime, Step));
            Cast(giant, Ability.RaiseMountain, planet.Surface[20]);
            Assert.Equal(PatchType.Mountain, planet.Surface[20].Type);
        }

        [Fact]
        public void CreateSwampOnDesertIsRefusedAndLeavesThePatchesDesert()
        {
            var giant = NewGiant(10, GiantType.Swamp);
            var target = planet.Surface[12];
            var ability = (IActivePatchAbility)AbilityReflectory.Instance[Ability.CreateSwamp];
            var range = ((IActiveRangeAbility)ability).GetRange(giant, target).ToArray();
            // Drying each patch in range and clearing wasteland is what makes all of them read as
            // desert.
            foreach (var patch in range)
            {
                patch.Water = 0;
                patch.IsWasteland = false;
            }
            Assert.All(range, p => Assert.Equal(PatchType.Desert, p.Type));

            // The cast is rated NoEffect but still run: the giant goes to the target, yet the
            // patches stay desert.
            Assert.Equal(AbilityEffectiveness.NoEffect, ability.CalculateEffectiveness(giant, target));
            Cast(giant, Ability.CreateSwamp, target);

            Assert.Equal(target, giant.Patch);
            Assert.All(range, p => Assert.Equal(PatchType.Desert, p.Type));
        }

        [Fact]
        public void AmbassadorPickedUpIsCarriedAndRaisesTheAbilityItsTypePaysFor()
        {
            var giant = NewGiant(10);
            var ambassador = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Forest Ambassador"], planet.Surface[14]);
            planet.Ambassadors.Add(ambassador);
            Assert.Equal(1, giant.Abilities[Ability.PreciousMetals].Level);

            giant.State = ((IItemAbility<Ambassador>)AbilityReflectory.Instance[Ability.PickupAmbassador]).CreateState(giant, ambassador);
            Run(giant);

            Assert.Same(giant, Assert.Single(giant.Ambassadors).Giant);
            Assert.Empty(planet.Ambassadors);
            Assert.Null(planet.Surface[14].Ambassador);
            // Carrying the forest ambassador is expected to lift PreciousMetals from level 1 to 2
            // and set PopA to 1.
            Assert.Equal(2, giant.Abilities[Ability.PreciousMetals].Level);
            Assert.Equal(1f, (float)giant.PopA);
        }

        [Fact]
        public void EarthquakeWaveHurtsEveryVillageWithItsCentreInRange()
        {
            var wave = Settings<IAbilitySettingsContainer>(Ability.Earthquake).Levels[0];
            // Set returns the object it changed, so the calls nest. Radius 3 with no damage
            // reduction per patch means villages centred on patches 7 and 13, three indices either
            // side of 10, should both lose HP.
            Set(Set(wave, "Wave1Radius", 3), "Wave1CivDamageReductionPerPatch", 0f);
            var west = new Civilization(planet, planet.Surface[7], 10f, "West");
            planet.Civilizations.Add(west);
            var east = new Civilization(planet, planet.Surface[13], 10f, "East");
            planet.Civilizations.Add(east);

            Cast(NewGiant(10), Ability.Earthquake, planet.Surface[10]);

            Assert.True(west.HP < west.MaxHP);
            Assert.True(east.HP < east.MaxHP);
        }

        [Fact]
        public void GiantStateWrittenThroughTheTokenTreeReadsBackAndCarriesOn()
        {
            var giant = NewGiant(10);
            giant.State = new MoveState(planet.Surface[30]);
            giant.ProcessState(planet.GameTime, Step);

            Token read;
            using (var stream = new MemoryStream())
            using (var serializer = new TokenSerializer())
            {
                // The collection's token tree goes through the binary serializer and back via a
                // memory stream, which is rewound before reading.
                serializer.Serialize(stream, planet.Giants.Serialize());
                stream.Position = 0;
                read = serializer.Deserialize(stream);
            }
            // The copy is read into a new collection on the same planet, while the original giant
            // stays in planet.Giants.
            var loaded = new GiantCollection(planet);
            loaded.Deserialize(read);

            var copy = Assert.Single(loaded);
            Assert.IsType<MoveState>(copy.State);
            Assert.Equal(giant.Position, copy.Position);
            // Running the loaded state must still bring the copy to patch 30.
            Run(copy);
            Assert.Equal(planet.Surface[30], copy.Patch);
        }
    }
}
