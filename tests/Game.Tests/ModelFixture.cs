using System;
using System.Reflection;
using Reus.Controller;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Civilizations.Thoughts;
using Reus.Model.Giants.Abilities;
using Reus.Model.Mines;
using Reus.Settings.Model;

namespace Game.Tests
{
    /// <summary>
    /// The model's settings and registries are process-wide and the registries can be built once
    /// only, so every test class shares the shipped content, loaded as the program loads it.
    /// </summary>
    internal static class ModelFixture
    {
        /// <summary>
        /// The shipped model: the program's content manager over the built content, with the model's
        /// settings and the registries made as Application makes them.
        /// </summary>
        private static readonly ModelSettings Settings = NewSettings();

        private static ModelSettings NewSettings()
        {
            var content = ContentTests.NewContentManager();
            var settings = new ModelSettings(content, QuaviBex.Singleton<UnlockManager>.Instance);
            new ControllerSettings(content);
            new AbilityReflectory(content);
            new TaskReflectory(content);
            new ThoughtReflectory(content);
            return settings;
        }

        /// <summary>
        /// The shipped fruit plant, planted by the forest giant.
        /// </summary>
        public static FloraAssetDefinition Blueberry { get { return Settings.FloraDefinitions["Blueberry"]; } }

        /// <summary>
        /// The shipped mine that a village only works once it has 1000 technology.
        /// </summary>
        public static MineDefinition Gold { get { return Settings.MineDefinitions["Gold"]; } }

        /// <summary>
        /// Makes the shared settings the model's again and returns a tiny planet; a loaded one starts
        /// its session without the scripted opening.
        /// </summary>
        public static Planet NewPlanet(bool loaded = false, GameMode mode = GameMode.Freeplay)
        {
            typeof(ModelSettings).GetProperty("Instance").SetValue(null, Settings);
            return new Planet(new TokenDictionary(), loaded, mode, new GameSettings { PlanetSize = PlanetSize.Tiny });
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
