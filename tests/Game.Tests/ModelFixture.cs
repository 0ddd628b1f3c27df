using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Content;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Aspects.Requirements;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Flora;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.Model.Giants;

namespace Game.Tests
{
    /// <summary>
    /// The model's settings and ability registry are process-wide and the registry can be built once
    /// only, so every test class shares this content, filled the way the content reader fills it.
    /// </summary>
    internal static class ModelFixture
    {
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

        private class DeepAspect : IMineralAspectHandleProvider, IAspectHandle
        {
            public string Name { get { return "Deep"; } }
            public AspectRarity Rarity { get { return AspectRarity.Common; } }
            public IAspectRequirement[] Requirements { get { return null; } }
            public IAspectHandle CreateHandle(Aspect aspect, Planet planet) { return this; }
            public void Destroy() { }
        }

        public static readonly FloraAssetDefinition Blueberry = Set(new FloraAssetDefinition { Name = "Blueberry", Specialization = AssetSpecialization.Fruits, FloraRange = 1 }, "Requirements", new IAssetRequirement[0]);

        /// <summary>
        /// A mine that a village only works once it has 1000 technology.
        /// </summary>
        public static readonly MineDefinition Gold = NewGold();

        private static MineDefinition NewGold()
        {
            var technology = Set(Set(new CivStatActivationRequirement(), "Stat", CivStatActivationRequirement.StatType.Technology), "Min", 1000f);
            var gold = Set(Set(new MineDefinition(), "Name", "Gold"), "Requirements", new IAssetRequirement[0]);
            Set(gold.ActivationRequirements, "Requirements", new IMineActivationRequirement[] { technology });
            return gold;
        }

        /// <summary>
        /// A level 1 project built in a second, whose mission (a village of episode 5) must be met within two seconds.
        /// </summary>
        private static CivChallengeDescription NewGranary()
        {
            var granary = new CivChallengeDescription();
            foreach (var (name, value) in new (string, object)[] { ("Name", "Granary"), ("Level", 1), ("SelectionWeight", 1f), ("BuildDuration", 1f), ("MissionDuration", 2f),
                ("AllowedPatchTypes", new PatchType[0]), ("StartRequirements", new ICivChallengeRequirement[0]), ("MissionRequirements", new ICivChallengeRequirement[] { new EpisodeRequirement { Episode = 5 } }),
                ("LossRequirements", new ICivChallengeRequirement[0]), ("Rewards", new ICivChallengeEffectDescription[0]), ("Penalties", new ICivChallengeEffectDescription[0]) })
                Set(granary, name, value);
            return granary;
        }

        /// <summary>
        /// Settlements have a city centre of three patches and a reach of one patch to either side;
        /// every giant has the same abilities.
        /// </summary>
        private static readonly ModelSettings Settings = NewSettings();

        private static ModelSettings NewSettings()
        {
            var settings = (ModelSettings)RuntimeHelpers.GetUninitializedObject(typeof(ModelSettings));
            var parameters = new Parameters { PatchSettings = new PatchSettings(), Flora = new FloraSettings(), CivilizationRadius = 2, MinimumReach = 1, DangerToDamage = 1f };
            var giants = Enum.GetValues(typeof(GiantType)).Cast<GiantType>().Distinct().ToDictionary(t => t, t => new GiantSettings { BaseHP = 100, BaseSpeed = 20, GiantWidth = 1,
                AbilitySignature = Ability.RaiseMountain, AbilityRedSun = Ability.PreciousMetals, AbilityRedMoon = Ability.AspectOfTheDeep, AbilityYellowSun = Ability.PlantFruitTree });
            var civs = new CivilizationParameters { Growth = new GrowthParameters { BaseHP = 100, IrresponsibilityCap = 100, TickTime = 1 }, Nomad = new NomadParameters(), Housing = new HousingParameters { StatMax = 1000 },
                Humanity = new HumanityParameters { SpawnDelay = 4 }, GiantHunting = new GiantHuntingParameters { IrresponsibilityThresholdMin = 100, HateThreshold = 100 }, War = new WarParameters { TruceTime = 30, HPBase = 10, Range = 1, SpeedBase = 1 }, Danger = new DangerParameters() };
            foreach (var (name, value) in new (string, object)[] { ("PlanetParams", Handle(parameters)),
                ("AspectParams", Set(new AspectDefinitionDatabase(), "GeneSerializer", new CategorizableCollection<IAspectHandleProvider>(new IAspectHandleProvider[] { new DeepAspect() }))),
                ("MineDefinitions", Set(new MineDefinitionDatabase(), "DefinitionSerializer", new CategorizableCollection<MineDefinition>(new[] { Gold,
                    Set(new MineDefinition(), "Name", "Aluminium"), Set(new MineDefinition(), "Name", "Great Aluminium") }))),
                ("AnimalDefinitions", Set(new AnimalDefinitionDatabase(), "DefinitionSerializer", new CategorizableCollection<AnimalDefinition>())),
                ("FloraDefinitions", Set(new FloraAssetDefinitionDatabase(), "Definitions", new[] { Blueberry })), ("GiantType2Settings", giants),
                ("GiantAbilityParams", new GiantAbilityParameters()), ("AmbassadorDefinitions", new AmbassadorDefinitionDatabase()), ("CivParams", civs),
                ("ChallengeDefinitions", Set(new CivChallengeDefinitionDatabase(), "SerializableChallanges", new CategorizableCollection<CivChallengeDescription>(new[] { NewGranary() }))) })
                Set(settings, name, value);
            new AbilityReflectory(new AbilityContent());
            return settings;
        }

        /// <summary>
        /// Makes the shared settings the model's again and returns a tiny planet; a loaded one starts
        /// its session without the scripted opening.
        /// </summary>
        public static Planet NewPlanet(bool loaded = false, GameMode mode = GameMode.Freeplay)
        {
            typeof(ModelSettings).GetProperty("Instance").SetValue(null, Settings);
            return new Planet(new TokenDictionary(), loaded, mode, new GameSettings { PlanetSize = PlanetSize.Tiny });
        }

        public static AssetHandle<T> Handle<T>(T asset)
        {
            var handle = (AssetHandle<T>)Activator.CreateInstance(typeof(AssetHandle<T>), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { typeof(T).Name }, null);
            typeof(AssetHandle).GetField("asset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handle, asset);
            return handle;
        }

        public static T Set<T>(T target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(member, Any | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, value);
                    return target;
                }
                if (type.GetField(member, Any | BindingFlags.DeclaredOnly) is FieldInfo field)
                {
                    field.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Makes one of the program's internal classes, by name.
        /// </summary>
        public static object New(string typeName, params object[] args)
        {
            return New(typeof(Planet).Assembly.GetType(typeName, true), args);
        }

        public static object New(Type type, params object[] args)
        {
            return Activator.CreateInstance(type, Any, null, args, null);
        }

        public static object Get(object target, string member)
        {
            var property = target.GetType().GetProperty(member, Any);
            return property != null ? property.GetValue(target) : target.GetType().GetField(member, Any).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        public static T Make<T>(params object[] namesAndValues) where T : new()
        {
            var item = new T();
            for (var i = 0; i < namesAndValues.Length; i += 2)
                Set(item, (string)namesAndValues[i], namesAndValues[i + 1]);
            return item;
        }
    }
}
