using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Content;
using Reus.Actions;
using Reus.Controller.Giants;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Aspects.Requirements;
using Reus.Model.Flora;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.Model.Giants;
using Xunit;

namespace Game.Tests
{
    public class GiantTests
    {
        /// <summary>
        /// Hands AbilityReflectory, for each ability, a container of its own settings types with one
        /// level, as the content would.
        /// </summary>
        private class AbilityContent : ContentManager
        {
            public AbilityContent() : base(new GameServiceContainer()) { }

            public override T Load<T>(string assetName)
            {
                var type = typeof(Giant).Assembly.GetTypes().First(t => t.GetCustomAttributes(false)
                    .Any(a => a.GetType().Name == "AbilityAttribute" && (string)a.GetType().GetProperty("SettingsLocation").GetValue(a) == assetName));
                var args = type.GetConstructors().Single().GetParameters()[0].ParameterType.GetGenericArguments();
                var container = Activator.CreateInstance(typeof(AbilitySettingsContainer<,>).MakeGenericType(args));
                var level = (AbilitySettingsLevel)Activator.CreateInstance(args[0], true);
                level.Level = 1;
                level.CooldownTime = 5f;
                var levels = Array.CreateInstance(args[0], 1);
                levels.SetValue(level, 0);
                Set(container, "Levels", levels);
                Set(container, "Settings", Activator.CreateInstance(args[1], true));
                return (T)(object)container;
            }
        }

        private class TestMineAspect : IMineralAspectHandleProvider, IAspectHandle
        {
            public string Name { get { return "Deep"; } }
            public AspectRarity Rarity { get { return AspectRarity.Common; } }
            public IAspectRequirement[] Requirements { get { return null; } }
            public IAspectHandle CreateHandle(Aspect aspect, Planet planet) { return this; }
            public void Destroy() { }
        }

        private static readonly MineDefinition Gold = new MineDefinition();

        static GiantTests()
        {
            var settings = (ModelSettings)RuntimeHelpers.GetUninitializedObject(typeof(ModelSettings));
            var parameters = (AssetHandle<Parameters>)Activator.CreateInstance(typeof(AssetHandle<Parameters>), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "Parameters" }, null);
            typeof(AssetHandle).GetField("asset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(parameters, new Parameters { PatchSettings = new PatchSettings(), Flora = new FloraSettings() });
            var aspects = new AspectDefinitionDatabase();
            Set(aspects, "GeneSerializer", new CategorizableCollection<IAspectHandleProvider>(new IAspectHandleProvider[] { new TestMineAspect() }));
            Set(Gold, "Name", "Gold");
            Set(Gold, "Requirements", new IAssetRequirement[0]);
            var mines = new MineDefinitionDatabase();
            Set(mines, "DefinitionSerializer", new CategorizableCollection<MineDefinition>(new[] { Gold }));
            var animals = new AnimalDefinitionDatabase();
            Set(animals, "DefinitionSerializer", new CategorizableCollection<AnimalDefinition>());
            var flora = new FloraAssetDefinitionDatabase();
            Set(flora, "Definitions", new FloraAssetDefinition[0]);
            var giants = new Dictionary<GiantType, GiantSettings>();
            foreach (GiantType type in Enum.GetValues(typeof(GiantType)))
                giants.Add(type, new GiantSettings { BaseHP = 100, BaseSpeed = 20, GiantWidth = 1, AbilitySignature = Ability.RaiseMountain, AbilityRedSun = Ability.PreciousMetals, AbilityRedMoon = Ability.AspectOfTheDeep });
            foreach (var (name, value) in new (string, object)[] { ("PlanetParams", parameters), ("AspectParams", aspects), ("MineDefinitions", mines), ("AnimalDefinitions", animals),
                ("FloraDefinitions", flora), ("GiantType2Settings", giants), ("GiantAbilityParams", new GiantAbilityParameters()), ("AmbassadorDefinitions", new AmbassadorDefinitionDatabase()) })
                Set(settings, name, value);
            typeof(ModelSettings).GetProperty("Instance").SetValue(null, settings);
            if (AbilityReflectory.Instance == null)
                new AbilityReflectory(new AbilityContent());
        }

        private static void Set(object obj, string property, object value)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(obj, value); return; }
            }
            throw new MissingMemberException(obj.GetType().Name, property);
        }

        private static readonly TimeSpan Step = TimeSpan.FromSeconds(0.1);

        private readonly Planet planet = new Planet(new TokenDictionary(), false, GameMode.Freeplay, new GameSettings { PlanetSize = PlanetSize.Tiny });

        private Giant NewGiant(int patch)
        {
            var giant = new Giant(planet, GiantType.Rock, false) { Position = planet.Surface[patch].RelativeCenterIndex };
            planet.Giants.Add(giant);
            return giant;
        }

        private static TContainer Settings<TContainer>(Ability ability)
        {
            return (TContainer)AbilityReflectory.Instance[ability].Settings;
        }

        /// <summary>
        /// Runs the giant's state to its end, each animation ending as soon as it is played.
        /// </summary>
        private void Run(Giant giant)
        {
            for (int i = 0; i < 1000 && giant.State != null; i++)
            {
                planet.GameTime += Step;
                giant.ProcessState(planet.GameTime, Step);
                if (giant.Animation.LastAnimationEvent != null)
                    giant.Animation.LastAnimationEvent.Context.OnAnimationEnded(new AnimationEndEventArgs(false));
            }
        }

        private void Cast(Giant giant, Ability ability, Patch patch)
        {
            giant.State = ((IActivePatchAbility)AbilityReflectory.Instance[ability]).CreateState(giant, patch);
            Run(giant);
        }

        [Fact]
        public void RaiseMountainTurnsThePatchesInItsRangeIntoMountainsAndIsRefusedWhereAllAreMountains()
        {
            Settings<AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>>(Ability.RaiseMountain).Settings.Radius = 1;
            var giant = NewGiant(10);
            var target = planet.Surface[12];
            var ability = (IActivePatchAbility)AbilityReflectory.Instance[Ability.RaiseMountain];

            Assert.Equal(AbilityEffectiveness.Effective, ability.CalculateEffectiveness(giant, target));
            Cast(giant, Ability.RaiseMountain, target);

            Assert.Equal(target, giant.Patch);
            Assert.All(new[] { 11, 12, 13 }, i => Assert.Equal(PatchType.Mountain, planet.Surface[i].Type));
            Assert.NotEqual(PatchType.Mountain, planet.Surface[15].Type);
            Assert.Equal(AbilityEffectiveness.NoEffect, ability.CalculateEffectiveness(giant, target));
        }

        [Fact]
        public void CreateMineAbilityPlacesTheMineralOfItsLevel()
        {
            Settings<AbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings>>(Ability.PreciousMetals).Levels[0].MineTypes = new[] { "Gold" };
            var giant = NewGiant(10);

            Cast(giant, Ability.PreciousMetals, planet.Surface[10]);

            Assert.Same(Gold, planet.Surface[10].Mine.Definition);
            Assert.Equal(0, giant.Abilities[Ability.PreciousMetals].NumCharges);
        }

        [Fact]
        public void AspectAbilityPlantsAnAspectOfItsLevelOnTheAsset()
        {
            Settings<AbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings>>(Ability.PreciousMetals).Levels[0].MineTypes = new[] { "Gold" };
            var giant = NewGiant(10);
            var deep = (IActivePatchAbility)AbilityReflectory.Instance[Ability.AspectOfTheDeep];
            ((AspectAbilitySettingsLevel)deep.Settings.Levels[0]).Aspects = new[] { "Deep" };
            Assert.Equal(AbilityEffectiveness.NoEffect, deep.CalculateEffectiveness(giant, planet.Surface[10]));
            Cast(giant, Ability.PreciousMetals, planet.Surface[10]);

            Cast(giant, Ability.AspectOfTheDeep, planet.Surface[10]);

            var aspect = Assert.Single(planet.Surface[10].Mine.Aspects);
            Assert.Equal("Deep", aspect.Logic.Name);
            Assert.True(aspect.IsActive);
        }

        [Fact]
        public void SpentChargeStopsASecondCastUntilTheCooldownHasRun()
        {
            Settings<AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>>(Ability.RaiseMountain).Settings.Radius = 0;
            var giant = NewGiant(10);
            var controller = new GiantController(planet, giant, new UserActionPump());
            Cast(giant, Ability.RaiseMountain, planet.Surface[10]);

            Cast(giant, Ability.RaiseMountain, planet.Surface[20]);
            Assert.NotEqual(PatchType.Mountain, planet.Surface[20].Type);

            for (int i = 0; i < 51; i++)
                controller.Update(new GameTime(planet.GameTime, Step));
            Cast(giant, Ability.RaiseMountain, planet.Surface[20]);
            Assert.Equal(PatchType.Mountain, planet.Surface[20].Type);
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
                serializer.Serialize(stream, planet.Giants.Serialize());
                stream.Position = 0;
                read = serializer.Deserialize(stream);
            }
            var loaded = new GiantCollection(planet);
            loaded.Deserialize(read);

            var copy = Assert.Single(loaded);
            Assert.IsType<MoveState>(copy.State);
            Assert.Equal(giant.Position, copy.Position);
            Run(copy);
            Assert.Equal(planet.Surface[30], copy.Patch);
        }
    }
}
