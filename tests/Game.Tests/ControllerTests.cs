using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Coroutines;
using Reus;
using Reus.Actions;
using Reus.Controller;
using Reus.Controller.Civilizations.Policies;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Flora;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.Settings;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.Settings.Controller;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.Model.Giants;
using Xunit;

namespace Game.Tests
{
    public class ControllerTests
    {
        #region Content, filled the way the content reader fills it

        /// <summary>
        /// Hands AbilityReflectory, for each ability, a container of its own settings types with one level.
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

        private static readonly FloraAssetDefinition Blueberry = new FloraAssetDefinition { Name = "Blueberry", Specialization = AssetSpecialization.Fruits, FloraRange = 1 };

        /// <summary>
        /// A mine that a village only works once it has 1000 technology.
        /// </summary>
        private static readonly MineDefinition Gold = new MineDefinition();

        /// <summary>
        /// A level 1 project built in a second, whose mission (a village of episode 5) must be met within two seconds.
        /// </summary>
        private static readonly CivChallengeDescription Granary = NewGranary();

        private static CivChallengeDescription NewGranary()
        {
            var granary = new CivChallengeDescription();
            foreach (var (name, value) in new (string, object)[] { ("Name", "Granary"), ("Level", 1), ("SelectionWeight", 1f), ("BuildDuration", 1f), ("MissionDuration", 2f),
                ("AllowedPatchTypes", new PatchType[0]), ("StartRequirements", new ICivChallengeRequirement[0]), ("MissionRequirements", new ICivChallengeRequirement[] { new EpisodeRequirement { Episode = 5 } }),
                ("LossRequirements", new ICivChallengeRequirement[0]), ("Rewards", new ICivChallengeEffectDescription[0]), ("Penalties", new ICivChallengeEffectDescription[0]) })
                Set(granary, name, value);
            return granary;
        }

        private static readonly Type GameType = typeof(PlanetController).Assembly.GetType("Reus.Game");

        private static readonly ModelSettings Model = NewModelSettings();

        private static ModelSettings NewModelSettings()
        {
            var settings = (ModelSettings)RuntimeHelpers.GetUninitializedObject(typeof(ModelSettings));
            Set(Blueberry, "Requirements", new IAssetRequirement[0]);
            Set(Gold, "Name", "Gold");
            Set(Gold, "Requirements", new IAssetRequirement[0]);
            var technology = new CivStatActivationRequirement();
            Set(technology, "Stat", CivStatActivationRequirement.StatType.Technology);
            Set(technology, "Min", 1000f);
            Set(Gold.ActivationRequirements, "Requirements", new IMineActivationRequirement[] { technology });
            var flora = new FloraAssetDefinitionDatabase();
            Set(flora, "Definitions", new[] { Blueberry });
            var mines = new MineDefinitionDatabase();
            Set(mines, "DefinitionSerializer", new CategorizableCollection<MineDefinition>(new[] { Gold }));
            var animals = new AnimalDefinitionDatabase();
            Set(animals, "DefinitionSerializer", new CategorizableCollection<AnimalDefinition>());
            var giants = Enum.GetValues(typeof(GiantType)).Cast<GiantType>().Distinct().ToDictionary(t => t, t => new GiantSettings
                { BaseHP = 100, BaseSpeed = 20, GiantWidth = 1, AbilitySignature = Ability.RaiseMountain, AbilityRedSun = Ability.PlantFruitTree });
            var civs = new CivilizationParameters { Growth = new GrowthParameters { BaseHP = 100, IrresponsibilityCap = 100, TickTime = 1 }, Nomad = new NomadParameters(), Housing = new HousingParameters { StatMax = 1000 },
                Humanity = new HumanityParameters { SpawnDelay = 4 }, GiantHunting = new GiantHuntingParameters { IrresponsibilityThresholdMin = 100, HateThreshold = 100 }, War = new WarParameters { TruceTime = 30, HPBase = 10, Range = 1, SpeedBase = 1 }, Danger = new DangerParameters() };
            var challenges = new CivChallengeDefinitionDatabase();
            Set(challenges, "SerializableChallanges", new CategorizableCollection<CivChallengeDescription>(new[] { Granary }));
            var parameters = new Parameters { PatchSettings = new PatchSettings(), Flora = new FloraSettings(), CivilizationRadius = 2, MinimumReach = 1 };
            foreach (var (name, value) in new (string, object)[] { ("PlanetParams", Handle(parameters)),
                ("AspectParams", new AspectDefinitionDatabase()), ("MineDefinitions", mines), ("AnimalDefinitions", animals), ("FloraDefinitions", flora), ("GiantType2Settings", giants),
                ("GiantAbilityParams", new GiantAbilityParameters()), ("AmbassadorDefinitions", new AmbassadorDefinitionDatabase()), ("CivParams", civs),
                ("ChallengeDefinitions", challenges) })
                Set(settings, name, value);
            return settings;
        }

        /// <summary>
        /// The model's and the program's parts a session reads are process-wide, so each test sets them anew:
        /// the sound (the FMOD stand-in), unlock settings and hints off.
        /// </summary>
        public ControllerTests()
        {
            typeof(ModelSettings).GetProperty("Instance").SetValue(null, Model);
            if (AbilityReflectory.Instance == null)
                new AbilityReflectory(new AbilityContent());
            var app = (Application)RuntimeHelpers.GetUninitializedObject(typeof(Application));
            Set(app, "AudioManager", new AudioManager("Audio/"));
            typeof(Application).GetProperty("Instance").SetValue(null, app);
            var controllerSettings = (ControllerSettings)RuntimeHelpers.GetUninitializedObject(typeof(ControllerSettings));
            Set(controllerSettings, "UnlockSettings", Handle(new UnlockSettings()));
            typeof(ControllerSettings).GetProperty("Instance").SetValue(null, controllerSettings);
            var global = new GlobalSettings();
            global.Hints.Hints = false;
            global.MakeGlobal();
            planet = new Planet(new TokenDictionary(), true, GameMode.Freeplay, new GameSettings { PlanetSize = PlanetSize.Tiny });
        }

        private static AssetHandle<T> Handle<T>(T asset)
        {
            var handle = (AssetHandle<T>)Activator.CreateInstance(typeof(AssetHandle<T>), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { typeof(T).Name }, null);
            typeof(AssetHandle).GetField("asset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handle, asset);
            return handle;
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

        #endregion

        private static readonly TimeSpan Step = TimeSpan.FromSeconds(0.1);

        /// <summary>
        /// A tiny planet taken as loaded, so the normal session starts without its scripted opening.
        /// </summary>
        private readonly Planet planet;

        private void Run(PlanetController controller, Giant giant, double seconds)
        {
            for (var t = 0.0; t < seconds; t += Step.TotalSeconds)
            {
                controller.Update(new GameTime(planet.GameTime, Step));
                if (giant.Animation.LastAnimationEvent != null)
                    giant.Animation.LastAnimationEvent.Context.OnAnimationEnded(new AnimationEndEventArgs(false));
            }
        }

        private static void Do(PlanetController controller, Giant giant, Ability ability, Patch patch)
        {
            var state = ((IActivePatchAbility)AbilityReflectory.Instance[ability]).CreateState(giant, patch);
            controller.ReceiveActionPump.Queue(new DoAbilityAction(giant, giant.Abilities[ability].Description, state, patch.RelativeCenterIndex));
        }

        [Fact]
        public void SessionStepsLetAGiantRaiseAMountainAndAPlantThatTheVillageNearbyGathersFrom()
        {
            var controller = new PlanetController(Application.Instance, planet, Token.Null, -1);
            var giant = new Giant(planet, GiantType.Rock, false) { Position = planet.Surface[10].RelativeCenterIndex };
            planet.Giants.Add(giant);
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);

            ((AbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings>)AbilityReflectory.Instance[Ability.RaiseMountain].Settings).Settings.Radius = 0;
            Do(controller, giant, Ability.RaiseMountain, planet.Surface[12]);
            Run(controller, giant, 10);
            Assert.Equal(PatchType.Mountain, planet.Surface[12].Type);

            ((AbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings>)AbilityReflectory.Instance[Ability.PlantFruitTree].Settings).Levels[0].Unlocks = new[] { "Blueberry" };
            Do(controller, giant, Ability.PlantFruitTree, planet.Surface[12]);
            Run(controller, giant, 10);
            var plant = Assert.IsAssignableFrom<FloraAsset>(planet.Surface[12].SpecialAsset);
            Assert.Same(Blueberry, plant.Definition);

            Run(controller, giant, 5);
            Assert.Contains(village.TaskList.OfType<CollectFromNatureTask>(), t => t.Asset == plant);
        }

        [Fact]
        public void CollectPolicyTakesThePlantAndLeavesAMineThatIsNotInUse()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);
            var plant = planet.Flora.SpawnFloraAsset(Blueberry, planet.Surface[12], null, null, null, false);
            var mine = planet.Mines.PlaceMine(Gold, planet.Surface[16], null);
            Assert.False(mine.InUse);
            var policy = new CollectPolicy(village);

            // A second tick would take the mine if the rule let it through: the plant already has its task.
            for (int i = 0; i < 2; i++)
                policy.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(policy.TickRate + 0.2)));

            var task = Assert.Single(village.TaskList.OfType<CollectFromNatureTask>());
            Assert.IsType<CollectFromPlantTask>(task);
            Assert.Same(plant, task.Asset);
        }

        [Fact]
        public void ChallengeIsBuiltThenCompletedWhenItsMissionIsMet()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village") { Episode = 5 };
            planet.Civilizations.Add(village);
            var challenges = new CivChallengeController(planet);

            var granary = challenges.SpawnCivChallenge(village, "Granary");
            Assert.Same(village, granary.Patch.Owner);
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.2)));
            Assert.Equal(CivChallengeState.ChallengeAccepted, granary.State);
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(0.6)));

            Assert.Equal(CivChallengeState.Completed, granary.State);
            Assert.Contains(granary, planet.Challenges);
        }

        [Fact]
        public void ChallengeFailsAndLeavesThePlanetWhenItsTimeRunsOut()
        {
            var village = new Civilization(planet, planet.Surface[14], 0.5f, "Village");
            planet.Civilizations.Add(village);
            var challenges = new CivChallengeController(planet);

            var granary = challenges.SpawnCivChallenge(village, "Granary");
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.2)));
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1.5)));
            Assert.Equal(CivChallengeState.ChallengeAccepted, granary.State);
            challenges.Update(new GameTime(planet.GameTime, TimeSpan.FromSeconds(1)));

            Assert.Equal(CivChallengeState.Failed, granary.State);
            Assert.DoesNotContain(granary, planet.Challenges);
        }

        [Fact]
        public void QueuedActionRunsOnPumpInOrderAndCompletesItsFuture()
        {
            var pump = new UserActionPump();
            var seen = new List<string>();
            pump.AddSink<DialogBoxAction>(a => { seen.Add(a.Text); a.Result.OnResult(DialogBoxResult.Yes); });
            var first = new DialogBoxAction("first", true, DialogBoxButtons.YesNo);
            pump.Queue(first);
            pump.Queue(new DialogBoxAction("second", true, DialogBoxButtons.Ok));
            Assert.False(first.Result.IsFinished);

            pump.Pump();

            Assert.Equal(new[] { "first", "second" }, seen);
            Assert.True(first.Result.IsFinished);
            Assert.Equal(DialogBoxResult.Yes, first.Result.Value);
        }

        [Fact]
        public void SinkOnlyReceivesTheActionsItsSelectionAccepts()
        {
            var pump = new UserActionPump();
            var paused = new List<bool>();
            pump.AddSink<PauseAction>(a => paused.Add(a.IsPaused), a => a.IsPaused);

            pump.Queue(new PauseAction(false));
            pump.Queue(new PauseAction(true));
            pump.Queue(new Message("{0}", 1));
            pump.Pump();

            Assert.Equal(new[] { true }, paused);
        }

        [Fact]
        public void DialogBoxShownThroughGameIsAnsweredThroughItsFuture()
        {
            var pump = new UserActionPump();
            GameType.GetProperty("ActionPump", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, pump);
            DialogBoxAction shown = null;
            pump.AddSink<DialogBoxAction>(a => shown = a);

            var result = (IFuture<DialogBoxResult>)GameType.GetMethod("Show", new[] { typeof(string), typeof(bool), typeof(DialogBoxButtons) })
                .Invoke(null, new object[] { "Harmony?", true, DialogBoxButtons.YesNo });
            pump.Pump();
            shown.Result.OnResult(DialogBoxResult.No);

            Assert.Equal("Harmony?", shown.Text);
            Assert.True(shown.IsModal);
            Assert.Null(shown.Image);
            Assert.Equal(DialogBoxResult.No, result.Value);
        }
    }
}
