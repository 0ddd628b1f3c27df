/*
 * Checks program behaviour that reaches across the model and the menus: an end-of-era unlock
 * granted by prosperity, a saved session written to disk and read back, the save list's time-limit
 * text, and a prestige achievement that becomes set once every earlier achievement is set.
 * Internal classes are built and reached by name through the reflection helpers of ModelFixture,
 * so type and member names appear as strings. Each save test makes its own uniquely named folder
 * under the temp path and deletes it at its end.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using QuaviBex;
using QuaviBex.UI.Controls;
using Reus.Achievement;
using Reus.Controller;
using Reus.IO;
using Reus.Model;
using Reus.Unlock;
using Reus.Unlock.UnlockConditions;
using Xunit;
using static Game.Tests.ModelFixture;

namespace Game.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// An era planet of 30 minutes at its end, a minute past the limit; the model knows the two
        /// metals Booming Era opens.
        /// </summary>
        private static Planet EraPlanetAtItsEnd()
        {
            // NewPlanet also puts the shared settings back into ModelSettings.Instance before the
            // planet is built.
            var planet = NewPlanet(mode: GameMode.Era);
            planet.TimeLimit = TimeSpan.FromMinutes(30);
            // GameTime is 31 minutes against a limit of 30, so the era is past its end when the
            // unlocks are checked.
            planet.GameTime = planet.TimeLimit + TimeSpan.FromMinutes(1);
            return planet;
        }

        [Fact]
        public void EndGameUnlockIsGrantedWhenItsConditionHoldsAtTheEndOfAnEra()
        {
            var planet = EraPlanetAtItsEnd();
            var unlocks = new UnlockManager();
            // The unlock is made by its full type name, and CheckEndGameUnlocks returns it only
            // while its condition holds for the planet.
            var boomingEra = (Unlockable<EndGameUnlockCondition>)New("Reus.Unlock.Unlocks.EndGame.BoomingEra");
            unlocks.EndGameUnlocks.Add(boomingEra);

            // 1199 and 1200 sit on either side of the threshold: one below gives no unlock, and
            // exactly 1200 gives BoomingEra.
            planet.Prosperity = 1199;
            Assert.Empty(unlocks.CheckEndGameUnlocks(planet, out _));

            planet.Prosperity = 1200;
            Assert.Equal(new[] { boomingEra }, unlocks.CheckEndGameUnlocks(planet, out _));
        }

        [Fact]
        public void SavedSessionIsListedAndLoadedBack()
        {
            // A fresh GUID-named folder means the listing holds only this test's save, so Single
            // finds it.
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests" + Guid.NewGuid().ToString("N"));
            var stats = New("Reus.SaveGameStats");
            Set(stats, "NumCities", 3);
            Set(stats, "PlayTime", TimeSpan.FromMinutes(12));
            var session = new TokenDictionary();
            session.Add("GameTime", TimeSpan.FromMinutes(12).Ticks);
            // A name with characters a file name can't hold comes back as it was given.
            Call(New("Reus.SaveGameDatabase", folder), "Create", "Titan: 1/2", stats, session);

            // A second database over the same folder, so the entry comes from what Create wrote
            // there; enumerating the database yields its entries.
            var entry = ((IEnumerable)New("Reus.SaveGameDatabase", folder)).Cast<INamedObject>().Single();
            Assert.Equal("Titan: 1/2", entry.Name);
            Assert.Equal(3, Get(Get(entry, "Stats"), "NumCities"));
            Assert.Equal(TimeSpan.FromMinutes(12), Get(Get(entry, "Stats"), "PlayTime"));
            // Open returns the stored session, from which GameTime is read back as ticks.
            Assert.Equal(TimeSpan.FromMinutes(12).Ticks, ((Token)Call(entry, "Open")).GetValue<long>("GameTime"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SaveListShowsAnHourLimitAsSixtyMinutes()
        {
            // Only the two strings the time-limit line needs are loaded; the minutes string fills
            // {0} of the duration string.
            LocalizationTests.Load("SaveGameMenu_TimeLimitDuration_N;Time limit: {0}", "SaveGameMenu_TimeLimitMinutes;{0} minutes");
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests" + Guid.NewGuid().ToString("N"));
            var stats = New("Reus.SaveGameStats");
            Set(stats, "TimeLimit", TimeSpan.FromMinutes(60));
            Call(New("Reus.SaveGameDatabase", folder), "Create", "Timed", stats, new TokenDictionary());
            var entry = ((IEnumerable)New("Reus.SaveGameDatabase", folder)).Cast<object>().Single();

            // AddSaveGameEntry builds the button for one listed entry; its text blocks sit in the
            // single StackPanel inside the button's content.
            var button = (ContentControl)Call(New("Reus.MainMenu.SaveGameMenu", New("Reus.SaveGameDatabase", folder)), "AddSaveGameEntry", entry);
            var texts = button.Content.Children.OfType<StackPanel>().Single().VisualChildren.OfType<TextBlock>().Select(text => text.Text);
            Assert.Contains("Time limit: 60 minutes", texts);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PrestigeAchievementIsReachedAtItsStageAndNotBefore()
        {
            // The achievements kept by the Steam stand-in, as the program uses them.
            var manager = New(typeof(Achievements).Assembly.GetType("Reus.Achievement.SteamAchievementManager`1", true).MakeGenericType(typeof(Achievements)), Achievements.None);
            Call(manager, "Reset");
            // Achievements are looked up through the manager's string indexer, by the enum
            // member's name.
            Func<Achievements, IAchievement> achievement = name => (IAchievement)manager.GetType().GetProperty("Item", new[] { typeof(string) }).GetValue(manager, new object[] { name.ToString() });
            // The instance is not kept; the test sees it only through the Genesis_Titan entry of
            // the manager.
            New("Reus.Achievement.PrestigeAchievement", manager, Achievements.Genesis_Titan);

            // Every achievement whose value lies strictly between None and Genesis_Titan, in enum
            // order.
            var earlier = Enum.GetValues(typeof(Achievements)).Cast<Achievements>().Where(a => a > Achievements.None && a < Achievements.Genesis_Titan).ToList();
            // All but the first are set, so one earlier achievement is still missing and
            // Genesis_Titan must stay unset.
            earlier.Skip(1).ToList().ForEach(a => achievement(a).IsSet = true);
            Assert.False(achievement(Achievements.Genesis_Titan).IsSet);

            // Setting the last missing one is enough for Genesis_Titan to become set, with no
            // further call.
            achievement(earlier[0]).IsSet = true;
            Assert.True(achievement(Achievements.Genesis_Titan).IsSet);
        }
    }
}
