using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using QuaviBex;
using QuaviBex.Content;
using Reus.Achievement;
using Reus.Controller;
using Reus.IO;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using Reus.Model.Mines;
using Reus.Settings.Model;
using Reus.Unlock;
using Reus.Unlock.UnlockConditions;
using Xunit;

namespace Game.Tests
{
    public class ProgramTests
    {
        #region The program's internal classes, reached by name

        private static readonly Assembly Program = typeof(Achievements).Assembly;

        private static object New(Type type, params object[] args)
        {
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        private static object New(string typeName, params object[] args)
        {
            return New(Program.GetType(typeName, true), args);
        }

        private static object Get(object target, string member)
        {
            var type = target.GetType();
            return type.GetProperty(member) != null ? type.GetProperty(member).GetValue(target) : type.GetField(member).GetValue(target);
        }

        private static void Set(object target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                if (type.GetProperty(member, flags) is PropertyInfo property) { property.SetValue(target, value); return; }
                if (type.GetField(member, flags) is FieldInfo field) { field.SetValue(target, value); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method).Invoke(target, args);
        }

        /// <summary>
        /// An era planet of 30 minutes at its end, a minute past the limit; the model knows the two
        /// metals Booming Era opens.
        /// </summary>
        private static Planet EraPlanetAtItsEnd()
        {
            var parameters = (AssetHandle<Parameters>)Activator.CreateInstance(typeof(AssetHandle<Parameters>), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "Parameters" }, null);
            typeof(AssetHandle).GetField("asset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(parameters, new Parameters());
            var mines = new MineDefinitionDatabase();
            Set(mines, "DefinitionSerializer", new CategorizableCollection<MineDefinition>(new[] { "Aluminium", "Great Aluminium" }.Select(name =>
            {
                var mine = new MineDefinition();
                Set(mine, "Name", name);
                return mine;
            })));
            var flora = new FloraAssetDefinitionDatabase();
            Set(flora, "Definitions", new FloraAssetDefinition[0]);
            var animals = new AnimalDefinitionDatabase();
            Set(animals, "DefinitionSerializer", new CategorizableCollection<AnimalDefinition>());
            var settings = (ModelSettings)RuntimeHelpers.GetUninitializedObject(typeof(ModelSettings));
            Set(settings, "PlanetParams", parameters);
            Set(settings, "AspectParams", new AspectDefinitionDatabase());
            Set(settings, "FloraDefinitions", flora);
            Set(settings, "AnimalDefinitions", animals);
            Set(settings, "MineDefinitions", mines);
            Set(settings, "CivParams", new CivilizationParameters());
            typeof(ModelSettings).GetProperty("Instance").SetValue(null, settings);

            var planet = new Planet(new TokenDictionary(), false, GameMode.Era, new GameSettings { PlanetSize = PlanetSize.Tiny });
            planet.TimeLimit = TimeSpan.FromMinutes(30);
            planet.GameTime = planet.TimeLimit + TimeSpan.FromMinutes(1);
            return planet;
        }

        #endregion

        [Fact]
        public void EndGameUnlockIsGrantedWhenItsConditionHoldsAtTheEndOfAnEra()
        {
            var planet = EraPlanetAtItsEnd();
            var unlocks = new UnlockManager();
            var boomingEra = (Unlockable<EndGameUnlockCondition>)New("Reus.Unlock.Unlocks.EndGame.BoomingEra");
            unlocks.EndGameUnlocks.Add(boomingEra);

            planet.Prosperity = 1199;
            Assert.Empty(unlocks.CheckEndGameUnlocks(planet, out _));

            planet.Prosperity = 1200;
            Assert.Equal(new[] { boomingEra }, unlocks.CheckEndGameUnlocks(planet, out _));
        }

        [Fact]
        public void SavedSessionIsListedAndLoadedBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests" + Guid.NewGuid().ToString("N"));
            var stats = New("Reus.SaveGameStats");
            Set(stats, "NumCities", 3);
            Set(stats, "PlayTime", TimeSpan.FromMinutes(12));
            var session = new TokenDictionary();
            session.Add("GameTime", TimeSpan.FromMinutes(12).Ticks);
            // A name with characters a file name can't hold comes back as it was given.
            Call(New("Reus.SaveGameDatabase", folder), "Create", "Titan: 1/2", stats, session);

            var entry = ((IEnumerable)New("Reus.SaveGameDatabase", folder)).Cast<INamedObject>().Single();
            Assert.Equal("Titan: 1/2", entry.Name);
            Assert.Equal(3, Get(Get(entry, "Stats"), "NumCities"));
            Assert.Equal(TimeSpan.FromMinutes(12), Get(Get(entry, "Stats"), "PlayTime"));
            Assert.Equal(TimeSpan.FromMinutes(12).Ticks, ((Token)Call(entry, "Open")).GetValue<long>("GameTime"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PrestigeAchievementIsReachedAtItsStageAndNotBefore()
        {
            // The achievements kept by the Steam stand-in, as the program uses them.
            var manager = New(Program.GetType("Reus.Achievement.SteamAchievementManager`1", true).MakeGenericType(typeof(Achievements)), Achievements.None);
            Call(manager, "Reset");
            Func<Achievements, IAchievement> achievement = name => (IAchievement)manager.GetType().GetProperty("Item", new[] { typeof(string) }).GetValue(manager, new object[] { name.ToString() });
            New("Reus.Achievement.PrestigeAchievement", manager, Achievements.Genesis_Titan);

            var earlier = Enum.GetValues(typeof(Achievements)).Cast<Achievements>().Where(a => a > Achievements.None && a < Achievements.Genesis_Titan).ToList();
            earlier.Skip(1).ToList().ForEach(a => achievement(a).IsSet = true);
            Assert.False(achievement(Achievements.Genesis_Titan).IsSet);

            achievement(earlier[0]).IsSet = true;
            Assert.True(achievement(Achievements.Genesis_Titan).IsSet);
        }
    }
}
