/*
 * Tests the localization table L. It covers loading language files in their several line forms,
 * lookups by LK and by string, and the markers returned for missing or badly formatted texts. It
 * also checks the shipped English file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuaviBex;
using Reus.Localization;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The table is the one game-wide L, so each test loads keys of its own.
    /// </summary>
    public class LocalizationTests
    {
        /// <summary>
        /// Writes the lines to a temp file, loads it into the shared table and deletes the file.
        /// </summary>
        internal static void Load(params string[] lines)
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            Singleton<L>.Instance.Load(path);
            File.Delete(path);
        }

        [Fact]
        public void LanguageFileLinesInEachFormLoadAndUnknownKeysAreSkipped()
        {
            // The forms are quoted fields with an empty third field, plain fields with a comment,
            // two fields, a key LK lacks, and a line without a separator.
            Load("\"MM_NEW_GAME\";\"New game\";\"\"",
                 "MM_LOAD_GAME;Load game;comment",
                 "MM_OPTIONS;Options",
                 "NO_SUCH_KEY;Skipped",
                 "no separator");

            Assert.Equal("New game", L.Get(LK.MM_NEW_GAME));
            Assert.Equal("Load game", L.Get(LK.MM_LOAD_GAME));
            Assert.Equal("Options", L.Get(LK.MM_OPTIONS));
            // A key with no loaded text is expected to read as "***UNDEF " followed by its name.
            Assert.Equal("***UNDEF MM_QUIT", L.Get(LK.MM_QUIT));
        }

        [Fact]
        public void RepeatedKeyInALanguageFileKeepsTheLaterText()
        {
            Load("MM_UNLOCKS;Unlocks", "MM_UNLOCKS;Extras", "MM_WIKI_SUBTEXT;Online");

            Assert.Equal("Extras", L.Get(LK.MM_UNLOCKS));
            Assert.Equal("Online", L.Get(LK.MM_WIKI_SUBTEXT));
        }

        [Fact]
        public void MissingFileLeavesTheTableAsItWas()
        {
            Load("MM_WIKI;Wiki");

            // A path that does not exist must leave the text loaded above in place.
            Singleton<L>.Instance.Load(Path.Combine(Path.GetTempPath(), "no-such-language", "Language.csv"));

            Assert.Equal("Wiki", L.Get(LK.MM_WIKI));
        }

        [Fact]
        public void TextsTakeFormatArgumentsAndReportBadBraces()
        {
            Load("CITIES;{0} cities", "ARMENIA;{1 of", "MN_HEADER;New");

            Assert.Equal("3 cities", L.Get(LK.CITIES, 3));
            // "{1 of" is a broken format, so the lookup gives the ***PARSE marker. The string
            // overload finds "mn_header" despite its case and gives the default for an unknown
            // name.
            Assert.Equal("***PARSE ARMENIA", L.Get(LK.ARMENIA, 1));
            Assert.Equal("New", L.Get("mn_header", "default"));
            Assert.Equal("default", L.Get("NotAKey", "default"));
        }

        [Fact]
        public void ShippedEnglishTableHasATextForEveryKeyThatFormats()
        {
            // A fresh table, not the shared one, reads the shipped file, and its private lookup
            // field is read by reflection.
            var table = new L();
            table.Load(Path.Combine(AppContext.BaseDirectory, "Settings", "Localization", "en", "Language.csv"));
            var lookup = (Dictionary<LK, string>)ModelFixture.Get(table, "lookup");

            foreach (LK key in Enum.GetValues(typeof(LK)))
            {
                if (key == LK.UNDEFINED)
                    continue;
                Assert.True(lookup.TryGetValue(key, out var text) && text.Trim().Length > 0, key.ToString());
                // Formatting with five arguments throws on bad braces or on a placeholder beyond
                // {4}, which fails the test.
                string.Format(text, 1, 2, 3, 4, 5);
            }
            Assert.Equal("Ash declares war on Elm!", string.Format(lookup[LK.NS_WarAnnounced], "Ash", "Elm"));
        }
    }
}
